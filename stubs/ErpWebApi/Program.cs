// Substituto da Web API do ERP, que não faz parte deste programa e não se tem aqui: um pequeno
// servidor HTTP em localhost, na porta que o Config.xml do monitor indica, com só as ações que o
// ServiceEcf chama. O estado fica em memória, carregado ao iniciar de um arquivo JSON (dados.json).
// Uso: mono ErpWebApi.exe <Configs/Config.xml> <dados.json>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using GarbeVel.ECF.config;
using GarbeVel.ECF.Entities;
using Newtonsoft.Json;

namespace ErpWebApi
{
    /// <summary>
    /// Iniciar reads the base URL from Config.xml, loads dados.json, fills missing creation dates
    /// and status descriptions, and starts one background thread that serves requests one at a
    /// time. The path after the base path names the action in Responder, which reads and changes
    /// the in-memory lists directly. A known action answers 200 with JSON, an unknown one 404, and
    /// any exception 500 with its message, so an idNotaFiscal that is not found gives 500. Status
    /// changes go through MudaStatus, which keeps the description in step with the number. The log
    /// line for each request is written before its response is closed.
    /// </summary>
    public class FormaPagamento
    {
        public int IdFormaPagto { get; set; }
        public string Descricao { get; set; }
    }

    public class CupomErp : CupomFiscal
    {
        public List<ItemCupomFiscal> Itens { get; set; }

        /// <summary>
        /// Faz as vezes do usuário do ERP que pede o cancelamento do cupom logo depois de impresso.
        /// </summary>
        public bool CancelarAposImpressao { get; set; }
    }

    public class DadosErp
    {
        public ParametrosAutenticacao Usuario { get; set; }
        public List<FormaPagamento> FormasPagamento { get; set; }
        public List<CupomErp> Cupons { get; set; }
    }

    public class ServidorErp
    {
        public const int Aguardando = 0, Impresso = 1, Erro = 2, ErroValidacao = 3, CancelamentoSolicitado = 4, Cancelado = 5, ErroCancelamento = 6;
        private static readonly string[] _descricoesStatus =
        {
            "Aguardando impressão", "Impresso", "Erro", "Erro de validação", "Cancelamento solicitado", "Cancelado", "Erro no cancelamento"
        };

        private readonly HttpListener _listener = new HttpListener();
        private string _caminho;

        public DadosErp Dados { get; private set; }

        /// <summary>
        /// Formas de pagamento cadastradas por equipamento, como "equipamento|IdFormaPagto".
        /// </summary>
        public HashSet<string> FormasCadastradas { get; private set; }

        /// <summary>
        /// Acúmulos diários recebidos; o id de cada um é a sua posição mais um.
        /// </summary>
        public List<NameValueCollection> Acumulos { get; private set; }
        public List<NameValueCollection> AcumulosAliquota { get; private set; }

        public static ServidorErp Iniciar(string caminhoConfig, string caminhoDados)
        {
            Configuracao config;
            using (var leitor = File.OpenRead(caminhoConfig))
            {
                config = (Configuracao)new XmlSerializer(typeof(Configuracao)).Deserialize(leitor);
            }

            var servidor = new ServidorErp
            {
                Dados = JsonConvert.DeserializeObject<DadosErp>(File.ReadAllText(caminhoDados)),
                FormasCadastradas = new HashSet<string>(),
                Acumulos = new List<NameValueCollection>(),
                AcumulosAliquota = new List<NameValueCollection>()
            };
            foreach (var cupom in servidor.Dados.Cupons)
            {
                if (cupom.DataHoraCriacao == DateTime.MinValue)
                    cupom.DataHoraCriacao = DateTime.Now;
                cupom.DscStatusImpCupom = _descricoesStatus[cupom.StatusImpCupom];
            }

            servidor._caminho = new Uri(config.ParametrosAutenticacao.CaminhoWebAPi).AbsolutePath;
            servidor._listener.Prefixes.Add(config.ParametrosAutenticacao.CaminhoWebAPi);
            servidor._listener.Start();
            new Thread(servidor.Atender) { IsBackground = true }.Start();
            Console.WriteLine("Web API do ERP (substituto) ouvindo em " + config.ParametrosAutenticacao.CaminhoWebAPi);
            return servidor;
        }

        public void Parar()
        {
            _listener.Close();
        }

