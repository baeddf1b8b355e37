// Substituto simples do driver BemaFI32 da impressora fiscal Bematech (no Windows, uma biblioteca
// nativa por trás de uma classe C#). A impressora é um dispositivo que estas máquinas não têm: este
// substituto guarda o estado de uma impressora em memória enquanto o programa roda e escreve na
// saída padrão cada documento que imprime (cupom, cancelamento, Leitura X, Redução Z). Toda cifra
// que responde vem do que o programa lhe mandou. Sucesso é 1; cada recusa tem um código negativo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace GarbeVel.ECF
{
    /// <summary>
    /// Holds one printer in static fields, so every caller in the process shares its COO, totals,
    /// open coupon and last coupon. AbreCupom starts a Cupom that takes the next COO, and sales add
    /// to its 19 partial totals: 16 rate slots, then I, N and F. Closing the coupon folds it into
    /// the day totals and the grand total. ReducaoZ moves the day totals to the last reduction and
    /// starts new ones. Leitura X and Redução Z each take a COO as well.
    /// </summary>
    public static class BemaFI32
    {
        private const int AliquotaNaoProgramada = -1;
        private const int FormaPagamentoNaoProgramada = -2;
        private const int FormaPagamentoJaProgramada = -3;
        private const int CupomJaAberto = -4;
        private const int CupomNaoAberto = -5;
        private const int NenhumCupomParaCancelar = -6;
        private const int SemAliquotaLivre = -7;

        private static readonly Dictionary<int, string> _mensagens = new Dictionary<int, string>
        {
            { AliquotaNaoProgramada, "Alíquota não programada." },
            { FormaPagamentoNaoProgramada, "Forma de pagamento não programada." },
            { FormaPagamentoJaProgramada, "Forma de pagamento já programada." },
            { CupomJaAberto, "Já existe um cupom fiscal aberto." },
            { CupomNaoAberto, "Não há cupom fiscal aberto." },
            { NenhumCupomParaCancelar, "Não há cupom para cancelar." },
            { SemAliquotaLivre, "Não há posição livre para a alíquota." }
        };

        // Configuração do equipamento: número de série e as alíquotas de ICMS programadas na
        // intervenção técnica (16 posições na ordem em que foram programadas, "0000" nas livres). II, NN
        // e FF ficam nas posições 16 a 18.
        private const string NumeroSerie = "BE0912SC5600123";
        private static readonly string[] _aliquotas = "1800,1200,0700,2500,0000,0000,0000,0000,0000,0000,0000,0000,0000,0000,0000,0000".Split(',');
        private static readonly bool[] _aliquotasIss = new bool[16];
        private static readonly List<string> _formasPagamento = new List<string>();

        private static int _coo;
        private static int _reducoes;
        private static int _cooReducao;
        private static decimal _grandeTotal;
        private static Totais _dia = new Totais();
        private static Totais _ultimaReducao = new Totais();
        private static DateTime? _dataHoraReducao;
        private static Cupom _cupomAberto;
        private static Cupom _ultimoCupom;
        private static string _descricaoItem;

        private class Totais
        {
            public readonly decimal[] Parciais = new decimal[19];
            public readonly Dictionary<string, decimal> Formas = new Dictionary<string, decimal>();
            public decimal Cancelamentos;
            public decimal Descontos;
            public decimal VendaBruta;
        }

        private class Cupom
        {
            public int Coo;
            public readonly decimal[] Parciais = new decimal[19];
            public decimal Descontos;
            public decimal Ajuste;
            public readonly StringBuilder Texto = new StringBuilder();

            public decimal Total
            {
                get { return Parciais.Sum() + Ajuste; }
            }
        }

        /// <summary>
        /// This stub always returns 1 and opens no port, while the driver opens the serial port and
        /// returns an error code when it cannot.
        /// </summary>
        public static int Bematech_FI_AbrePortaSerial()
        {
            return 1;
        }

        /// <summary>
        /// This stub always returns 1, while the driver asks the printer and reports when it is off
        /// or not answering.
        /// </summary>
        public static int Bematech_FI_VerificaImpressoraLigada()
        {
            return 1;
        }

        public static int Bematech_FI_NumeroSerie(ref string numeroSerie)
        {
            numeroSerie = NumeroSerie;
            return 1;
        }

        public static int Bematech_FI_RetornoAliquotas(ref string aliquotas)
        {
            aliquotas = string.Join(",", _aliquotas);
            return 1;
        }

        public static int Bematech_FI_VerificaIndiceAliquotasIss(ref string indices)
        {
            indices = string.Join(",", Enumerable.Range(0, 16).Where(i => _aliquotasIss[i]).Select(i => (i + 1).ToString("00")));
            return 1;
        }

        public static int Bematech_FI_ProgramaAliquota(string aliquota, int vinculo)
        {
            var livre = Array.IndexOf(_aliquotas, "0000");
            if (livre < 0) return SemAliquotaLivre;

            _aliquotas[livre] = aliquota;
            _aliquotasIss[livre] = vinculo == 1;
            return 1;
        }

        /// <summary>
        /// vinculado is ignored in this stub; the driver sends it to the printer along with the
        /// description.
        /// </summary>
        public static int Bematech_FI_ProgramaFormaPagamentoMFD(string descricao, string vinculado)
        {
            if (_formasPagamento.Contains(descricao)) return FormaPagamentoJaProgramada;

            _formasPagamento.Add(descricao);
            return 1;
        }

        public static int Bematech_FI_AbreCupom(string cpfCnpj)
        {
            if (_cupomAberto != null) return CupomJaAberto;

            _cupomAberto = new Cupom { Coo = ++_coo };
            _cupomAberto.Texto.AppendLine(Cabecalho("CUPOM FISCAL")).AppendLine("CPF/CNPJ consumidor: " + cpfCnpj);
            return 1;
        }

        public static int Bematech_FI_AumentaDescricaoItem(string descricao)
        {
            _descricaoItem = descricao;
            return 1;
        }

        /// <summary>
        /// departamento is ignored in this stub, unlike the driver, which files the item under that
        /// department.
        /// </summary>
        public static int Bematech_FI_VendeItemDepartamento(string codigo, string descricao, string aliquota, string valorUnitario, string quantidade,
            string acrescimo, string desconto, string departamento, string unidade)
        {
            return Vende(codigo, descricao, aliquota, Valor(valorUnitario), Valor(quantidade), Valor(acrescimo), Valor(desconto), unidade);
        }

        /// <summary>
        /// tipoQuantidade and casasDecimais are ignored in this stub, unlike the driver, which uses
        /// them to read the quantity and the unit value.
        /// </summary>
        public static int Bematech_FI_VendeItem(string codigo, string descricao, string aliquota, string tipoQuantidade, string quantidade,
            int casasDecimais, string valorUnitario, string tipoDesconto, string desconto)
        {
            var valorDesconto = Valor(desconto);
            if (tipoDesconto == "%")
                valorDesconto = Math.Round(Valor(valorUnitario) * Valor(quantidade) * valorDesconto / 100, 2);

            var retorno = Vende(codigo, _descricaoItem ?? descricao, aliquota, Valor(valorUnitario), Valor(quantidade), 0, valorDesconto, "UN");
            _descricaoItem = null;
            return retorno;
        }

        public static int Bematech_FI_AcrescimoDescontoSubtotalMFD(string acrescimoDesconto, string tipo, string valor)
        {
            if (_cupomAberto == null) return CupomNaoAberto;

            AplicaAjuste(acrescimoDesconto, tipo, valor);
            return 1;
        }

        public static int Bematech_FI_FechaCupom(string formaPagamento, string acrescimoDesconto, string tipo, string valorAcrescimoDesconto,
            string valorPago, string mensagem)
        {
            if (_cupomAberto == null) return CupomNaoAberto;
            if (!_formasPagamento.Contains(formaPagamento)) return FormaPagamentoNaoProgramada;

            AplicaAjuste(acrescimoDesconto, tipo, valorAcrescimoDesconto);
            return Fecha(formaPagamento, Valor(valorPago), mensagem);
        }

        public static int Bematech_FI_FechaCupomResumido(string formaPagamento, string mensagem)
        {
            if (_cupomAberto == null) return CupomNaoAberto;
            if (!_formasPagamento.Contains(formaPagamento)) return FormaPagamentoNaoProgramada;

            return Fecha(formaPagamento, _cupomAberto.Total, mensagem);
        }

        public static int Bematech_FI_CancelaCupom()
        {
            var cupom = _cupomAberto ?? _ultimoCupom;
            if (cupom == null) return NenhumCupomParaCancelar;

            if (cupom == _cupomAberto)
            {
                Registra(cupom);
                _cupomAberto = null;
            }
            else
            {
                for (var i = 0; i < 19; i++)
                    _dia.Parciais[i] -= cupom.Parciais[i];
                _ultimoCupom = null;
            }
            _dia.Cancelamentos += cupom.Total;
            Console.WriteLine(Cabecalho("CANCELAMENTO") + Environment.NewLine + string.Format("COO do cupom cancelado: {0:000000}   Valor: {1:N2}", cupom.Coo, cupom.Total));
            return 1;
        }

        public static int Bematech_FI_NumeroCupom(ref string numeroCupom)
        {
            numeroCupom = _coo.ToString("000000");
            return 1;
        }

        /// <summary>
        /// Reads the machine's clock, while the driver reads the printer's.
        /// </summary>
        public static int Bematech_FI_DataHoraImpressora(ref string data, ref string hora)
        {
            var agora = DateTime.Now;
            data = agora.ToString("ddMMyy");
            hora = agora.ToString("HHmmss");
            return 1;
        }

        public static int Bematech_FI_LeituraX()
        {
            if (_cupomAberto != null) return CupomJaAberto;

            _coo++;
            _ultimoCupom = null;
            Console.WriteLine(Relatorio("LEITURA X", _dia));
            return 1;
        }

        /// <summary>
        /// data and hora are ignored in this stub; the driver can pass them to the printer to set
        /// its clock along with the reduction.
        /// </summary>
        public static int Bematech_FI_ReducaoZ(string data, string hora)
        {
            if (_cupomAberto != null) return CupomJaAberto;

            _cooReducao = ++_coo;
            _reducoes++;
            _ultimoCupom = null;
            _dataHoraReducao = DateTime.Now;
            _ultimaReducao = _dia;
            _dia = new Totais();
            Console.WriteLine(Relatorio("REDUCAO Z  CRZ " + _reducoes.ToString("0000"), _ultimaReducao));
            return 1;
        }

        public static int Bematech_FI_DataHoraReducao(ref string data, ref string hora)
        {
            data = _dataHoraReducao.HasValue ? _dataHoraReducao.Value.ToString("ddMMyy") : new string(' ', 6);
            hora = _dataHoraReducao.HasValue ? _dataHoraReducao.Value.ToString("HHmmss") : new string(' ', 6);
            return 1;
        }

        /// <summary>
        /// Campos: 0 CRZ, 1 COO, 2 cancelamentos, 3 descontos, 4 venda bruta, 5 os totalizadores
        /// parciais (16 alíquotas, I, N e F, 14 dígitos cada) e 6 o grande total, valores em centavos.
        /// </summary>
        public static int Bematech_FI_DadosUltimaReducao(ref string dados)
        {
            dados = string.Join(",", _reducoes.ToString("0000"), _cooReducao.ToString("000000"), Centavos(_ultimaReducao.Cancelamentos, 14),
                Centavos(_ultimaReducao.Descontos, 14), Centavos(_ultimaReducao.VendaBruta, 18),
                string.Concat(_ultimaReducao.Parciais.Select(p => Centavos(p, 14))), Centavos(_grandeTotal, 18));
            return 1;
        }

        /// <summary>
        /// Campos: 0 CRZ, 1 contador de reinício de operação (nada reinicia este substituto), 2 COO.
        /// </summary>
        public static int Bematech_FI_DadosUltimaReducaoMFD(ref string dados)
        {
            dados = string.Join(",", _reducoes.ToString("0000"), "0000", _cooReducao.ToString("000000"));
            return 1;
        }

        public static int Bematech_FI_NumeroReducoes(ref string numeroReducoes)
        {
            numeroReducoes = _reducoes.ToString("0000");
            return 1;
        }

        public static int Bematech_FI_GrandeTotal(ref string grandeTotal)
        {
            grandeTotal = Centavos(_grandeTotal, 18);
            return 1;
        }

        public static int Bematech_FI_VendaBruta(ref string vendaBruta)
        {
            vendaBruta = Centavos(_dia.VendaBruta, 18);
            return 1;
        }

        public static int Bematech_FI_ValorFormaPagamento(string formaPagamento, ref string valor)
        {
            if (!_formasPagamento.Contains(formaPagamento)) return FormaPagamentoNaoProgramada;

            decimal total;
            _dia.Formas.TryGetValue(formaPagamento, out total);
            valor = Centavos(total, 15);
            return 1;
        }

        public static string Analisa_iRetornoStr(int retorno)
        {
            string mensagem;
            return _mensagens.TryGetValue(retorno, out mensagem) ? mensagem : string.Empty;
        }

        public static void Analisa_iRetorno(int retorno)
        {
            var mensagem = Analisa_iRetornoStr(retorno);
            if (mensagem.Length > 0)
                MessageBox.Show(mensagem, "Impressora Fiscal", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static int Vende(string codigo, string descricao, string aliquota, decimal valorUnitario, decimal quantidade, decimal acrescimo,
            decimal desconto, string unidade)
        {
            if (_cupomAberto == null) return CupomNaoAberto;

            var totalizador = aliquota == "II" ? 16 : aliquota == "NN" ? 17 : aliquota == "FF" ? 18 : aliquota == "0000" ? -1 : Array.IndexOf(_aliquotas, aliquota);
            if (totalizador < 0) return AliquotaNaoProgramada;

            var valor = Math.Round(valorUnitario * quantidade, 2) + acrescimo - desconto;
            _cupomAberto.Parciais[totalizador] += valor;
            _cupomAberto.Descontos += desconto;
            _cupomAberto.Texto.AppendLine(string.Format("{0} {1}  {2:N3} {3} x {4:N3}  {5}  {6,10:N2}", codigo, descricao, quantidade, unidade,
                valorUnitario, totalizador < 16 ? aliquota : aliquota.Substring(1), valor));
            return 1;
        }

        private static void AplicaAjuste(string acrescimoDesconto, string tipo, string valor)
        {
            var ajuste = Valor(valor);
            if (tipo == "%")
                ajuste = Math.Round(_cupomAberto.Total * ajuste / 100, 2);
            if (ajuste == 0) return;

            if (acrescimoDesconto == "D")
            {
                ajuste = -ajuste;
                _cupomAberto.Descontos -= ajuste;
            }
            _cupomAberto.Ajuste += ajuste;
            _cupomAberto.Texto.AppendLine(string.Format("{0} SUBTOTAL {1,10:N2}", acrescimoDesconto == "D" ? "DESCONTO" : "ACRESCIMO", ajuste));
        }

        private static int Fecha(string formaPagamento, decimal valorPago, string mensagem)
        {
            var cupom = _cupomAberto;
            Registra(cupom);
            for (var i = 0; i < 19; i++)
                _dia.Parciais[i] += cupom.Parciais[i];

            decimal valorForma;
            _dia.Formas.TryGetValue(formaPagamento, out valorForma);
            _dia.Formas[formaPagamento] = valorForma + cupom.Total;

            cupom.Texto.AppendLine(string.Format("TOTAL R$ {0,10:N2}", cupom.Total))
                .AppendLine(string.Format("{0} {1,10:N2}", formaPagamento, valorPago))
                .AppendLine(string.Format("TROCO R$ {0,10:N2}", valorPago - cupom.Total))
                .Append(mensagem);
            Console.WriteLine(cupom.Texto);
            _ultimoCupom = cupom;
            _cupomAberto = null;
            return 1;
        }

        /// <summary>
        /// Leva o cupom à venda bruta, ao grande total e aos descontos do dia, distribuindo o
        /// acréscimo ou desconto do subtotal pelas alíquotas na proporção dos seus valores.
        /// </summary>
        private static void Registra(Cupom cupom)
        {
            var subtotal = cupom.Parciais.Sum();
            var ultimo = Array.FindLastIndex(cupom.Parciais, p => p != 0);
            var restante = cupom.Ajuste;
            for (var i = 0; i < ultimo; i++)
            {
                var parte = Math.Round(cupom.Ajuste * cupom.Parciais[i] / subtotal, 2);
                cupom.Parciais[i] += parte;
                restante -= parte;
            }
            if (ultimo >= 0)
                cupom.Parciais[ultimo] += restante;
            cupom.Ajuste = 0;

            _dia.VendaBruta += cupom.Total + cupom.Descontos;
            _dia.Descontos += cupom.Descontos;
            _grandeTotal += cupom.Total + cupom.Descontos;
        }

        private static string Relatorio(string titulo, Totais totais)
        {
            var texto = new StringBuilder().AppendLine(Cabecalho(titulo));
            for (var i = 0; i < 16; i++)
            {
                if (_aliquotas[i] != "0000")
                    texto.AppendLine(string.Format("T{0:00} {1}  {2,14:N2}", i + 1, _aliquotas[i], totais.Parciais[i]));
            }
            return texto.AppendLine(string.Format("I  {0,14:N2}{3}N  {1,14:N2}{3}F  {2,14:N2}", totais.Parciais[16], totais.Parciais[17], totais.Parciais[18], Environment.NewLine))
                .AppendLine(string.Format("CANCELAMENTOS {0,14:N2}", totais.Cancelamentos))
                .AppendLine(string.Format("DESCONTOS     {0,14:N2}", totais.Descontos))
                .AppendLine(string.Format("VENDA BRUTA   {0,14:N2}", totais.VendaBruta))
                .Append(string.Format("GRANDE TOTAL  {0,14:N2}", _grandeTotal)).ToString();
        }

        private static string Cabecalho(string titulo)
        {
            return string.Format("==== {0}  COO {1:000000}  {2:dd/MM/yyyy HH:mm:ss}  {3} ====", titulo, _coo, DateTime.Now, NumeroSerie);
        }

        private static string Centavos(decimal valor, int digitos)
        {
            return ((long)Math.Round(valor * 100)).ToString(new string('0', digitos));
        }

        private static decimal Valor(string valor)
        {
            return decimal.Parse(valor, NumberStyles.Number, CultureInfo.CurrentCulture);
        }
    }
}
