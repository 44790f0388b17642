namespace Zensaro.Kiosk
{
    partial class SettingsForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.workTypeComboBox = new System.Windows.Forms.ComboBox();
            this.settingsSaveBtn = new System.Windows.Forms.Button();
            this.workTab = new System.Windows.Forms.TabControl();
            this.pavoTabPage = new System.Windows.Forms.TabPage();
            this.pavoPortTextbox = new System.Windows.Forms.TextBox();
            this.pavoPortLbl = new System.Windows.Forms.Label();
            this.pavoIpAddressTextBox = new System.Windows.Forms.TextBox();
            this.pavoSerialNumberTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.huginTabPage = new System.Windows.Forms.TabPage();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.huginPortTextBox = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.huginSicilNoTextBox = new System.Windows.Forms.TextBox();
            this.huginIpAddressTextBox = new System.Windows.Forms.TextBox();
            this.ingenicoTabPage = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.ingenicoOkcPasswordTextBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.ingenicoPortTextBox = new System.Windows.Forms.TextBox();
            this.ingenicoIpTextBox = new System.Windows.Forms.TextBox();
            this.matchBtn = new System.Windows.Forms.Button();
            this.matchPanel = new System.Windows.Forms.Panel();
            this.matchLabel = new System.Windows.Forms.Label();
            this.inposTabPage = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.inposPortTxt = new System.Windows.Forms.TextBox();
            this.inposSicilTxt = new System.Windows.Forms.TextBox();
            this.inposIpAddress = new System.Windows.Forms.TextBox();
            this.workTab.SuspendLayout();
            this.pavoTabPage.SuspendLayout();
            this.huginTabPage.SuspendLayout();
            this.ingenicoTabPage.SuspendLayout();
            this.matchPanel.SuspendLayout();
            this.inposTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(140, 24);
            this.label1.TabIndex = 1;
            this.label1.Text = "Yazarkasa ÖKC";
            // 
            // workTypeComboBox
            // 
            this.workTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.workTypeComboBox.FormattingEnabled = true;
            this.workTypeComboBox.Location = new System.Drawing.Point(196, 15);
            this.workTypeComboBox.Margin = new System.Windows.Forms.Padding(6);
            this.workTypeComboBox.Name = "workTypeComboBox";
            this.workTypeComboBox.Size = new System.Drawing.Size(516, 32);
            this.workTypeComboBox.TabIndex = 3;
            this.workTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.workTypeComboBox_SelectedIndexChanged);
            // 
            // settingsSaveBtn
            // 
            this.settingsSaveBtn.Location = new System.Drawing.Point(453, 361);
            this.settingsSaveBtn.Margin = new System.Windows.Forms.Padding(6);
            this.settingsSaveBtn.Name = "settingsSaveBtn";
            this.settingsSaveBtn.Size = new System.Drawing.Size(255, 81);
            this.settingsSaveBtn.TabIndex = 5;
            this.settingsSaveBtn.Text = "KAYDET";
            this.settingsSaveBtn.UseVisualStyleBackColor = true;
            this.settingsSaveBtn.Click += new System.EventHandler(this.settingsSaveBtn_Click);
            // 
            // workTab
            // 
            this.workTab.Controls.Add(this.pavoTabPage);
            this.workTab.Controls.Add(this.huginTabPage);
            this.workTab.Controls.Add(this.ingenicoTabPage);
            this.workTab.Controls.Add(this.inposTabPage);
            this.workTab.Location = new System.Drawing.Point(10, 60);
            this.workTab.Margin = new System.Windows.Forms.Padding(6);
            this.workTab.Name = "workTab";
            this.workTab.SelectedIndex = 0;
            this.workTab.Size = new System.Drawing.Size(702, 246);
            this.workTab.TabIndex = 6;
            // 
            // pavoTabPage
            // 
            this.pavoTabPage.Controls.Add(this.pavoPortTextbox);
            this.pavoTabPage.Controls.Add(this.pavoPortLbl);
            this.pavoTabPage.Controls.Add(this.pavoIpAddressTextBox);
            this.pavoTabPage.Controls.Add(this.pavoSerialNumberTextBox);
            this.pavoTabPage.Controls.Add(this.label6);
            this.pavoTabPage.Controls.Add(this.label5);
            this.pavoTabPage.Location = new System.Drawing.Point(4, 33);
            this.pavoTabPage.Margin = new System.Windows.Forms.Padding(6);
            this.pavoTabPage.Name = "pavoTabPage";
            this.pavoTabPage.Padding = new System.Windows.Forms.Padding(6);
            this.pavoTabPage.Size = new System.Drawing.Size(694, 209);
            this.pavoTabPage.TabIndex = 1;
            this.pavoTabPage.Text = "Pavo";
            this.pavoTabPage.UseVisualStyleBackColor = true;
            // 
            // pavoPortTextbox
            // 
            this.pavoPortTextbox.Location = new System.Drawing.Point(182, 78);
            this.pavoPortTextbox.Margin = new System.Windows.Forms.Padding(6);
            this.pavoPortTextbox.Name = "pavoPortTextbox";
            this.pavoPortTextbox.Size = new System.Drawing.Size(452, 29);
            this.pavoPortTextbox.TabIndex = 6;
            // 
            // pavoPortLbl
            // 
            this.pavoPortLbl.AutoSize = true;
            this.pavoPortLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pavoPortLbl.Location = new System.Drawing.Point(20, 81);
            this.pavoPortLbl.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.pavoPortLbl.Name = "pavoPortLbl";
            this.pavoPortLbl.Size = new System.Drawing.Size(43, 24);
            this.pavoPortLbl.TabIndex = 5;
            this.pavoPortLbl.Text = "Port";
            // 
            // pavoIpAddressTextBox
            // 
            this.pavoIpAddressTextBox.Location = new System.Drawing.Point(182, 28);
            this.pavoIpAddressTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.pavoIpAddressTextBox.Name = "pavoIpAddressTextBox";
            this.pavoIpAddressTextBox.Size = new System.Drawing.Size(452, 29);
            this.pavoIpAddressTextBox.TabIndex = 3;
            // 
            // pavoSerialNumberTextBox
            // 
            this.pavoSerialNumberTextBox.Location = new System.Drawing.Point(182, 127);
            this.pavoSerialNumberTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.pavoSerialNumberTextBox.Name = "pavoSerialNumberTextBox";
            this.pavoSerialNumberTextBox.Size = new System.Drawing.Size(452, 29);
            this.pavoSerialNumberTextBox.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(20, 130);
            this.label6.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(73, 24);
            this.label6.TabIndex = 0;
            this.label6.Text = "Seri No";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(20, 31);
            this.label5.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 24);
            this.label5.TabIndex = 2;
            this.label5.Text = "Ip Adresi";
            // 
            // huginTabPage
            // 
            this.huginTabPage.Controls.Add(this.label9);
            this.huginTabPage.Controls.Add(this.label8);
            this.huginTabPage.Controls.Add(this.label7);
            this.huginTabPage.Controls.Add(this.huginPortTextBox);
            this.huginTabPage.Controls.Add(this.button1);
            this.huginTabPage.Controls.Add(this.huginSicilNoTextBox);
            this.huginTabPage.Controls.Add(this.huginIpAddressTextBox);
            this.huginTabPage.Location = new System.Drawing.Point(4, 33);
            this.huginTabPage.Margin = new System.Windows.Forms.Padding(6);
            this.huginTabPage.Name = "huginTabPage";
            this.huginTabPage.Padding = new System.Windows.Forms.Padding(6);
            this.huginTabPage.Size = new System.Drawing.Size(694, 209);
            this.huginTabPage.TabIndex = 2;
            this.huginTabPage.Text = "Hugin";
            this.huginTabPage.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(20, 129);
            this.label9.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(74, 24);
            this.label9.TabIndex = 4;
            this.label9.Text = "Sicil No";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(20, 81);
            this.label8.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(43, 24);
            this.label8.TabIndex = 2;
            this.label8.Text = "Port";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(20, 29);
            this.label7.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(84, 24);
            this.label7.TabIndex = 0;
            this.label7.Text = "Ip Adresi";
            // 
            // huginPortTextBox
            // 
            this.huginPortTextBox.Location = new System.Drawing.Point(182, 78);
            this.huginPortTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.huginPortTextBox.Name = "huginPortTextBox";
            this.huginPortTextBox.Size = new System.Drawing.Size(460, 29);
            this.huginPortTextBox.TabIndex = 3;
            this.huginPortTextBox.Text = "4444";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(917, 24);
            this.button1.Margin = new System.Windows.Forms.Padding(6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(119, 50);
            this.button1.TabIndex = 6;
            this.button1.Text = "Nakit";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // huginSicilNoTextBox
            // 
            this.huginSicilNoTextBox.Location = new System.Drawing.Point(182, 126);
            this.huginSicilNoTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.huginSicilNoTextBox.Name = "huginSicilNoTextBox";
            this.huginSicilNoTextBox.Size = new System.Drawing.Size(460, 29);
            this.huginSicilNoTextBox.TabIndex = 11;
            this.huginSicilNoTextBox.Text = "FT40042211";
            // 
            // huginIpAddressTextBox
            // 
            this.huginIpAddressTextBox.Location = new System.Drawing.Point(182, 26);
            this.huginIpAddressTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.huginIpAddressTextBox.Name = "huginIpAddressTextBox";
            this.huginIpAddressTextBox.Size = new System.Drawing.Size(460, 29);
            this.huginIpAddressTextBox.TabIndex = 1;
            this.huginIpAddressTextBox.Text = "192.168.4.27";
            // 
            // ingenicoTabPage
            // 
            this.ingenicoTabPage.Controls.Add(this.label12);
            this.ingenicoTabPage.Controls.Add(this.ingenicoOkcPasswordTextBox);
            this.ingenicoTabPage.Controls.Add(this.label10);
            this.ingenicoTabPage.Controls.Add(this.label11);
            this.ingenicoTabPage.Controls.Add(this.ingenicoPortTextBox);
            this.ingenicoTabPage.Controls.Add(this.ingenicoIpTextBox);
            this.ingenicoTabPage.Location = new System.Drawing.Point(4, 33);
            this.ingenicoTabPage.Margin = new System.Windows.Forms.Padding(6);
            this.ingenicoTabPage.Name = "ingenicoTabPage";
            this.ingenicoTabPage.Size = new System.Drawing.Size(694, 209);
            this.ingenicoTabPage.TabIndex = 3;
            this.ingenicoTabPage.Text = "Ingenico";
            this.ingenicoTabPage.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(20, 138);
            this.label12.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(132, 24);
            this.label12.TabIndex = 9;
            this.label12.Text = "Yönetici Şifresi";
            // 
            // ingenicoOkcPasswordTextBox
            // 
            this.ingenicoOkcPasswordTextBox.Location = new System.Drawing.Point(182, 135);
            this.ingenicoOkcPasswordTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.ingenicoOkcPasswordTextBox.Name = "ingenicoOkcPasswordTextBox";
            this.ingenicoOkcPasswordTextBox.Size = new System.Drawing.Size(460, 29);
            this.ingenicoOkcPasswordTextBox.TabIndex = 8;
            this.ingenicoOkcPasswordTextBox.Text = "0000";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(20, 81);
            this.label10.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(53, 24);
            this.label10.TabIndex = 6;
            this.label10.Text = "Port :";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(20, 29);
            this.label11.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(84, 24);
            this.label11.TabIndex = 4;
            this.label11.Text = "Ip Adresi";
            // 
            // ingenicoPortTextBox
            // 
            this.ingenicoPortTextBox.Location = new System.Drawing.Point(182, 78);
            this.ingenicoPortTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.ingenicoPortTextBox.Name = "ingenicoPortTextBox";
            this.ingenicoPortTextBox.Size = new System.Drawing.Size(460, 29);
            this.ingenicoPortTextBox.TabIndex = 7;
            this.ingenicoPortTextBox.Text = "4444";
            // 
            // ingenicoIpTextBox
            // 
            this.ingenicoIpTextBox.Location = new System.Drawing.Point(182, 26);
            this.ingenicoIpTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.ingenicoIpTextBox.Name = "ingenicoIpTextBox";
            this.ingenicoIpTextBox.Size = new System.Drawing.Size(460, 29);
            this.ingenicoIpTextBox.TabIndex = 5;
            this.ingenicoIpTextBox.Text = "192.168.4.27";
            // 
            // matchBtn
            // 
            this.matchBtn.Location = new System.Drawing.Point(0, 4);
            this.matchBtn.Margin = new System.Windows.Forms.Padding(6);
            this.matchBtn.Name = "matchBtn";
            this.matchBtn.Size = new System.Drawing.Size(255, 81);
            this.matchBtn.TabIndex = 7;
            this.matchBtn.Text = "EŞLEŞTİR";
            this.matchBtn.UseVisualStyleBackColor = true;
            this.matchBtn.Click += new System.EventHandler(this.matchBtn_Click);
            // 
            // matchPanel
            // 
            this.matchPanel.Controls.Add(this.matchBtn);
            this.matchPanel.Location = new System.Drawing.Point(15, 314);
            this.matchPanel.Margin = new System.Windows.Forms.Padding(6);
            this.matchPanel.Name = "matchPanel";
            this.matchPanel.Size = new System.Drawing.Size(266, 96);
            this.matchPanel.TabIndex = 8;
            // 
            // matchLabel
            // 
            this.matchLabel.AutoSize = true;
            this.matchLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.matchLabel.Location = new System.Drawing.Point(293, 346);
            this.matchLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.matchLabel.Name = "matchLabel";
            this.matchLabel.Size = new System.Drawing.Size(114, 24);
            this.matchLabel.TabIndex = 9;
            this.matchLabel.Text = "beklemede";
            // 
            // inposTabPage
            // 
            this.inposTabPage.Controls.Add(this.label2);
            this.inposTabPage.Controls.Add(this.label3);
            this.inposTabPage.Controls.Add(this.label4);
            this.inposTabPage.Controls.Add(this.inposPortTxt);
            this.inposTabPage.Controls.Add(this.inposSicilTxt);
            this.inposTabPage.Controls.Add(this.inposIpAddress);
            this.inposTabPage.Location = new System.Drawing.Point(4, 33);
            this.inposTabPage.Name = "inposTabPage";
            this.inposTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.inposTabPage.Size = new System.Drawing.Size(694, 209);
            this.inposTabPage.TabIndex = 4;
            this.inposTabPage.Text = "inPos";
            this.inposTabPage.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(36, 143);
            this.label2.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 24);
            this.label2.TabIndex = 16;
            this.label2.Text = "Sicil No";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(36, 95);
            this.label3.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 24);
            this.label3.TabIndex = 14;
            this.label3.Text = "Port";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(36, 43);
            this.label4.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(84, 24);
            this.label4.TabIndex = 12;
            this.label4.Text = "Ip Adresi";
            // 
            // inposPortTxt
            // 
            this.inposPortTxt.Location = new System.Drawing.Point(198, 92);
            this.inposPortTxt.Margin = new System.Windows.Forms.Padding(6);
            this.inposPortTxt.Name = "inposPortTxt";
            this.inposPortTxt.Size = new System.Drawing.Size(460, 29);
            this.inposPortTxt.TabIndex = 15;
            this.inposPortTxt.Text = "59000";
            // 
            // inposSicilTxt
            // 
            this.inposSicilTxt.Location = new System.Drawing.Point(198, 140);
            this.inposSicilTxt.Margin = new System.Windows.Forms.Padding(6);
            this.inposSicilTxt.Name = "inposSicilTxt";
            this.inposSicilTxt.Size = new System.Drawing.Size(460, 29);
            this.inposSicilTxt.TabIndex = 17;
            this.inposSicilTxt.Text = "T60008697969";
            // 
            // inposIpAddress
            // 
            this.inposIpAddress.Location = new System.Drawing.Point(198, 40);
            this.inposIpAddress.Margin = new System.Windows.Forms.Padding(6);
            this.inposIpAddress.Name = "inposIpAddress";
            this.inposIpAddress.Size = new System.Drawing.Size(460, 29);
            this.inposIpAddress.TabIndex = 13;
            this.inposIpAddress.Text = "192.168.004.095";
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(729, 509);
            this.Controls.Add(this.matchLabel);
            this.Controls.Add(this.matchPanel);
            this.Controls.Add(this.workTab);
            this.Controls.Add(this.settingsSaveBtn);
            this.Controls.Add(this.workTypeComboBox);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Yazarkasa Ayarları";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.workTab.ResumeLayout(false);
            this.pavoTabPage.ResumeLayout(false);
            this.pavoTabPage.PerformLayout();
            this.huginTabPage.ResumeLayout(false);
            this.huginTabPage.PerformLayout();
            this.ingenicoTabPage.ResumeLayout(false);
            this.ingenicoTabPage.PerformLayout();
            this.matchPanel.ResumeLayout(false);
            this.inposTabPage.ResumeLayout(false);
            this.inposTabPage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox workTypeComboBox;
        private System.Windows.Forms.Button settingsSaveBtn;
        private System.Windows.Forms.TabControl workTab;
        private System.Windows.Forms.TabPage pavoTabPage;
        private System.Windows.Forms.TextBox pavoPortTextbox;
        private System.Windows.Forms.Label pavoPortLbl;
        private System.Windows.Forms.TextBox pavoIpAddressTextBox;
        private System.Windows.Forms.TextBox pavoSerialNumberTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TabPage huginTabPage;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox huginPortTextBox;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox huginSicilNoTextBox;
        private System.Windows.Forms.TextBox huginIpAddressTextBox;
        private System.Windows.Forms.Button matchBtn;
        private System.Windows.Forms.Panel matchPanel;
        private System.Windows.Forms.Label matchLabel;
        private System.Windows.Forms.TabPage ingenicoTabPage;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox ingenicoPortTextBox;
        private System.Windows.Forms.TextBox ingenicoIpTextBox;
        private System.Windows.Forms.TextBox ingenicoOkcPasswordTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TabPage inposTabPage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox inposPortTxt;
        private System.Windows.Forms.TextBox inposSicilTxt;
        private System.Windows.Forms.TextBox inposIpAddress;
    }
}