        private void Atender()
        {
            while (true)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                string resposta;
                try
                {
                    resposta = Responder(contexto.Request.Url.AbsolutePath.Substring(_caminho.Length), contexto.Request.QueryString);
                    contexto.Response.StatusCode = resposta == null ? 404 : 200;
                }
                catch (Exception e)
                {
                    resposta = JsonConvert.SerializeObject(e.Message);
                    contexto.Response.StatusCode = 500;
                }

                Console.WriteLine("{0:HH:mm:ss} {1} {2}", DateTime.Now, contexto.Response.StatusCode, contexto.Request.Url.PathAndQuery);
                var corpo = Encoding.UTF8.GetBytes(resposta ?? "");
                contexto.Response.ContentType = "application/json; charset=utf-8";
                contexto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                contexto.Response.Close();
            }
        }

        /// <summary>
        /// Responde a uma ação com o seu JSON, ou null quando a ação não existe.
        /// </summary>
        private string Responder(string acao, NameValueCollection parametros)
        {
            var equipamento = parametros["equipamento"];
            var cupons = Dados.Cupons.Where(c => c.NumEquipamento == equipamento).ToList();
            var cupom = cupons.FirstOrDefault(c => Convert.ToString(c.IdNotaFiscal) == parametros["idNotaFiscal"]);

            switch (acao)
            {
                case "autentica":
                    var usuario = Dados.Usuario;
                    return Json(parametros["empresa"] == Convert.ToString(usuario.Empresa) && parametros["conexao"] == Convert.ToString(usuario.Conexao)
                        && parametros["usuario"] == usuario.Usuario && parametros["senha"] == usuario.Senha);
                case "getFormasPagamentoCadastradas":
                    return Json(Dados.FormasPagamento.Where(f => !FormasCadastradas.Contains(equipamento + "|" + f.IdFormaPagto)));
                case "setFormaPagtoCadastrada":
                    return Json(FormasCadastradas.Add(equipamento + "|" + parametros["idFormaPagto"]));
                case "getProximoCupom":
                    return Json(cupons.Where(c => c.StatusImpCupom == Aguardando || c.StatusImpCupom == Erro)
                        .OrderBy(c => c.DataHoraCriacao).ThenBy(c => c.IdNotaFiscal).Take(1));
                case "getItemsCupom":
                    return Json(cupom.Itens);
                case "setCupomImpresso":
                    cupom.NumCupom = Convert.ToInt32(parametros["numCupom"]);
                    cupom.DataHoraEmissao = DateTime.ParseExact(parametros["dataHoraEmissao"], "dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture);
                    cupom.Mensagem = null;
                    return MudaStatus(cupom, cupom.CancelarAposImpressao ? CancelamentoSolicitado : Impresso);
                case "setMensagemCupomFiscal":
                    cupom.Mensagem = parametros["erro"];
                    return MudaStatus(cupom, Erro);
                case "setCupomErroValidacao":
                    cupom.Mensagem = parametros["erro"];
                    return MudaStatus(cupom, ErroValidacao);
                case "getCuponsCancelar":
                    return Json(cupons.Where(c => c.StatusImpCupom == CancelamentoSolicitado));
                case "setCupomCancelado":
                    return MudaStatus(cupom, Cancelado);
                case "setCupomErroCancelamento":
                    return MudaStatus(cupom, ErroCancelamento);
                case "getCuponsDia":
                    return Json(cupons.Where(c => c.DataHoraCriacao.Date == DateTime.Today));
                case "getUltimoCupomAcumulo":
                    return Json(cupons.Where(c => c.NumCupom.HasValue && c.DataHoraEmissao < DateTime.Today).Select(c => c.NumCupom.Value).DefaultIfEmpty(-1).Max());
                case "setAcumuloEcf":
                    // Um acúmulo por equipamento e data de movimento: gravar outro falha com -1.
                    if (Acumulos.Any(a => a["equipamento"] == equipamento && a["dataMovimento"] == parametros["dataMovimento"])) return Json(-1);
                    Acumulos.Add(new NameValueCollection(parametros));
                    return Json(Acumulos.Count);
                case "setAcumuloEcfAliquota":
                    var id = Convert.ToInt32(parametros["seqAliquotaECF"]);
                    if (id < 1 || id > Acumulos.Count) return Json(false);
                    AcumulosAliquota.Add(new NameValueCollection(parametros));
                    return Json(true);
            }
            return null;
        }

        private static string MudaStatus(CupomFiscal cupom, int status)
        {
            cupom.StatusImpCupom = status;
            cupom.DscStatusImpCupom = _descricoesStatus[status];
            return Json(true);
        }

        private static string Json(object valor)
        {
            return JsonConvert.SerializeObject(valor);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            ServidorErp.Iniciar(args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
