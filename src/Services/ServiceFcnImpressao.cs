/*
 * Wraps the BemaFI32 fiscal-printer driver behind one class, choosing the branch by the printer
 * type given at construction; only ETipoImpressora.Bematech is handled, and the methods that check
 * the type throw NotImplementedException otherwise. The constructor reads the rates registered in
 * the printer into _aliquotasImpressora. GetAliquotaAproximada matches item rates against that
 * cache, and VerificaAliquotasCadastradas registers missing rates and then reloads it. Getters
 * pass a space-filled string by ref as the driver's output buffer, send the integer code to
 * BemaFI32.Analisa_iRetorno, and then split or parse the text, dividing money values by 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GarbeVel.ECF.config;
using GarbeVel.ECF.Entities;

namespace GarbeVel.ECF.Services
{
    internal class ServiceFcnImpressao
    {
        private readonly ETipoImpressora _tipoImpressora;
        /// <summary>
        /// Last driver return code, overwritten by each call that stores it; methods read it right
        /// after their own call.
        /// </summary>
        private int _retorno;

        /// <summary>
        /// Rate codes as the driver returns them, split on commas; may contain zero entries for
        /// unused slots.
        /// </summary>
        private List<string> _aliquotasImpressora;

        public ServiceFcnImpressao(ETipoImpressora eTipoImpressora)
        {
            _tipoImpressora = eTipoImpressora;
            // Queries the printer during construction, so for any type other than
            // ETipoImpressora.Bematech the constructor itself throws NotImplementedException.
            _aliquotasImpressora = GetAliquotasImpressora();
        }

        /// <summary>
        /// Takes a four-digit rate code with two implied decimals (e.g. "1700" for 17%) and returns
        /// it unchanged if the printer already has it, else the nearest registered rate in the same
        /// format.
        /// </summary>
        public string GetAliquotaAproximada(string itemAliquota)
        {
            // Entries are strings, so the N2 specifier has no effect on them; each is only
            // left-padded to five characters and stripped of separators before comparing.
            if (_aliquotasImpressora.Any(a => itemAliquota == string.Format("{0:N2}", a).PadLeft(5, '0').Replace(",", "").Replace(".", "")))
                return itemAliquota;

            // Turns the code back into a percentage, e.g. "1700" gives 17.00.
            var aliquotaDecimal = Convert.ToDecimal(itemAliquota) / 100;

            // Zero entries (unused rate slots) are dropped and the rest sorted ascending, as the
            // printer keeps rates in the order they were registered. If none remain, aliquotas[0]
            // below throws.
            var aliquotas = _aliquotasImpressora.Where(a => Convert.ToDecimal(a) > 0).Select(a => Convert.ToDecimal(a) / 100).OrderBy(a => a).ToList();

            // Worked example with registered rates 7, 12, 18 and 25 and item 17: the lower
            // neighbour is 12 and the upper is 18; 18-17=1 is less than 17-12=5, so 18 wins. On a
            // tie the lower rate is kept.
            var aliquotaBaixo = aliquotas.LastOrDefault(n => n <= aliquotaDecimal);
            // LastOrDefault yields 0 when the item is below every rate (e.g. 5), so the smallest
            // rate is used.
            if (aliquotaBaixo == 0)
                aliquotaBaixo = aliquotas[0];

            var aliquotaCima = aliquotas.FirstOrDefault(n => n >= aliquotaDecimal);
            // Above every rate (e.g. 30), FirstOrDefault yields 0, so both neighbours become the
            // highest rate and it is chosen.
            if (aliquotaCima == 0)
                aliquotaCima = aliquotaBaixo;

            var aliquotaAproximada = (aliquotaCima - aliquotaDecimal) < (aliquotaDecimal - aliquotaBaixo) ? aliquotaCima : aliquotaBaixo;

            // Back to the driver format: 18.00 formats as "18.00", and 7.00 pads to "07.00" and
            // becomes "0700"; padding before stripping the separator keeps four digits.
            return string.Format("{0:N2}", aliquotaAproximada).PadLeft(5, '0').Replace(",", "").Replace(".", "");
        }

        public int AbrePortaSerial()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
                return BemaFI32.Bematech_FI_AbrePortaSerial();

            throw new NotImplementedException();
        }

        public string GetNumeroEquipamento()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var numSerie = new string(' ', 15);
                // The driver writes the serial number into the 15-space buffer; it is returned as
                // written, padding included.
                _retorno = BemaFI32.Bematech_FI_NumeroSerie(ref numSerie);
                BemaFI32.Analisa_iRetorno(_retorno);
                return numSerie;
            }

            throw new NotImplementedException();
        }

        public bool ProgramaFormaPagamento(string descricao)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                _retorno = BemaFI32.Bematech_FI_ProgramaFormaPagamentoMFD(descricao, "0");
                // Success is reported only for return code 1; the code is not passed to
                // Analisa_iRetorno here.
                return _retorno == 1;
            }

            throw new NotImplementedException();
        }

        public int GetNumeroUltimoCupom()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var numCupom = new string(' ', 6);
                _retorno = BemaFI32.Bematech_FI_NumeroCupom(ref numCupom);
                BemaFI32.Analisa_iRetorno(_retorno);
                // The six-character buffer holds the coupon number as digits and is parsed as an
                // integer.
                return Convert.ToInt32(numCupom);
            }

            throw new NotImplementedException();
        }

        public int SetUltimoCupomCancelado()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                _retorno = BemaFI32.Bematech_FI_CancelaCupom();
                BemaFI32.Analisa_iRetorno(_retorno);
                // The raw code is returned after Analisa_iRetorno so the caller can also test it.
                return _retorno;
            }

            throw new NotImplementedException();
        }

        public string AnalisaErro(int retorno)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
                return BemaFI32.Analisa_iRetornoStr(retorno);

            throw new NotImplementedException();
        }

        public void GetLeituraX()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                _retorno = BemaFI32.Bematech_FI_LeituraX();
                BemaFI32.Analisa_iRetorno(_retorno);
                return;
            }

            throw new NotImplementedException();
        }

        public void GetReducaoZ()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // Both string arguments are passed empty.
                _retorno = BemaFI32.Bematech_FI_ReducaoZ("", "");
                BemaFI32.Analisa_iRetorno(_retorno);
                return;
            }

            throw new NotImplementedException();
        }

        public int VerificaImpressoraLigada()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                return BemaFI32.Bematech_FI_VerificaImpressoraLigada();
            }

            throw new NotImplementedException();
        }

        public int AbreCupom(string numCpfCnpj)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // The return code goes straight to the caller without Analisa_iRetorno.
                return BemaFI32.Bematech_FI_AbreCupom(numCpfCnpj);
            }

            throw new NotImplementedException();
        }

        public int VendeItem(string codigo, string descricao, string aliquota, string tipoQtd, string qtd, int casadecimal, string valor, string tipoD, string valorD)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // The description is sent once before the sale with the same text; this call's
                // return code is ignored.
                BemaFI32.Bematech_FI_AumentaDescricaoItem(descricao);
                return BemaFI32.Bematech_FI_VendeItem(codigo, descricao, aliquota, tipoQtd, qtd, casadecimal, valor, tipoD, valorD);
            }

            throw new NotImplementedException();
        }

        public int VendeItemDepartamento(string codigo, string descricao, string aliquota, string valor, string qtd, string valorAcrescimo, string valorDesconto, string unidade)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // A fixed "01" is passed between valorDesconto and unidade; every other argument
                // comes from the caller.
                return BemaFI32.Bematech_FI_VendeItemDepartamento(codigo, descricao, aliquota, valor, qtd, valorAcrescimo, valorDesconto, "01", unidade);
            }

            throw new NotImplementedException();
        }

        public int AcrescimoDescontoSubtotal(decimal valor)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // A positive value sends "A" and zero or a negative sends "D", with the magnitude
                // formatted to two decimals in the current culture; e.g. -5.5 sends "D" with 5.50.
                return BemaFI32.Bematech_FI_AcrescimoDescontoSubtotalMFD(valor > 0 ? "A" : "D", "$", string.Format("{0:N2}", Math.Abs(valor)));
            }
            throw new NotImplementedException();
        }

        public int FechaCupomResumido(string formaPagto, string msg)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                return BemaFI32.Bematech_FI_FechaCupomResumido(formaPagto, msg);
            }

            throw new NotImplementedException();
        }

        public int FechaCupom(string formaPagto, string acrescimoDesconto, string tipoAcrescimoDesconto, string valorAcrescimoDesconto, string valorPago, string msg)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                return BemaFI32.Bematech_FI_FechaCupom(formaPagto, acrescimoDesconto, tipoAcrescimoDesconto, valorAcrescimoDesconto, valorPago, msg);
            }

            throw new NotImplementedException();
        }

        public string GetDataHoraImpressora()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var pData = new string(' ', 6);
                var pHora = new string(' ', 6);

                _retorno = BemaFI32.Bematech_FI_DataHoraImpressora(ref pData, ref pHora);
                // On failure the code is returned as text prefixed "Erro:" instead of raising, so
                // callers have to check for that prefix.
                if (!_retorno.Equals(1)) return "Erro:" + _retorno;

                // Both buffers are six digits split into pairs, e.g. "123456" becomes "12/34/56".
                var dataHora = string.Format("{0}/{1}/{2} {3}:{4}:{5}",
                    pData.Substring(0, 2), pData.Substring(2, 2), pData.Substring(4, 2),
                    pHora.Substring(0, 2), pHora.Substring(2, 2), pHora.Substring(4, 2));

                return dataHora;
            }

            throw new NotImplementedException();
        }

        public void AdicionaAliquota(string aliquota)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // The rate code goes to the driver with a constant 0 as the second argument.
                _retorno = BemaFI32.Bematech_FI_ProgramaAliquota(aliquota, 0);
                BemaFI32.Analisa_iRetorno(_retorno);
                return;
            }

            throw new NotImplementedException();
        }

        public List<string> GetAliquotasImpressora()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var numAliquotas = new string(' ', 79);
                _retorno = BemaFI32.Bematech_FI_RetornoAliquotas(ref numAliquotas);
                BemaFI32.Analisa_iRetorno(_retorno);

                // The 79-character buffer is split on commas into rate codes; zero entries for
                // empty slots are kept.
                return numAliquotas.Split(',').ToList();
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Collects the distinct positive item rates, formats each as a four-digit code (12.00
        /// becomes "1200") and registers each one the cache lacks.
        /// </summary>
        public void VerificaAliquotasCadastradas(List<ItemCupomFiscal> itemsCupom)
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                // The query is lazy and runs during the foreach, still comparing against the cache
                // loaded before this call.
                var result = itemsCupom.Where(item => item.AliqICMS > 0).GroupBy(item => item.AliqICMS)
                    .Select(item => string.Format("{0:N2}", item.First().AliqICMS).PadLeft(5, '0').Replace(",", "").Replace(".", ""))
                    .Where(aliquota => _aliquotasImpressora.All(x => x != aliquota));

                foreach (var aliquota in result)
                {
                    AdicionaAliquota(aliquota);
                }

                // Reloads the cache after registering so later GetAliquotaAproximada calls can
                // match the new rates.
                _aliquotasImpressora = GetAliquotasImpressora();

                return;
            }

            throw new NotImplementedException();
        }

        public int GetContadorReinicio()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var pDadosReducao = new string(' ', 1278);
                _retorno = BemaFI32.Bematech_FI_DadosUltimaReducaoMFD(ref pDadosReducao);
                BemaFI32.Analisa_iRetorno(_retorno);

                // The 1278-character reply is comma-separated; the field at index 1 is parsed as
                // the returned counter.
                var dados = pDadosReducao.Split(',');

                return Convert.ToInt32(dados[1]);
            }

            throw new NotImplementedException();
        }

        public string[] GetDadosUltimaReducao()
        {
            var pDadosReducao = new string(' ', 700);
            _retorno = BemaFI32.Bematech_FI_DadosUltimaReducao(ref pDadosReducao);
            BemaFI32.Analisa_iRetorno(_retorno);

            // Returns every comma-separated field of the 700-character reply unparsed and leaves
            // interpretation to the caller.
            var dados = pDadosReducao.Split(',');

            return dados;
        }

        public int GetNumeroReducoes()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var numReducoes = new string(' ', 4);
                _retorno = BemaFI32.Bematech_FI_NumeroReducoes(ref numReducoes);
                BemaFI32.Analisa_iRetorno(_retorno);

                // The four-character buffer holds the count as digits.
                return Convert.ToInt32(numReducoes);
            }

            throw new NotImplementedException();
        }

        public double GetGrandeTotal()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var grandeTotal = new string(' ', 18);
                _retorno = BemaFI32.Bematech_FI_GrandeTotal(ref grandeTotal);
                BemaFI32.Analisa_iRetorno(_retorno);

                // The driver reports cents, so "123456" becomes 1234.56.
                return Convert.ToDouble(grandeTotal) / 100;
            }

            throw new NotImplementedException();
        }

        public double GetVendaBrutaDiaria()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var pValor = new string(' ', 18);
                _retorno = BemaFI32.Bematech_FI_VendaBruta(ref pValor);
                BemaFI32.Analisa_iRetorno(_retorno);

                // Same cents conversion as the grand total.
                return Convert.ToDouble(pValor) / 100;
            }

            throw new NotImplementedException();
        }

        public List<string> GetAliquotasIss()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var pAliquotasIss = new string(' ', 48);
                // The 48-character reply is split on commas and returned as strings.
                _retorno = BemaFI32.Bematech_FI_VerificaIndiceAliquotasIss(ref pAliquotasIss);
                BemaFI32.Analisa_iRetorno(_retorno);

                return pAliquotasIss.Split(',').ToList();
            }

            throw new NotImplementedException();
        }

        public double GetValorFormaPagto(string formaPagto)
        {
            var pValor = new string(' ', 15);
            _retorno = BemaFI32.Bematech_FI_ValorFormaPagamento(formaPagto, ref pValor);
            BemaFI32.Analisa_iRetorno(_retorno);

            // The driver returns the value in cents.
            return Convert.ToDouble(pValor) / 100;
        }

        public string GetDataHoraReducao()
        {
            if (_tipoImpressora == ETipoImpressora.Bematech)
            {
                var pDataReducao = new string(' ', 6);
                var pHoraReducao = new string(' ', 6);

                _retorno = BemaFI32.Bematech_FI_DataHoraReducao(ref pDataReducao, ref pHoraReducao);
                // Failure returns "Erro:" plus the code, as in GetDataHoraImpressora.
                if (!_retorno.Equals(1)) return "Erro:" + _retorno;

                // A blank date buffer returns an empty string before the substring split runs on
                // it.
                if (pDataReducao.Trim().Equals(string.Empty)) return string.Empty;

                var dataHora = string.Format("{0}/{1}/{2} {3}:{4}:{5}",
                    pDataReducao.Substring(0, 2), pDataReducao.Substring(2, 2), pDataReducao.Substring(4, 2),
                    pHoraReducao.Substring(0, 2), pHoraReducao.Substring(2, 2), pHoraReducao.Substring(4, 2));

                return dataHora;
            }

            throw new NotImplementedException();
        }
    }
}
