namespace Zensaro.Kiosk
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnLogout = new System.Windows.Forms.Button();
            this.clearLogBtn = new System.Windows.Forms.Button();
            this.lblClientName = new System.Windows.Forms.Label();
            this.settingsBtn = new System.Windows.Forms.Button();
            this.signalrConnLbl = new System.Windows.Forms.Label();
            this.terminalLbl = new System.Windows.Forms.Label();
            this.posConnLbl = new System.Windows.Forms.Label();
            this.pingBtn = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabOkc = new System.Windows.Forms.TabPage();
            this.tabScale = new System.Windows.Forms.TabPage();
            this.txtAgirlik = new System.Windows.Forms.TextBox();
            this.ddComportList = new System.Windows.Forms.ComboBox();
            this.btnScaleConnect = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.btnScaleRefresh = new System.Windows.Forms.Button();
            this.tabPrinter = new System.Windows.Forms.TabPage();
            this.lblPrinterStatus = new System.Windows.Forms.Label();
            this.printerComboBox = new System.Windows.Forms.ComboBox();
            this.btnPrinterConnect = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.btnPrinterRefresh = new System.Windows.Forms.Button();
            this.tbKiosk = new System.Windows.Forms.TabPage();
            this.chkKioskFull = new System.Windows.Forms.CheckBox();
            this.chkKioskReset = new System.Windows.Forms.CheckBox();
            this.chkKiosk = new System.Windows.Forms.CheckBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnCheckUpdate = new System.Windows.Forms.Button();
            this.tmrIngenico = new System.Windows.Forms.Timer(this.components);
            this.tmrStartup = new System.Windows.Forms.Timer(this.components);
            this.tmrCheckStatus = new System.Windows.Forms.Timer(this.components);
            this.btnKiosk2 = new System.Windows.Forms.Button();
            this.btnRetry = new System.Windows.Forms.Button();
            this.lblPendingCount = new System.Windows.Forms.Label();
            this.btnManualResend = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabOkc.SuspendLayout();
            this.tabScale.SuspendLayout();
            this.tabPrinter.SuspendLayout();
            this.tbKiosk.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.BackColor = System.Drawing.Color.LightGray;
            this.txtLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtLog.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtLog.ForeColor = System.Drawing.Color.Black;
            this.txtLog.Location = new System.Drawing.Point(21, 291);
            this.txtLog.Margin = new System.Windows.Forms.Padding(4, 6, 4, 6);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(801, 338);
            this.txtLog.TabIndex = 4;
            // 
            // btnLogout
            // 
            this.btnLogout.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLogout.Location = new System.Drawing.Point(657, 144);
            this.btnLogout.Margin = new System.Windows.Forms.Padding(6);
            this.btnLogout.Name = "btnLogout";
            this.btnLogout.Size = new System.Drawing.Size(160, 40);
            this.btnLogout.TabIndex = 5;
            this.btnLogout.Text = "Oturumu Kapat";
            this.btnLogout.UseVisualStyleBackColor = true;
            this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
            // 
            // clearLogBtn
            // 
            this.clearLogBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clearLogBtn.Location = new System.Drawing.Point(657, 237);
            this.clearLogBtn.Margin = new System.Windows.Forms.Padding(6);
            this.clearLogBtn.Name = "clearLogBtn";
            this.clearLogBtn.Size = new System.Drawing.Size(163, 42);
            this.clearLogBtn.TabIndex = 3;
            this.clearLogBtn.Text = "Temizle";
            this.clearLogBtn.UseVisualStyleBackColor = true;
            this.clearLogBtn.Click += new System.EventHandler(this.clearLogBtn_Click);
            // 
            // lblClientName
            // 
            this.lblClientName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClientName.Location = new System.Drawing.Point(17, 15);
            this.lblClientName.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblClientName.Name = "lblClientName";
            this.lblClientName.Size = new System.Drawing.Size(461, 33);
            this.lblClientName.TabIndex = 7;
            this.lblClientName.Text = "CLIENT";
            // 
            // settingsBtn
            // 
            this.settingsBtn.Location = new System.Drawing.Point(455, 57);
            this.settingsBtn.Margin = new System.Windows.Forms.Padding(6);
            this.settingsBtn.Name = "settingsBtn";
            this.settingsBtn.Size = new System.Drawing.Size(147, 52);
            this.settingsBtn.TabIndex = 8;
            this.settingsBtn.Text = "Ayarlar";
            this.settingsBtn.UseVisualStyleBackColor = true;
            this.settingsBtn.Click += new System.EventHandler(this.settingsBtn_Click);
            // 
            // signalrConnLbl
            // 
            this.signalrConnLbl.AutoSize = true;
            this.signalrConnLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.signalrConnLbl.ForeColor = System.Drawing.Color.Red;
            this.signalrConnLbl.Location = new System.Drawing.Point(476, 24);
            this.signalrConnLbl.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.signalrConnLbl.Name = "signalrConnLbl";
            this.signalrConnLbl.Size = new System.Drawing.Size(169, 24);
            this.signalrConnLbl.TabIndex = 11;
            this.signalrConnLbl.Text = "SOCKET KAPALI";
            // 
            // terminalLbl
            // 
            this.terminalLbl.AutoSize = true;
            this.terminalLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.terminalLbl.Location = new System.Drawing.Point(17, 48);
            this.terminalLbl.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.terminalLbl.Name = "terminalLbl";
            this.terminalLbl.Size = new System.Drawing.Size(92, 24);
            this.terminalLbl.TabIndex = 12;
            this.terminalLbl.Text = "Terminal";
            // 
            // posConnLbl
            // 
            this.posConnLbl.AutoSize = true;
            this.posConnLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.posConnLbl.ForeColor = System.Drawing.Color.Red;
            this.posConnLbl.Location = new System.Drawing.Point(12, 20);
            this.posConnLbl.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.posConnLbl.Name = "posConnLbl";
            this.posConnLbl.Size = new System.Drawing.Size(120, 24);
            this.posConnLbl.TabIndex = 14;
            this.posConnLbl.Text = "eşleşmemiş";
            // 
            // pingBtn
            // 
            this.pingBtn.Enabled = false;
            this.pingBtn.Location = new System.Drawing.Point(16, 57);
            this.pingBtn.Margin = new System.Windows.Forms.Padding(6);
            this.pingBtn.Name = "pingBtn";
            this.pingBtn.Size = new System.Drawing.Size(147, 52);
            this.pingBtn.TabIndex = 16;
            this.pingBtn.Text = "Ping";
            this.pingBtn.UseVisualStyleBackColor = true;
            this.pingBtn.Click += new System.EventHandler(this.pingBtn_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabOkc);
            this.tabControl1.Controls.Add(this.tabScale);
            this.tabControl1.Controls.Add(this.tabPrinter);
            this.tabControl1.Controls.Add(this.tbKiosk);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(21, 90);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(6);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(628, 189);
            this.tabControl1.TabIndex = 17;
            // 
            // tabOkc
            // 
            this.tabOkc.Controls.Add(this.btnRetry);
            this.tabOkc.Controls.Add(this.settingsBtn);
            this.tabOkc.Controls.Add(this.pingBtn);
            this.tabOkc.Controls.Add(this.posConnLbl);
            this.tabOkc.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabOkc.Location = new System.Drawing.Point(4, 34);
            this.tabOkc.Margin = new System.Windows.Forms.Padding(6);
            this.tabOkc.Name = "tabOkc";
            this.tabOkc.Padding = new System.Windows.Forms.Padding(6);
            this.tabOkc.Size = new System.Drawing.Size(620, 151);
            this.tabOkc.TabIndex = 0;
            this.tabOkc.Text = "Yazarkasa ÖKC";
            this.tabOkc.UseVisualStyleBackColor = true;
            // 
            // tabScale
            // 
            this.tabScale.Controls.Add(this.txtAgirlik);
            this.tabScale.Controls.Add(this.ddComportList);
            this.tabScale.Controls.Add(this.btnScaleConnect);
            this.tabScale.Controls.Add(this.label4);
            this.tabScale.Controls.Add(this.btnScaleRefresh);
            this.tabScale.Location = new System.Drawing.Point(4, 34);
            this.tabScale.Margin = new System.Windows.Forms.Padding(6);
            this.tabScale.Name = "tabScale";
            this.tabScale.Padding = new System.Windows.Forms.Padding(6);
            this.tabScale.Size = new System.Drawing.Size(620, 151);
            this.tabScale.TabIndex = 1;
            this.tabScale.Text = "Terazi";
            this.tabScale.UseVisualStyleBackColor = true;
            // 
            // txtAgirlik
            // 
            this.txtAgirlik.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.txtAgirlik.Location = new System.Drawing.Point(329, 17);
            this.txtAgirlik.Margin = new System.Windows.Forms.Padding(4);
            this.txtAgirlik.Name = "txtAgirlik";
            this.txtAgirlik.ReadOnly = true;
            this.txtAgirlik.Size = new System.Drawing.Size(275, 80);
            this.txtAgirlik.TabIndex = 40;
            this.txtAgirlik.Text = "0.000 kg";
            this.txtAgirlik.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ddComportList
            // 
            this.ddComportList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddComportList.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddComportList.FormattingEnabled = true;
            this.ddComportList.Items.AddRange(new object[] {
            "COM1",
            "COM2",
            "COM3",
            "COM4",
            "COM5"});
            this.ddComportList.Location = new System.Drawing.Point(134, 17);
            this.ddComportList.Margin = new System.Windows.Forms.Padding(4);
            this.ddComportList.Name = "ddComportList";
            this.ddComportList.Size = new System.Drawing.Size(177, 32);
            this.ddComportList.TabIndex = 37;
            // 
            // btnScaleConnect
            // 
            this.btnScaleConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnScaleConnect.Location = new System.Drawing.Point(134, 57);
            this.btnScaleConnect.Margin = new System.Windows.Forms.Padding(4);
            this.btnScaleConnect.Name = "btnScaleConnect";
            this.btnScaleConnect.Size = new System.Drawing.Size(177, 44);
            this.btnScaleConnect.TabIndex = 39;
            this.btnScaleConnect.Text = "Bağlan";
            this.btnScaleConnect.UseVisualStyleBackColor = true;
            this.btnScaleConnect.Click += new System.EventHandler(this.btnScaleConnect_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(10, 20);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 24);
            this.label4.TabIndex = 36;
            this.label4.Text = "Port";
            // 
            // btnScaleRefresh
            // 
            this.btnScaleRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnScaleRefresh.Location = new System.Drawing.Point(14, 59);
            this.btnScaleRefresh.Margin = new System.Windows.Forms.Padding(6);
            this.btnScaleRefresh.Name = "btnScaleRefresh";
            this.btnScaleRefresh.Size = new System.Drawing.Size(79, 42);
            this.btnScaleRefresh.TabIndex = 38;
            this.btnScaleRefresh.Text = "Yenile";
            this.btnScaleRefresh.UseVisualStyleBackColor = true;
            this.btnScaleRefresh.Click += new System.EventHandler(this.btnScaleRefresh_Click);
            // 
            // tabPrinter
            // 
            this.tabPrinter.Controls.Add(this.lblPrinterStatus);
            this.tabPrinter.Controls.Add(this.printerComboBox);
            this.tabPrinter.Controls.Add(this.btnPrinterConnect);
            this.tabPrinter.Controls.Add(this.label5);
            this.tabPrinter.Controls.Add(this.btnPrinterRefresh);
            this.tabPrinter.Location = new System.Drawing.Point(4, 34);
            this.tabPrinter.Margin = new System.Windows.Forms.Padding(6);
            this.tabPrinter.Name = "tabPrinter";
            this.tabPrinter.Padding = new System.Windows.Forms.Padding(6);
            this.tabPrinter.Size = new System.Drawing.Size(620, 151);
            this.tabPrinter.TabIndex = 2;
            this.tabPrinter.Text = "Yazıcı";
            this.tabPrinter.UseVisualStyleBackColor = true;
            // 
            // lblPrinterStatus
            // 
            this.lblPrinterStatus.AutoSize = true;
            this.lblPrinterStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPrinterStatus.ForeColor = System.Drawing.Color.Red;
            this.lblPrinterStatus.Location = new System.Drawing.Point(12, 121);
            this.lblPrinterStatus.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblPrinterStatus.Name = "lblPrinterStatus";
            this.lblPrinterStatus.Size = new System.Drawing.Size(96, 15);
            this.lblPrinterStatus.TabIndex = 44;
            this.lblPrinterStatus.Text = "Yazıcı Seçiniz";
            // 
            // printerComboBox
            // 
            this.printerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.printerComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.printerComboBox.FormattingEnabled = true;
            this.printerComboBox.Location = new System.Drawing.Point(134, 17);
            this.printerComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.printerComboBox.Name = "printerComboBox";
            this.printerComboBox.Size = new System.Drawing.Size(462, 32);
            this.printerComboBox.TabIndex = 41;
            // 
            // btnPrinterConnect
            // 
            this.btnPrinterConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrinterConnect.Location = new System.Drawing.Point(134, 59);
            this.btnPrinterConnect.Margin = new System.Windows.Forms.Padding(4);
            this.btnPrinterConnect.Name = "btnPrinterConnect";
            this.btnPrinterConnect.Size = new System.Drawing.Size(161, 42);
            this.btnPrinterConnect.TabIndex = 43;
            this.btnPrinterConnect.Text = "Kaydet";
            this.btnPrinterConnect.UseVisualStyleBackColor = true;
            this.btnPrinterConnect.Click += new System.EventHandler(this.btnPrinterConnect_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(10, 17);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 24);
            this.label5.TabIndex = 40;
            this.label5.Text = "Yazıcı";
            // 
            // btnPrinterRefresh
            // 
            this.btnPrinterRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrinterRefresh.Location = new System.Drawing.Point(14, 59);
            this.btnPrinterRefresh.Margin = new System.Windows.Forms.Padding(6);
            this.btnPrinterRefresh.Name = "btnPrinterRefresh";
            this.btnPrinterRefresh.Size = new System.Drawing.Size(82, 42);
            this.btnPrinterRefresh.TabIndex = 42;
            this.btnPrinterRefresh.Text = "Yenile";
            this.btnPrinterRefresh.UseVisualStyleBackColor = true;
            this.btnPrinterRefresh.Click += new System.EventHandler(this.btnPrinterRefresh_Click);
            // 
            // tbKiosk
            // 
            this.tbKiosk.Controls.Add(this.chkKioskFull);
            this.tbKiosk.Controls.Add(this.chkKioskReset);
            this.tbKiosk.Controls.Add(this.chkKiosk);
            this.tbKiosk.Location = new System.Drawing.Point(4, 34);
            this.tbKiosk.Margin = new System.Windows.Forms.Padding(4);
            this.tbKiosk.Name = "tbKiosk";
            this.tbKiosk.Padding = new System.Windows.Forms.Padding(4);
            this.tbKiosk.Size = new System.Drawing.Size(620, 151);
            this.tbKiosk.TabIndex = 3;
            this.tbKiosk.Text = "Kiosk";
            this.tbKiosk.UseVisualStyleBackColor = true;
            // 
            // chkKioskFull
            // 
            this.chkKioskFull.AutoSize = true;
            this.chkKioskFull.Location = new System.Drawing.Point(24, 61);
            this.chkKioskFull.Margin = new System.Windows.Forms.Padding(4);
            this.chkKioskFull.Name = "chkKioskFull";
            this.chkKioskFull.Size = new System.Drawing.Size(204, 29);
            this.chkKioskFull.TabIndex = 8;
            this.chkKioskFull.Text = "Tam Ekran Açılsın";
            this.chkKioskFull.UseVisualStyleBackColor = true;
            this.chkKioskFull.CheckedChanged += new System.EventHandler(this.chkKioskFull_CheckedChanged);
            // 
            // chkKioskReset
            // 
            this.chkKioskReset.AutoSize = true;
            this.chkKioskReset.Location = new System.Drawing.Point(510, 67);
            this.chkKioskReset.Margin = new System.Windows.Forms.Padding(4);
            this.chkKioskReset.Name = "chkKioskReset";
            this.chkKioskReset.Size = new System.Drawing.Size(87, 29);
            this.chkKioskReset.TabIndex = 7;
            this.chkKioskReset.Text = "Reset";
            this.chkKioskReset.UseVisualStyleBackColor = true;
            // 
            // chkKiosk
            // 
            this.chkKiosk.AutoSize = true;
            this.chkKiosk.Location = new System.Drawing.Point(24, 24);
            this.chkKiosk.Margin = new System.Windows.Forms.Padding(4);
            this.chkKiosk.Name = "chkKiosk";
            this.chkKiosk.Size = new System.Drawing.Size(573, 29);
            this.chkKiosk.TabIndex = 0;
            this.chkKiosk.Text = "Uygulama açıldığında Kiosk modu otomatik olarak açılsın";
            this.chkKiosk.UseVisualStyleBackColor = true;
            this.chkKiosk.CheckedChanged += new System.EventHandler(this.chkKiosk_CheckedChanged);
            // 
            // btnExit
            // 
            this.btnExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExit.Location = new System.Drawing.Point(657, 92);
            this.btnExit.Margin = new System.Windows.Forms.Padding(6);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(160, 40);
            this.btnExit.TabIndex = 18;
            this.btnExit.Text = "Uygulamayı Kapat";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnCheckUpdate
            // 
            this.btnCheckUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCheckUpdate.Location = new System.Drawing.Point(657, 191);
            this.btnCheckUpdate.Margin = new System.Windows.Forms.Padding(6);
            this.btnCheckUpdate.Name = "btnCheckUpdate";
            this.btnCheckUpdate.Size = new System.Drawing.Size(163, 42);
            this.btnCheckUpdate.TabIndex = 19;
            this.btnCheckUpdate.Text = "Güncelleme";
            this.btnCheckUpdate.UseVisualStyleBackColor = true;
            this.btnCheckUpdate.Click += new System.EventHandler(this.btnCheckUpdate_Click);
            // 
            // tmrIngenico
            // 
            this.tmrIngenico.Interval = 30000;
            this.tmrIngenico.Tick += new System.EventHandler(this.tmrIngenico_Tick);
            // 
            // tmrStartup
            // 
            this.tmrStartup.Interval = 2000;
            this.tmrStartup.Tick += new System.EventHandler(this.tmrStartup_Tick);
            // 
            // tmrCheckStatus
            // 
            this.tmrCheckStatus.Interval = 3000;
            this.tmrCheckStatus.Tick += new System.EventHandler(this.tmrCheckStatus_Tick);
            // 
            // btnKiosk2
            // 
            this.btnKiosk2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnKiosk2.Location = new System.Drawing.Point(657, 15);
            this.btnKiosk2.Margin = new System.Windows.Forms.Padding(6);
            this.btnKiosk2.Name = "btnKiosk2";
            this.btnKiosk2.Size = new System.Drawing.Size(160, 65);
            this.btnKiosk2.TabIndex = 20;
            this.btnKiosk2.Text = "Kiosk Aç";
            this.btnKiosk2.UseVisualStyleBackColor = true;
            this.btnKiosk2.Click += new System.EventHandler(this.btnKiosk2_Click);
            // 
            // btnRetry
            // 
            this.btnRetry.Enabled = false;
            this.btnRetry.Location = new System.Drawing.Point(175, 57);
            this.btnRetry.Margin = new System.Windows.Forms.Padding(6);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new System.Drawing.Size(165, 52);
            this.btnRetry.TabIndex = 17;
            this.btnRetry.Text = "Yeniden Bağlan";
            this.btnRetry.UseVisualStyleBackColor = true;
            this.btnRetry.Click += new System.EventHandler(this.btnRetry_Click);
            // 
            // lblPendingCount
            // 
            this.lblPendingCount.AutoSize = true;
            this.lblPendingCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPendingCount.ForeColor = System.Drawing.Color.Orange;
            this.lblPendingCount.Location = new System.Drawing.Point(17, 75);
            this.lblPendingCount.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblPendingCount.Name = "lblPendingCount";
            this.lblPendingCount.Size = new System.Drawing.Size(0, 18);
            this.lblPendingCount.TabIndex = 21;
            // 
            // btnManualResend
            // 
            this.btnManualResend.BackColor = System.Drawing.Color.Orange;
            this.btnManualResend.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnManualResend.ForeColor = System.Drawing.Color.White;
            this.btnManualResend.Location = new System.Drawing.Point(160, 70);
            this.btnManualResend.Margin = new System.Windows.Forms.Padding(6);
            this.btnManualResend.Name = "btnManualResend";
            this.btnManualResend.Size = new System.Drawing.Size(130, 28);
            this.btnManualResend.TabIndex = 22;
            this.btnManualResend.Text = "Manuel Gönder";
            this.btnManualResend.UseVisualStyleBackColor = false;
            this.btnManualResend.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(835, 644);
            this.Controls.Add(this.btnManualResend);
            this.Controls.Add(this.lblPendingCount);
            this.Controls.Add(this.btnKiosk2);
            this.Controls.Add(this.btnCheckUpdate);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnLogout);
            this.Controls.Add(this.clearLogBtn);
            this.Controls.Add(this.lblClientName);
            this.Controls.Add(this.signalrConnLbl);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.terminalLbl);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zensaro Kiosk";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabOkc.ResumeLayout(false);
            this.tabOkc.PerformLayout();
            this.tabScale.ResumeLayout(false);
            this.tabScale.PerformLayout();
            this.tabPrinter.ResumeLayout(false);
            this.tabPrinter.PerformLayout();
            this.tbKiosk.ResumeLayout(false);
            this.tbKiosk.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnLogout;
        private System.Windows.Forms.Button clearLogBtn;
        private System.Windows.Forms.Label lblClientName;
        private System.Windows.Forms.Button settingsBtn;
        private System.Windows.Forms.Label signalrConnLbl;
        private System.Windows.Forms.Label terminalLbl;
        private System.Windows.Forms.Label posConnLbl;
        private System.Windows.Forms.Button pingBtn;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabOkc;
        private System.Windows.Forms.TabPage tabScale;
        private System.Windows.Forms.ComboBox ddComportList;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnScaleRefresh;
        private System.Windows.Forms.Button btnScaleConnect;
        private System.Windows.Forms.TextBox txtAgirlik;
        private System.Windows.Forms.TabPage tabPrinter;
        private System.Windows.Forms.ComboBox printerComboBox;
        private System.Windows.Forms.Button btnPrinterConnect;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnPrinterRefresh;
        private System.Windows.Forms.Label lblPrinterStatus;
        private System.Windows.Forms.TabPage tbKiosk;
        private System.Windows.Forms.CheckBox chkKiosk;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnCheckUpdate;
        private System.Windows.Forms.Timer tmrIngenico;
        private System.Windows.Forms.Timer tmrStartup;
        private System.Windows.Forms.Timer tmrCheckStatus;
        private System.Windows.Forms.CheckBox chkKioskReset;
        private System.Windows.Forms.CheckBox chkKioskFull;
        private System.Windows.Forms.Button btnKiosk2;
        private System.Windows.Forms.Button btnRetry;
        private System.Windows.Forms.Label lblPendingCount;
        private System.Windows.Forms.Button btnManualResend;
    }
}
