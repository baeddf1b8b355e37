/*
 * Runs a hidden fiscal printer monitor that, once a user check passes, polls a shared ServiceEcf
 * every ten seconds. Load creates the service and authenticates. On success it sets payment forms,
 * hides the window and starts the timer. Each tick cancels coupons, sets payment forms and prints
 * the next coupon, then reloads today's coupons into the grid. The navigation links call report
 * methods on the same service, and Resize and the tray icon hide and restore the window.
 */
using System;
using System.Windows.Forms;
using GarbeVel.ECF.Services;
using System.IO;
using GarbeVel.ECF.Entities;
using System.Reflection;

namespace GarbeVel.ECF
{
    public partial class frmPrincipal : Form
    {

        /// <summary>
        /// Assigned only in Load; every other handler uses it.
        /// </summary>
        ServiceEcf _serviceEcf;

       
        public frmPrincipal()
        {
            InitializeComponent();
        }

        private void frmPrincipal_Load(object sender, EventArgs e)
        {
            _serviceEcf = new ServiceEcf();
            if (!_serviceEcf.AutenticaUsuario())
            {
                // A failed authentication leaves the timer off, so no polling ever starts.
                timer1.Enabled = false;                
            }
            else
            {
                _serviceEcf.SetFormasPagamento(ref tray);
                this.WindowState = FormWindowState.Minimized;
                Hide();
                timer1.Enabled = true;
            }

            // The quoted slashes keep '/' literal whatever the culture; the title shows the
            // executable's last write time.
            string dataCompilacao = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString("dd'/'MM'/'yyyy HH:mm:ss");
            this.Text = "Cupom Fiscal -> " + dataCompilacao;

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Off for the whole tick, so no new tick can start while a step or its message box is
            // still open.
            timer1.Enabled = false;            

            try
            {
                // Each step has its own try, so one failure does not skip the later steps.
                try
                {
                    _serviceEcf.CancelarCupons(ref tray);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Occoreu um erro ao tentar cancelar um cupom. Erro: " + ex.Message + "Trace: " + ex.StackTrace,
                        "Atenção", System.Windows.Forms.MessageBoxButtons.OK);
                }

                try
                {
                    _serviceEcf.SetFormasPagamento(ref tray);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Occoreu um erro ao tentar setar as Formas de Pagamento. Erro: " + ex.Message + "Trace: " + ex.StackTrace, "Atenção", MessageBoxButtons.OK);
                }

                try
                {
                    _serviceEcf.ImprimirProximoCupom(ref tray);
                }
                catch (Exception) { }
                                        
            }
            finally
            {
                try
                {
                    // The bound objects expose extra properties that become generated columns;
                    // these lines hide them by name.
                    dgItens.DataSource = _serviceEcf.GetCuponsDia();  
                    dgItens.Columns["IdNotaFiscal"].Visible = false;
                    dgItens.Columns["NumEquipamento"].Visible = false;
                    dgItens.Columns["DataHoraCriacao"].Visible = false;
                    dgItens.Columns["FormaPagto"].Visible = false;
                    dgItens.Columns["SimplesNacional"].Visible = false;
                    dgItens.Columns["ObsImpostoConsumidor"].Visible = false;
                    
                    dgItens.Refresh();
                }
                catch (Exception) { }
                // Sits after the inner catch, so polling resumes even if the grid refresh throws.
                timer1.Enabled = true;
            }
        }

        private void nbLeituraX_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e)
        {
            _serviceEcf.GetLeituraX();
        }

        private void nbReducaoZ_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e)
        {
            _serviceEcf.GetReducaoZ();
        }

        private void frmPrincipal_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                // Minimizing hides the window, which leaves only the tray icon to reopen it.
                tray.ShowBalloonTip(500, "Monitor ECF", "O monitor se ECF se encontra minimizado. Para abri-lo clique nesse ícone.",
                    ToolTipIcon.Info);
                Hide();
            }
        }

        private void tray_Click(object sender, EventArgs e)
        {
            // Resize hid the window while minimized, so it must be shown and its normal state
            // restored.
            Show();
            Activate();

            if (WindowState == FormWindowState.Minimized)
            {                
                WindowState = FormWindowState.Normal;
            }                
        }

        private void nbAcumuloDiario_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e)
        {
            _serviceEcf.GetAcumuloDiario();
        }

        private void nbSerieEquipamento_LinkClicked(object sender, DevExpress.XtraNavBar.NavBarLinkEventArgs e)
        {
            MessageBox.Show(_serviceEcf.GetNumeroEquipamento());
        }
    }
}
