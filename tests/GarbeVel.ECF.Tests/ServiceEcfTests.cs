/*
 * Drives ServiceEcf end to end against the ERP stub over HTTP and against the printer stub, then
 * checks the ERP's in-memory records and the console text that both stubs write. Each test
 * instance starts its own ERP from dados.json and stops it in Dispose. The printer is a static
 * class, so its COO, programmed forms, open coupon and last coupon carry over between tests in a
 * run, and assertions on COO read the current value with NumeroCupom. The class fixture programs
 * the payment forms once, before any test of the class runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ErpWebApi;
using GarbeVel.ECF.config;
using GarbeVel.ECF.Services;
using Xunit;

namespace GarbeVel.ECF.Tests
{
    /// <summary>
    /// Cada teste fala com um substituto do ERP novo, carregado do dados.json, e imprime no
    /// substituto da impressora, cujo estado é o mesmo para toda a execução.
    /// </summary>
    public class ServiceEcfTests : IClassFixture<ServiceEcfTests.CargaDoMonitor>, IDisposable
    {
        /// <summary>
        /// Como o frmPrincipal ao carregar, programa as formas de pagamento uma vez na impressora.
        /// </summary>
        public class CargaDoMonitor
        {
            public CargaDoMonitor()
            {
                // Stopped so that each test's own server can listen on the same address from
                // Config.xml; the registrations are copied out for the test to compare afterwards.
                var erp = IniciarErp();
                var tray = new NotifyIcon();
                new ServiceEcf().SetFormasPagamento(ref tray);
                erp.Parar();
                FormasCadastradas = erp.FormasCadastradas.ToList();
            }

            public List<string> FormasCadastradas { get; private set; }
        }

        private readonly CargaDoMonitor _carga;
        private readonly ServidorErp _erp;
        private readonly ServiceEcf _servico;
        /// <summary>
        /// Not readonly because the service methods take it by ref, which C# forbids for a readonly
        /// field outside the constructor.
        /// </summary>
        private NotifyIcon _tray = new NotifyIcon();

        public ServiceEcfTests(CargaDoMonitor carga)
        {
            _carga = carga;
            _erp = IniciarErp();
            _servico = new ServiceEcf();
        }

        public void Dispose()
        {
            // Frees the listener prefix so the next test's server can bind the same address.
            _erp.Parar();
            _tray.Dispose();
        }

        [Fact]
        public void AutenticaNoErp()
        {
            Assert.True(_servico.AutenticaUsuario());

            // The password is swapped for one with &, + and #, which in a query split the value,
            // become a space or start a fragment unless they are URL-encoded.
            var config = Path.Combine(Path.GetDirectoryName(typeof(ServiceEcf).Assembly.Location), "Configs", "Config.xml");
            var original = File.ReadAllText(config);
            File.WriteAllText(config, original.Replace("<Senha>caixa123</Senha>", "<Senha>caixa&amp;1+2#3</Senha>"));
            ServiceEcf servico;
            try
            {
                // Built while the changed file is in place; the finally restores the file at once,
                // so later tests and servers read the original.
                servico = new ServiceEcf();
            }
            finally
            {
                File.WriteAllText(config, original);
            }
            // The ERP stub compares this with the decoded senha query value, so an unencoded &
            // alone would cut the value short and fail the login.
            _erp.Dados.Usuario.Senha = "caixa&1+2#3";
            var autenticou = false;
            ResponderMensagens(() => autenticou = servico.AutenticaUsuario());
            Assert.True(autenticou);
        }

        [Fact]
        public void FormasDePagamentoSaoProgramadasECadastradasUmaSoVez()
        {
            var equipamento = _servico.GetNumeroEquipamento();
            Assert.Equal(new[] { equipamento + "|1", equipamento + "|2", equipamento + "|3" }, _carga.FormasCadastradas);

            // This test's server is fresh and lists all three forms as unregistered, but the
            // printer stub still holds them from the fixture and would answer -3 to any
            // reprogramming; nothing is expected to be registered.
            _servico.SetFormasPagamento(ref _tray);

            Assert.Empty(_erp.FormasCadastradas);
        }

        [Fact]
        public void ImprimeOProximoCupomComAliquotaAproximadaEODescontoAteOTotalDaNota()
        {
            // Read before printing, so the check below measures only this coupon's share of the
            // Dinheiro total.
            var valorDinheiro = ValorFormaPagtoEmReais("Dinheiro");

            var saida = Capturar(() => _servico.ImprimirProximoCupom(ref _tray));

            var cupom = Cupom(1010);
            Assert.Equal(NumeroCupom(), cupom.NumCupom);
            Assert.Equal(DateTime.Today, cupom.DataHoraEmissao.Value.Date);
            Assert.Matches(@"QUEIJO MUSSARELA .* 1800 ", saida);
            // [.,] accepts either decimal separator, because the stub formats amounts with the
            // current culture.
            Assert.Matches(@"DESCONTO SUBTOTAL\s+-0[.,]03", saida);
            Assert.Matches(@"TOTAL R\$\s+94[.,]90", saida);
            Assert.Equal(94.90, ValorFormaPagtoEmReais("Dinheiro") - valorDinheiro, 2);
        }

        [Fact]
        public void CupomRecusadoPelaImpressoraVaiAoErpComoErroDeValidacaoEECancelado()
        {
            // Leaves only 1012 as Aguardando or Erro, so getProximoCupom can return nothing else.
            foreach (var cupom in _erp.Dados.Cupons.Where(c => c.IdNotaFiscal != 1012))
                cupom.StatusImpCupom = ServidorErp.Impresso;

            var saida = Capturar(() => _servico.ImprimirProximoCupom(ref _tray));

            Esperar(() => Cupom(1012).StatusImpCupom == ServidorErp.ErroValidacao);
            Assert.Equal("Forma de pagamento não programada.", Cupom(1012).Mensagem);
            // Cancelling the open coupon takes no new COO, so the cancelled COO is still the
            // current one.
            Assert.Contains("COO do cupom cancelado: " + NumeroCupom().ToString("000000"), saida);
        }

        [Fact]
        public void CancelaSoOUltimoCupomImpresso()
        {
            // The ERP stub sets CancelamentoSolicitado on print only for coupons flagged
            // CancelarAposImpressao, so 1010 can reach Cancelado below only with that flag set.
            _servico.ImprimirProximoCupom(ref _tray);

            var saida = Capturar(() => _servico.CancelarCupons(ref _tray));

            Assert.Equal(ServidorErp.Cancelado, Cupom(1010).StatusImpCupom);
            Assert.Contains("COO do cupom cancelado: " + NumeroCupom().ToString("000000"), saida);
            // The printer stub cancels only the open coupon or the last one closed, and it forgets
            // the last one after cancelling it, so 1002 cannot be cancelled there.
            Assert.Equal(ServidorErp.ErroCancelamento, Cupom(1002).StatusImpCupom);

            Cupom(1010).StatusImpCupom = ServidorErp.CancelamentoSolicitado;
            // With nothing left to cancel, no setCupomCancelado request may show in the ERP log
            // that Capturar collects.
            saida = Capturar(() => ResponderMensagens(() => _servico.CancelarCupons(ref _tray)));

            Assert.DoesNotContain("setCupomCancelado", saida);
            Esperar(() => Cupom(1010).StatusImpCupom == ServidorErp.ErroValidacao);
        }

        [Fact]
        public void OMonitorSegueConsultandoOErpDepoisDeUmaFalha()
        {
            using (var monitor = new frmPrincipal())
            {
                monitor.Show();
                _erp.Parar();

                // timer1_Tick and timer1 are private members reached by reflection; renaming
                // either one breaks this test only at run time.
                var tick = typeof(frmPrincipal).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                ResponderMensagens(() => tick.Invoke(monitor, new object[] { null, EventArgs.Empty }));

                var timer = (System.Windows.Forms.Timer)typeof(frmPrincipal).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
                Assert.True(timer.Enabled);
            }
        }

        [Fact]
        public void ListaOsCuponsDoDia()
        {
            var cupons = _servico.GetCuponsDia();

            Assert.Equal(new[] { 1010, 1011, 1012 }, cupons.Select(c => c.IdNotaFiscal));
            Assert.All(cupons, c => Assert.Equal("Aguardando impressão", c.DscStatusImpCupom));
        }

        [Fact]
        public void LeituraXEReducaoZChegamAImpressora()
        {
            var saida = Capturar(() =>
            {
                _servico.GetLeituraX();
                _servico.GetReducaoZ();
            });

            Assert.Contains("==== LEITURA X", saida);
            Assert.Contains("==== REDUCAO Z", saida);
        }

        [Fact]
        public void AcumuloDiarioLevaAoErpOsNumerosDaUltimaReducaoZ()
        {
            // The first Z clears the day totals, so the second Z carries only the coupon printed
            // between the two.
            _servico.GetReducaoZ();
            _servico.ImprimirProximoCupom(ref _tray);
            _servico.GetReducaoZ();

            _servico.GetAcumuloDiario();

            var acumulo = Assert.Single(_erp.Acumulos);
            Assert.Equal("42", acumulo["numCooInicio"]);
            // The second Z took its own COO right after the coupon's, so the coupon's COO is the
            // current COO minus one.
            Assert.Equal(Convert.ToString(NumeroCupom() - 1), acumulo["numCooFinal"]);
            // Venda bruta is the coupon total plus its discounts: 94.90 + 0.30 = 95.20.
            Assert.Equal(Convert.ToString(95.2), acumulo["valorVendaBruta"]);
            var aliquotas = _erp.AcumulosAliquota.Where(a => a["seqAliquotaECF"] == "1").ToDictionary(a => a["aliquota"], a => a["valorVendaBruta"]);
            // After CANC, DESC, I, N and F come only the four rates programmed in the printer
            // stub, in slot order.
            Assert.Equal(new[] { "CANC", "DESC", "I", "N", "F", "1800", "1200", "0700", "2500" }, aliquotas.Keys);
            Assert.Equal(Convert.ToString(0.3), aliquotas["DESC"]);
            Assert.Equal(Convert.ToString(19.74), aliquotas["F"]);

            // A second acúmulo for the same equipment and date gets -1 from the ERP stub; the "?"
            // matches only that call, and no rate is expected to follow it.
            var saida = Capturar(() => _servico.GetAcumuloDiario());

            Assert.Contains("setAcumuloEcf?", saida);
            Assert.DoesNotContain("setAcumuloEcfAliquota", saida);
        }

        [Fact]
        public void InformaASerieDoEquipamento()
        {
            // The ERP stub returns only coupons whose NumEquipamento equals the equipamento
            // parameter, so this serial must match the data.
            Assert.Equal(Cupom(1010).NumEquipamento, _servico.GetNumeroEquipamento());
        }

        private CupomErp Cupom(int idNotaFiscal)
        {
            return _erp.Dados.Cupons.Single(c => c.IdNotaFiscal == idNotaFiscal);
        }

        internal static ServidorErp IniciarErp()
        {
            var pasta = Path.GetDirectoryName(typeof(ServiceEcf).Assembly.Location);
            return ServidorErp.Iniciar(Path.Combine(pasta, "Configs", "Config.xml"), Path.Combine(pasta, "dados.json"));
        }

        private static int NumeroCupom()
        {
            var numero = "";
            BemaFI32.Bematech_FI_NumeroCupom(ref numero);
            return Convert.ToInt32(numero);
        }

        private static string Capturar(Action acao)
        {
            // Console.SetOut is process-wide, so the lines that the ERP listener thread writes
            // during the action are captured too; the finally restores the writer even if the
            // action throws.
            var saidaOriginal = Console.Out;
            var saida = new StringWriter();
            Console.SetOut(saida);
            try
            {
                acao();
            }
            finally
            {
                Console.SetOut(saidaOriginal);
            }
            return saida.ToString();
        }

        private static double ValorFormaPagtoEmReais(string formaPagto)
        {
            var cultura = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                return new ServiceFcnImpressao(ETipoImpressora.Bematech).GetValorFormaPagto(formaPagto);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        /// <summary>
        /// Roda a ação fechando, como quem clica em OK, as caixas de mensagem que ela abrir.
        /// </summary>
        private static void ResponderMensagens(Action acao)
        {
            // A WinForms timer ticks only while a message loop runs on this thread, such as the
            // modal loop of a message box, so the boxes are closed while the action waits on them.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var caixa in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        caixa.Close();
                };
                timer.Start();
                acao();
            }
        }

        /// <summary>
        /// Polls every 50 ms up to 100 times, about five seconds, then asserts once more, so a
        /// timeout fails as a false assertion.
        /// </summary>
        private static void Esperar(Func<bool> condicao)
        {
            for (var i = 0; i < 100 && !condicao(); i++)
                Thread.Sleep(50);
            Assert.True(condicao());
        }
    }

    public class RegrasTests
    {
        [Theory]
        [InlineData("1800", "1800")]
        [InlineData("1700", "1800")]
        [InlineData("1500", "1200")]
        [InlineData("0500", "0700")]
        [InlineData("3000", "2500")]
        public void AliquotaAproximadaEAExataOuAMaisProximaComEmpateParaAMenor(string aliquotaItem, string esperada)
        {
            // 1500 is 300 from both 1200 and 1800, and the tie gives 1200. 0500 is 200 from 0700,
            // which is nearer than 1200. 3000 is nearest to 2500.
            Assert.Equal(esperada, new ServiceFcnImpressao(ETipoImpressora.Bematech).GetAliquotaAproximada(aliquotaItem));
        }

        [Fact]
        public void ArrayFromStringQuebraOsTotalizadoresDeQuatorzeDigitos()
        {
            // 28 characters are cut into two 14-digit pieces, the width of each totalizer in
            // DadosUltimaReducao.
            Assert.Equal(new[] { "00000000012345", "00000000000678" }, new ServiceEcf().GetArrayFromString("0000000001234500000000000678", 14));
        }
    }
}
