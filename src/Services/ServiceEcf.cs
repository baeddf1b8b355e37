/*
 * Drives a fiscal coupon printer from a web API: each public method sends HTTP GET requests built
 * from the configured base path and equipment number, deserializes the JSON body with
 * Newtonsoft.Json, and calls ServiceFcnImpressao for the device side. Printing, cancelling and
 * payment setup follow the same pattern of fetching from the API, acting on the printer, then
 * reporting back, with ExisteErro turning a device return code into an error report. Every call
 * blocks on Task.Result, so methods run synchronously on the caller's thread. The constructor
 * fills the equipment number that every URL carries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json;
using GarbeVel.ECF.config;
using GarbeVel.ECF.Entities;

namespace GarbeVel.ECF.Services
{
    public class ServiceEcf
    {
        /// <summary>
        /// Loaded once per instance; its Equipamento is overwritten in the constructor, so every
        /// URL uses the number read from the device.
        /// </summary>
        private readonly Configuracao _config;
        /// <summary>
        /// One HttpClient shared by every request of this instance.
        /// </summary>
        private readonly HttpClient _client;
        private readonly ServiceFcnImpressao _funcoesImpressao;

        public ServiceEcf()
        {
            _config = new Configuracao().ObterConfig();
            _client = new HttpClient();
            // The configured integer printer type is cast to ETipoImpressora to choose the device
            // driver, which needs _config loaded first.
            _funcoesImpressao = new ServiceFcnImpressao((ETipoImpressora)_config.ParametrosImpressao.TipoImpressora);
            // Equipamento is ignored by the XML serializer, so this is its only source; it is sent
            // as the equipamento parameter on every later request.
            _config.ParametrosImpressao.Equipamento = _funcoesImpressao.GetNumeroEquipamento();
        }

        public string GetNumeroEquipamento()
        {
            return _funcoesImpressao.GetNumeroEquipamento();
        }

        public bool AutenticaUsuario()
        {
            // User name and password are escaped with Uri.EscapeDataString so characters such as &
            // or spaces cannot split the query string; Empresa and Conexao are integers and go in
            // unescaped.
            var url = string.Format("{0}autentica?empresa={1}&conexao={2}&usuario={3}&senha={4}", _config.ParametrosAutenticacao.CaminhoWebAPi, 
                _config.ParametrosAutenticacao.Empresa,
                _config.ParametrosAutenticacao.Conexao,
                Uri.EscapeDataString(_config.ParametrosAutenticacao.Usuario),
                Uri.EscapeDataString(_config.ParametrosAutenticacao.Senha));

            using (var response = _client.GetAsync(url))
            {
                // A non-success HTTP status shows the base path and returns false before the body
                // is read.
                if(!response.Result.IsSuccessStatusCode)
                {
                    MessageBox.Show("Falha na conexão com o WebHost. Verifique se o host web está funcionando. Caminho: " + _config.ParametrosAutenticacao.CaminhoWebAPi, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
                var result = response.Result.Content.ReadAsStringAsync();

                //Tratamento na deserialização do json
                var autenticacaoValida = (bool)JsonConvert.DeserializeObject(result.Result, typeof(bool));
                // The body must be a JSON boolean; a false answer is shown as a remote database
                // failure and the method returns false.
                if (!autenticacaoValida)
                {
                    MessageBox.Show("Falha na conexão com a base de dados remota !", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Programs on the printer each payment method the API lists for this equipment, confirming
        /// each success to the API and in a balloon tip.
        /// </summary>
        public void SetFormasPagamento(ref NotifyIcon tray)
        {
            using (var response = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getFormasPagamentoCadastradas?equipamento=" + _config.ParametrosImpressao.Equipamento))
            {
                var result = response.Result.Content.ReadAsStringAsync();

                //Tratamento na deserialização do json
                var ds = (DataTable)JsonConvert.DeserializeObject(result.Result, typeof(DataTable));
                // A null table or one with no rows leaves the printer untouched.
                if (ds != null && ds.Rows.Count > 0)
                {
                    // ProgramaFormaPagamento runs inside the Where filter, so each row is
                    // programmed on the device as it is enumerated, and only rows it returns true
                    // for are confirmed through setFormaPagtoCadastrada; a false result skips the
                    // row without any message.
                    foreach (var row in ds.Rows.Cast<DataRow>().Where(r => _funcoesImpressao.ProgramaFormaPagamento(Convert.ToString(r["Descricao"]))))
                    {
                        using (var ret = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "setFormaPagtoCadastrada?idFormaPagto=" + Convert.ToString(row["IdFormaPagto"]) + "&equipamento=" + _config.ParametrosImpressao.Equipamento))
                        {
                            ret.Result.Content.ReadAsStringAsync();

                            tray.ShowBalloonTip(500, "Monitor ECF", "Forma de Pagamento " + row["Descricao"] + " cadastrada no Equipamento.", ToolTipIcon.Info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same query as SetFormasPagamento but only returns the table, which is null when the body
        /// is JSON null.
        /// </summary>
        public DataTable GetFormasPagamentoCadastradas()
        {
            using (var response = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getFormasPagamentoCadastradas?equipamento=" + _config.ParametrosImpressao.Equipamento))
            {
                var result = response.Result.Content.ReadAsStringAsync();

                //Tratamento na deserialização do json
                var ds = (DataTable)JsonConvert.DeserializeObject(result.Result, typeof(DataTable));
                return ds;
            }
        }

        /// <summary>
        /// Cancels coupons the API marks for cancellation; only an entry matching the printer's
        /// last coupon number is cancelled on the device.
        /// </summary>
        public void CancelarCupons(ref NotifyIcon tray)
        {
            using (var response = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getCuponsCancelar?equipamento=" + _config.ParametrosImpressao.Equipamento))
            {
                var result = response.Result.Content.ReadAsStringAsync();
                if (result == null) return;
                var cuponsCancelar = (List<CupomFiscal>)JsonConvert.DeserializeObject(result.Result, typeof(List<CupomFiscal>));

                if (cuponsCancelar == null || cuponsCancelar.Count <= 0) return;

                foreach (var cupomFiscal in cuponsCancelar)
                {
                    // Read again on every pass, so after one cancellation the next entry is
                    // compared with the printer's current state.
                    var ultimoCupomEmitido = _funcoesImpressao.GetNumeroUltimoCupom();
                    // NumCupom is nullable, so this compares through object equality: e.g. last
                    // coupon 1500 matches only NumCupom 1500, and a null NumCupom falls to the
                    // error branch.
                    if (ultimoCupomEmitido.Equals(cupomFiscal.NumCupom))
                    {
                        // SetUltimoCupomCancelado runs first and its return code is checked;
                        // cupomInvalido true routes any error to setCupomErroValidacao, and
                        // cancelarCupom false avoids a second cancel call.
                        var existeErro = ExisteErro(cupomFiscal.IdNotaFiscal, _funcoesImpressao.SetUltimoCupomCancelado(), true, false);
                        if (!existeErro)
                        {
                            using (var setCupomCancelado = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "setCupomCancelado?idNotaFiscal=" + cupomFiscal.IdNotaFiscal +
                                "&equipamento=" + _config.ParametrosImpressao.Equipamento))
                            {
                                setCupomCancelado.Result.Content.ReadAsStringAsync();
                            }
                            tray.ShowBalloonTip(500, "Monitor ECF", String.Format("Cupom para a NF {0} cancelado com sucesso !", cupomFiscal.IdNotaFiscal), ToolTipIcon.Info);
                        }
                    }
                    else
                    {
                        // A coupon that is not the last one printed is reported as a cancellation
                        // error without touching the device.
                        using (var setCupomErro = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "setCupomErroCancelamento?idNotaFiscal=" + cupomFiscal.IdNotaFiscal +
                            "&equipamento=" + _config.ParametrosImpressao.Equipamento))
                        {
                            setCupomErro.Result.Content.ReadAsStringAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retorna true caso exista erro no equipamento e insere no Banco o campo Mensagem
        /// </summary>
        /// <param name="idNotaFiscal"></param>
        /// <param name="retorno"></param>
        /// <param name="cancelarCupom"></param>
        /// <param name="cupomInvalido"></param>
        /// <returns></returns>
        private bool ExisteErro(int idNotaFiscal, int retorno, bool cupomInvalido, bool cancelarCupom)
        {
            // AnalisaErro maps the device return code to text; null or empty text means success
            // and nothing is sent.
            var erro = _funcoesImpressao.AnalisaErro(retorno);
            if (string.IsNullOrEmpty(erro)) return false;

            // Both reports are sent without waiting for the response, and the error text is
            // escaped for the query string.
            if (!cupomInvalido) //Apenas neste caso o status do Cupom muda para ERRO
                _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "setMensagemCupomFiscal?idNotaFiscal=" + idNotaFiscal +
                    "&equipamento=" + _config.ParametrosImpressao.Equipamento + "&erro=" + Uri.EscapeDataString(erro));
            else
                _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "setCupomErroValidacao?idNotaFiscal=" + idNotaFiscal +
                    "&equipamento=" + _config.ParametrosImpressao.Equipamento + "&erro=" + Uri.EscapeDataString(erro));

            // When requested, the device's last coupon is cancelled after the report; the return
            // code of that cancel is not checked.
            if(cancelarCupom)
                _funcoesImpressao.SetUltimoCupomCancelado();
            return true;
        } 

        /// <summary>
        /// Prints one pending coupon per call: only the first entry the API returns is used, and
        /// every device step stops the method at its first error.
        /// </summary>
        public void ImprimirProximoCupom(ref NotifyIcon tray)
        {
            using (var ret = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getProximoCupom?equipamento=" + _config.ParametrosImpressao.Equipamento))
            {
                var ser = ret.Result.Content.ReadAsStringAsync();
                if (ser == null) return;

                //Tratamento na deserialização do json
                var cupom = (List<CupomFiscal>)JsonConvert.DeserializeObject(ser.Result, typeof(List<CupomFiscal>));
                if (cupom == null || cupom.Count <= 0) return;
                
                // Checks that the printer is on before fetching items; cupomInvalido false sends a
                // failure through setMensagemCupomFiscal.
                var errorExists = ExisteErro(cupom.First().IdNotaFiscal, _funcoesImpressao.VerificaImpressoraLigada(), false, false);
                if(errorExists)
                    return;
                
                using (var retItemsCupom = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getItemsCupom?idNotaFiscal=" + 
                                    cupom.First().IdNotaFiscal + "&equipamento=" + _config.ParametrosImpressao.Equipamento))
                {
                    var json = retItemsCupom.Result.Content.ReadAsStringAsync();
                    var itensCupom = (List<ItemCupomFiscal>)JsonConvert.DeserializeObject(json.Result, typeof(List<ItemCupomFiscal>));
                    // A note with no items returns before any coupon is opened on the device.
                    if (itensCupom == null || itensCupom.Count <= 0) return;
                    
                    //Verifica se existem cupons pendentes e abre um cupom - Ultimo Cupom
                    var existeErro =  ExisteErro(cupom.First().IdNotaFiscal, 
                                        _funcoesImpressao.AbreCupom(cupom.First().NumCpfCnpj), true, false);
                    // An error while opening returns without a cancel, since cancelarCupom is
                    // false.
                    if (existeErro)
                    {
                        return;
                    }
                        
                    var totalItemsCupom = 0.0M;
                    var valorCupom = cupom.First().ValorTotalNota;
                    foreach (var item in itensCupom)
                    {
                        // The product id is zero-padded to eight digits, e.g. 123 becomes
                        // 00000123.
                        var idProduto = Convert.ToString(item.IdProduto).PadLeft(8, '0');
                        var desProduto = item.Descricao;
                        // The default II is replaced by FF for ST items, and any positive ICMS
                        // rate overrides both. That rate is formatted with two decimals, padded to
                        // five characters and stripped of separators before GetAliquotaAproximada,
                        // e.g. 7 becomes 7.00, then 07.00, then 0700, and 18 becomes 1800.
                        var flagAliquota = "II";
                            
                        //Item com ST - Isento F. Não será tribuído.
                        if (item.ItemComSt)
                            flagAliquota = "FF";
                        
                        //Item com aliquota de Icms
                        if (item.AliqICMS > 0.0M)
                            flagAliquota = _funcoesImpressao.GetAliquotaAproximada(String.Format("{0:N2}", item.AliqICMS).PadLeft(5, '0').Replace(",", "").Replace(".", ""));
                        
                        var tipoQtd = item.TipoQtd;
                        // Quantity, item total and unit price use three decimals, while the
                        // discount and addition values use two, all in the current culture's
                        // number format.
                        var qtdProduto = String.Format("{0:N3}", item.QuantAtendida);
                        var casasDecimais = item.CasasDecimais;
                        var totalItem = String.Format("{0:N3}", item.ValorLiquido);
                        var vlrUnitario = String.Format("{0:N3}", item.ValorBruto);
                        var tipoDesconto = item.TipoDesconto;
                        var pctDescAcresc = String.Format("{0:N2}", item.PercDesconto);
                        // Only the first two characters of the unit are sent, e.g. UNID becomes UN
                        // and L stays L.
                        var descUnMedida = Convert.ToString(item.Unidade).Substring(0, item.Unidade.Length > 2 ? 2 : item.Unidade.Length);
                        var valorDesconto = String.Format("{0:N2}", item.ValorDesconto);
                        var valorAcrescimo = String.Format("{0:N2}", item.ValorAcrescimo);
                            
                        //Soma para verificar o valor total do CUPOM
                        totalItemsCupom = totalItemsCupom + (Convert.ToDecimal(qtdProduto) * Convert.ToDecimal(totalItem));
                            
                        // The running sum above parses the rounded strings back, e.g. quantity
                        // 2.000 and total 5.500 add 11.000. Each item is sold with cupomInvalido
                        // and cancelarCupom true, so a failure reports a validation error and
                        // cancels the open coupon.
                        existeErro = ExisteErro(cupom.First().IdNotaFiscal,
                                                _funcoesImpressao.VendeItemDepartamento(idProduto, desProduto, flagAliquota, vlrUnitario, qtdProduto,
                                                                                      valorAcrescimo, valorDesconto, descUnMedida), true, true);
                        if (existeErro)
                            return;
                    }

                    // Simples Nacional notes get the legal text instead of the thank-you line;
                    // ObsImpostoConsumidor is appended after a space when present.
                    var msgEspecifica = cupom.First().SimplesNacional ? "ICMS A SER RECOLHIDO CONFORME LC 123/2006 - SIMPLES NACIONAL" : "Obrigado. Volte Sempre";

                    if(!string.IsNullOrEmpty(cupom.First().ObsImpostoConsumidor))
                        msgEspecifica += " " + cupom.First().ObsImpostoConsumidor;

                    //Caso o total do cupom seja maior que o total real
                    var vlrTotalFrag = valorCupom - totalItemsCupom;

                    // A positive difference closes with A, zero or negative with D, and both
                    // amounts go unsigned: e.g. note 100.00 with items 98.50 sends A and 1.50,
                    // while note 95.00 sends D and 3.50.
                    var acrescimoDesconto = vlrTotalFrag > 0.0M ? "A" : "D";

                    var fechaCupom = _funcoesImpressao.FechaCupom(cupom.First().FormaPagto, acrescimoDesconto, "$", 
                                    String.Format("{0:N2}", Math.Abs(vlrTotalFrag)), String.Format("{0:N2}", Math.Abs(valorCupom)), msgEspecifica);
                    existeErro = ExisteErro(cupom.First().IdNotaFiscal, fechaCupom, true, true);
                    if (existeErro)
                        return;

                    if (fechaCupom == 1) //Equipamento respondeu o cupom impresso com sucesso
                    {
                        // The new coupon number also passes through ExisteErro before it is stored
                        // with the note.
                        var cupomEmitido = _funcoesImpressao.GetNumeroUltimoCupom();
                        
                        existeErro = ExisteErro(cupom.First().IdNotaFiscal, cupomEmitido, true, true);
                        if (existeErro)
                            return;

                        var dataHoraEmissao = _funcoesImpressao.GetDataHoraImpressora();
                        // The device returns the date and time as text, or Erro: followed by a
                        // numeric code, e.g. Erro:-5 becomes -5 for ExisteErro; non-numeric text
                        // after the prefix makes Convert.ToInt32 throw.
                        if (dataHoraEmissao.Contains("Erro:"))
                        {
                            var codErroHora = dataHoraEmissao.Replace("Erro:", "");
                            existeErro = ExisteErro(cupom.First().IdNotaFiscal, Convert.ToInt32(codErroHora), true, true);
                            if (existeErro)
                                return;
                        }
                        
                        // The date and time are appended exactly as the device returned them,
                        // without escaping.
                        using (var retImpresso = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "setCupomImpresso?idNotaFiscal=" + cupom.First().IdNotaFiscal + 
                                                   "&dataHoraEmissao=" + dataHoraEmissao + "&numCupom=" + cupomEmitido + "&equipamento=" + _config.ParametrosImpressao.Equipamento))
                        {
                            retImpresso.Result.Content.ReadAsStringAsync();
                        }
                        tray.ShowBalloonTip(500, "Monitor ECF", string.Format("Cupom para a NF {0} impresso com sucesso !", cupom.First().IdNotaFiscal), ToolTipIcon.Info);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the API's coupon list for this equipment, or null when the body is JSON null.
        /// </summary>
        public List<CupomFiscal> GetCuponsDia()
        {
            using (var response = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getCuponsDia?equipamento=" + _config.ParametrosImpressao.Equipamento))
            {
                var result = response.Result.Content.ReadAsStringAsync();

                //Tratamento na deserialização do json
                var cupons = (List<CupomFiscal>)JsonConvert.DeserializeObject(result.Result, typeof(List<CupomFiscal>));
                return cupons;
            }
        }

        public void GetLeituraX()
        {
            _funcoesImpressao.GetLeituraX();
        }

        public void GetReducaoZ()
        {
            _funcoesImpressao.GetReducaoZ();
        }

        /// <summary>
        /// Splits text into consecutive chunks of qtdCaracteresQuebra characters; a trailing
        /// remainder shorter than that is dropped, e.g. 30 characters with 14 give two chunks and
        /// lose the last 2, and a size of zero or less gives an empty array.
        /// </summary>
        public string[] GetArrayFromString(string conteudo, int qtdCaracteresQuebra)
        {
            var retorno = new List<string>();
            var registro = "";
            for (var i = 0; i < conteudo.Length; i++)
            {
                registro = registro + conteudo[i];
                if (!registro.Length.Equals(qtdCaracteresQuebra)) continue;

                retorno.Add(registro);
                registro = "";
            }
            return retorno.ToArray();
        }

        /// <summary>
        /// Sends the printer's last Z reduction totals to the API: a header record first, then one
        /// record per tax totalizer tied to the id the header returns.
        /// </summary>
        public void GetAcumuloDiario()
        {
            //Obtem o movimento da ultima Reducao Z (contador de reducoes 
            var ultimaDataReducaoZ = _funcoesImpressao.GetDataHoraReducao();
            // An empty date stops before any request is made.
            if (ultimaDataReducaoZ.Equals(String.Empty))
            {
                MessageBox.Show("Não é possível fazer o Acumulo Diário de ECF porquê a data de última Redução Z não pôde ser recuperada.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            //Obtem o ultimo cupom da data - Caso nao exista então retornar e não processar
            using (var ret = _client.GetAsync(_config.ParametrosAutenticacao.CaminhoWebAPi + "getUltimoCupomAcumulo?equipamento=" + _config.ParametrosImpressao.Equipamento))
            {
                var ser = ret.Result.Content.ReadAsStringAsync();
                if (ser == null) return;
                
                //Tratamento na deserialização do json
                var numCooUltCupomDtAtual = (int)JsonConvert.DeserializeObject(ser.Result, typeof(int));
                // Zero is accepted; only a negative number from the API stops here.
                if (!(numCooUltCupomDtAtual > -1))
                {
                    MessageBox.Show("Não é possível fazer o Acumulo Diário de ECF devido a não existirem cupons impressos anteriores ao dia de hoje.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }

                //Campos da Tabela ACUMULODIARIOECF
                var numCooInicio = numCooUltCupomDtAtual;
                // The final counter is one below the printer's last coupon number, e.g. 1500 gives
                // 1499.
                var numCooFinal = _funcoesImpressao.GetNumeroUltimoCupom() - 1;

                //Faz o acumulo no ERP com os dados obtidos na Impressora
                var grandeTotal = _funcoesImpressao.GetGrandeTotal();

                var aliquotasProgramadas = _funcoesImpressao.GetAliquotasImpressora();
                var issProgramadas = _funcoesImpressao.GetAliquotasIss();
                var numReducoesZ = _funcoesImpressao.GetNumeroReducoes();
                var cdReinicio = _funcoesImpressao.GetContadorReinicio();

                // A restart counter of zero is sent as 1.
                if (cdReinicio == 0)
                    cdReinicio = 1;
                
                var dadosUltimaReducao = _funcoesImpressao.GetDadosUltimaReducao();

                //Obtem as aliquotas de acumulo da impressora
                var vendaBrutaTotal = 0.0;
                // Keys are code|position, later split on '|' into the aliquota and posicaoAliquota
                // parameters; values are the device's integer amounts divided by 100, e.g. 12345
                // becomes 123.45.
                var acumuloDiario = new Dictionary<String, double>();
                
                acumuloDiario.Add("CANC|0", Convert.ToDouble(dadosUltimaReducao[2]) / 100);
                vendaBrutaTotal += Convert.ToDouble(dadosUltimaReducao[2]) / 100;
                
                acumuloDiario.Add("DESC|0", Convert.ToDouble(dadosUltimaReducao[3]) / 100);
                vendaBrutaTotal += Convert.ToDouble(dadosUltimaReducao[3]) / 100;
                
                // Field 5 of the reduction data is cut into 14-character totalizers; indexes 0 to
                // 15 pair with the programmed rates, and 16 to 18 are stored as I, N and F at
                // position 0.
                var totalizadoresParciais = GetArrayFromString(dadosUltimaReducao[5], 14);
                
                acumuloDiario.Add("I|0", Convert.ToDouble(totalizadoresParciais[16]) / 100);
                vendaBrutaTotal += Convert.ToDouble(totalizadoresParciais[16]) / 100;
                acumuloDiario.Add("N|0", Convert.ToDouble(totalizadoresParciais[17]) / 100);
                vendaBrutaTotal += Convert.ToDouble(totalizadoresParciais[17]) / 100;
                acumuloDiario.Add("F|0", Convert.ToDouble(totalizadoresParciais[18]) / 100);
                vendaBrutaTotal += Convert.ToDouble(totalizadoresParciais[18]) / 100;
                
                //[Aliquotas Programadas no Sistema]
                for (var j = 0; j < 16; j++)
                {
                    // Rates reading 0000 are skipped; others are keyed with a 1-based position,
                    // e.g. rate 1800 at j = 2 becomes 1800|3, and their amount joins the gross
                    // total that already holds the cancelled and discount amounts.
                    if (aliquotasProgramadas[j].Equals("0000")) continue;
                    acumuloDiario.Add(aliquotasProgramadas[j] + "|" + Convert.ToString(j + 1), Convert.ToDouble(totalizadoresParciais[j]) / 100);
                    vendaBrutaTotal += Convert.ToDouble(totalizadoresParciais[j]) / 100;
                }

                // Numbers are written with Convert.ToString and no escaping, so decimal separators
                // follow the current culture.
                var url = _config.ParametrosAutenticacao.CaminhoWebAPi + "setAcumuloEcf?dataMovimento=" + ultimaDataReducaoZ +
                          "&numCooInicio=" + numCooInicio +
                          "&numCooFinal=" + numCooFinal +
                          "&contReduzaoZ=" + numReducoesZ +
                          "&contReinicio=" + cdReinicio +
                          "&valorVendaBruta=" + Convert.ToString(vendaBrutaTotal) +
                          "&valorTotalizadorGeral=" + Convert.ToString(grandeTotal) +
                          "&equipamento=" + _config.ParametrosImpressao.Equipamento +
                          "&empresa=" + _config.ParametrosAutenticacao.Empresa;

                using (var response = _client.GetAsync(url))
                {
                    var result = response.Result.Content.ReadAsStringAsync();

                    //Retorna o Valor do DataEntryId caso seja >=0 (Sucesso) e PercorreMatriz. Caso seja <0 (Falha)
                    var acumuloDiarioEcfId = (int)JsonConvert.DeserializeObject(result.Result, typeof(int));
                    if (acumuloDiarioEcfId < 0) return;

                    // Each totalizer is posted separately with the header id, and the boolean each
                    // request returns does not affect the loop.
                    foreach (var acumulo in acumuloDiario)
                    {
                        var acumuloInfo = acumulo.Key.Split('|');
                        var url2 = _config.ParametrosAutenticacao.CaminhoWebAPi + "setAcumuloEcfAliquota?seqAliquotaECF=" + acumuloDiarioEcfId +
                                                                    "&posicaoAliquota=" + acumuloInfo[1] +
                                                                    "&aliquota=" + acumuloInfo[0] +
                                                                    "&valorVendaBruta=" + Convert.ToString(acumulo.Value) +
                                                                    "&equipamento=" + _config.ParametrosImpressao.Equipamento;

                        using (var response2 = _client.GetAsync(url2))
                        {
                            var result2 = response2.Result.Content.ReadAsStringAsync();
                            
                            var dec = (bool)JsonConvert.DeserializeObject(result2.Result, typeof(bool));
                        }
                    }
                }
            }
        }
    }
}
