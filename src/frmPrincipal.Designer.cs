namespace GarbeVel.ECF
{
    partial class frmPrincipal
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrincipal));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.navBarControl1 = new DevExpress.XtraNavBar.NavBarControl();
            this.navBarGroup1 = new DevExpress.XtraNavBar.NavBarGroup();
            this.nbLeituraX = new DevExpress.XtraNavBar.NavBarItem();
            this.nbReducaoZ = new DevExpress.XtraNavBar.NavBarItem();
            this.nbAcumuloDiario = new DevExpress.XtraNavBar.NavBarItem();
            this.nbSerieEquipamento = new DevExpress.XtraNavBar.NavBarItem();
            this.navBarGroup2 = new DevExpress.XtraNavBar.NavBarGroup();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgItens = new System.Windows.Forms.DataGridView();
            this.tray = new System.Windows.Forms.NotifyIcon(this.components);
            this.NumCupom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StatusImpCupom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DscStatusImpCupom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Mensagem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataHoraEmissao = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NumCpfCnpj = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ValorTotalNota = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgItens)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 10000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // navBarControl1
            // 
            this.navBarControl1.ActiveGroup = this.navBarGroup1;
            this.navBarControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.navBarControl1.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.navBarGroup1,
            this.navBarGroup2});
            this.navBarControl1.Items.AddRange(new DevExpress.XtraNavBar.NavBarItem[] {
            this.nbLeituraX,
            this.nbReducaoZ,
            this.nbAcumuloDiario,
            this.nbSerieEquipamento});
            this.navBarControl1.Location = new System.Drawing.Point(0, 0);
            this.navBarControl1.Name = "navBarControl1";
            this.navBarControl1.OptionsNavPane.ExpandedWidth = 213;
            this.navBarControl1.Size = new System.Drawing.Size(213, 562);
            this.navBarControl1.TabIndex = 2;
            this.navBarControl1.Text = "navBarControl1";
            // 
            // navBarGroup1
            // 
            this.navBarGroup1.Caption = "Relatórios Fiscais";
            this.navBarGroup1.Expanded = true;
            this.navBarGroup1.ItemLinks.AddRange(new DevExpress.XtraNavBar.NavBarItemLink[] {
            new DevExpress.XtraNavBar.NavBarItemLink(this.nbLeituraX),
            new DevExpress.XtraNavBar.NavBarItemLink(this.nbReducaoZ),
            new DevExpress.XtraNavBar.NavBarItemLink(this.nbAcumuloDiario),
            new DevExpress.XtraNavBar.NavBarItemLink(this.nbSerieEquipamento)});
            this.navBarGroup1.Name = "navBarGroup1";
            // 
            // nbLeituraX
            // 
            this.nbLeituraX.Caption = "Leitura X";
            this.nbLeituraX.LargeImage = global::GarbeVel.ECF.Properties.Resources.note;
            this.nbLeituraX.Name = "nbLeituraX";
            this.nbLeituraX.SmallImage = global::GarbeVel.ECF.Properties.Resources.note1;
            this.nbLeituraX.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.nbLeituraX_LinkClicked);
            // 
            // nbReducaoZ
            // 
            this.nbReducaoZ.Caption = "Redução Z";
            this.nbReducaoZ.LargeImage = global::GarbeVel.ECF.Properties.Resources.note;
            this.nbReducaoZ.Name = "nbReducaoZ";
            this.nbReducaoZ.SmallImage = global::GarbeVel.ECF.Properties.Resources.note1;
            this.nbReducaoZ.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.nbReducaoZ_LinkClicked);
            // 
            // nbAcumuloDiario
            // 
            this.nbAcumuloDiario.Caption = "Acumulo Diário de ECF";
            this.nbAcumuloDiario.LargeImage = global::GarbeVel.ECF.Properties.Resources.note;
            this.nbAcumuloDiario.Name = "nbAcumuloDiario";
            this.nbAcumuloDiario.SmallImage = global::GarbeVel.ECF.Properties.Resources.note1;
            this.nbAcumuloDiario.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.nbAcumuloDiario_LinkClicked);
            // 
            // nbSerieEquipamento
            // 
            this.nbSerieEquipamento.Caption = "Série Equipamento";
            this.nbSerieEquipamento.LargeImage = ((System.Drawing.Image)(resources.GetObject("nbSerieEquipamento.LargeImage")));
            this.nbSerieEquipamento.Name = "nbSerieEquipamento";
            this.nbSerieEquipamento.SmallImage = ((System.Drawing.Image)(resources.GetObject("nbSerieEquipamento.SmallImage")));
            this.nbSerieEquipamento.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.nbSerieEquipamento_LinkClicked);
            // 
            // navBarGroup2
            // 
            this.navBarGroup2.Caption = "Cupom Fiscal";
            this.navBarGroup2.Expanded = true;
            this.navBarGroup2.Name = "navBarGroup2";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.navBarControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgItens);
            this.splitContainer1.Size = new System.Drawing.Size(869, 562);
            this.splitContainer1.SplitterDistance = 213;
            this.splitContainer1.TabIndex = 3;
            // 
            // dgItens
            // 
            this.dgItens.AllowUserToAddRows = false;
            this.dgItens.AllowUserToDeleteRows = false;
            this.dgItens.AllowUserToOrderColumns = true;
            this.dgItens.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgItens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgItens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.NumCupom,
            this.StatusImpCupom,
            this.DscStatusImpCupom,
            this.Mensagem,
            this.DataHoraEmissao,
            this.NumCpfCnpj,
            this.ValorTotalNota});
            this.dgItens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgItens.Location = new System.Drawing.Point(0, 0);
            this.dgItens.MultiSelect = false;
            this.dgItens.Name = "dgItens";
            this.dgItens.ReadOnly = true;
            this.dgItens.Size = new System.Drawing.Size(652, 562);
            this.dgItens.TabIndex = 2;
            // 
            // tray
            // 
            this.tray.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.tray.BalloonTipTitle = "Monitor ECF";
            this.tray.Icon = ((System.Drawing.Icon)(resources.GetObject("tray.Icon")));
            this.tray.Text = "Monitor ECF";
            this.tray.Visible = true;
            this.tray.Click += new System.EventHandler(this.tray_Click);
            // 
            // NumCupom
            // 
            this.NumCupom.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.NumCupom.DataPropertyName = "NumCupom";
            this.NumCupom.HeaderText = "Nº Cupom";
            this.NumCupom.Name = "NumCupom";
            this.NumCupom.ReadOnly = true;
            this.NumCupom.Width = 80;
            // 
            // StatusImpCupom
            // 
            this.StatusImpCupom.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.StatusImpCupom.DataPropertyName = "StatusImpCupom";
            this.StatusImpCupom.HeaderText = "Status Impressão";
            this.StatusImpCupom.Name = "StatusImpCupom";
            this.StatusImpCupom.ReadOnly = true;
            this.StatusImpCupom.Visible = false;
            this.StatusImpCupom.Width = 113;
            // 
            // DscStatusImpCupom
            // 
            this.DscStatusImpCupom.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.DscStatusImpCupom.DataPropertyName = "DscStatusImpCupom";
            this.DscStatusImpCupom.HeaderText = "Status";
            this.DscStatusImpCupom.Name = "DscStatusImpCupom";
            this.DscStatusImpCupom.ReadOnly = true;
            this.DscStatusImpCupom.Width = 62;
            // 
            // Mensagem
            // 
            this.Mensagem.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Mensagem.DataPropertyName = "Mensagem";
            this.Mensagem.HeaderText = "Mensagem";
            this.Mensagem.Name = "Mensagem";
            this.Mensagem.ReadOnly = true;
            this.Mensagem.Width = 84;
            // 
            // DataHoraEmissao
            // 
            this.DataHoraEmissao.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.DataHoraEmissao.DataPropertyName = "DataHoraEmissao";
            this.DataHoraEmissao.HeaderText = "Emissão";
            this.DataHoraEmissao.Name = "DataHoraEmissao";
            this.DataHoraEmissao.ReadOnly = true;
            this.DataHoraEmissao.Width = 71;
            // 
            // NumCpfCnpj
            // 
            this.NumCpfCnpj.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.NumCpfCnpj.DataPropertyName = "NumCpfCnpj";
            this.NumCpfCnpj.HeaderText = "CPF / CNPJ";
            this.NumCpfCnpj.Name = "NumCpfCnpj";
            this.NumCpfCnpj.ReadOnly = true;
            this.NumCpfCnpj.Width = 90;
            // 
            // ValorTotalNota
            // 
            this.ValorTotalNota.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ValorTotalNota.DataPropertyName = "ValorTotalNota";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
            this.ValorTotalNota.DefaultCellStyle = dataGridViewCellStyle1;
            this.ValorTotalNota.HeaderText = "Valor";
            this.ValorTotalNota.Name = "ValorTotalNota";
            this.ValorTotalNota.ReadOnly = true;
            this.ValorTotalNota.Width = 56;
            // 
            // frmPrincipal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(869, 562);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPrincipal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cupom Fiscal";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.frmPrincipal_Load);
            this.Resize += new System.EventHandler(this.frmPrincipal_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgItens)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timer1;
        private DevExpress.XtraNavBar.NavBarControl navBarControl1;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroup1;
        private DevExpress.XtraNavBar.NavBarItem nbLeituraX;
        private DevExpress.XtraNavBar.NavBarItem nbReducaoZ;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroup2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dgItens;
        private System.Windows.Forms.NotifyIcon tray;
        private DevExpress.XtraNavBar.NavBarItem nbAcumuloDiario;
        private DevExpress.XtraNavBar.NavBarItem nbSerieEquipamento;
        private System.Windows.Forms.DataGridViewTextBoxColumn NumCupom;
        private System.Windows.Forms.DataGridViewTextBoxColumn StatusImpCupom;
        private System.Windows.Forms.DataGridViewTextBoxColumn DscStatusImpCupom;
        private System.Windows.Forms.DataGridViewTextBoxColumn Mensagem;
        private System.Windows.Forms.DataGridViewTextBoxColumn DataHoraEmissao;
        private System.Windows.Forms.DataGridViewTextBoxColumn NumCpfCnpj;
        private System.Windows.Forms.DataGridViewTextBoxColumn ValorTotalNota;
    }
}
