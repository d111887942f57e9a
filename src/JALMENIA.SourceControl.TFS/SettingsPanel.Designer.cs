namespace JALMENIA.SourceControl.TFS
{
    partial class SettingsPanel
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
            this.labelPreview = new System.Windows.Forms.Label();
            this.Panel = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.buttonBrowseProjectCollections = new System.Windows.Forms.Button();
            this.textPath = new System.Windows.Forms.TextBox();
            this.radioHttps = new System.Windows.Forms.RadioButton();
            this.textPort = new System.Windows.Forms.TextBox();
            this.radioHttp = new System.Windows.Forms.RadioButton();
            this.textServer = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.checkUseLogin = new System.Windows.Forms.CheckBox();
            this.textDomain = new System.Windows.Forms.TextBox();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.textLogin = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.textWorkspace = new System.Windows.Forms.TextBox();
            this.buttonWorkspaceBrowse = new System.Windows.Forms.Button();
            this.radioTemporaryWS = new System.Windows.Forms.RadioButton();
            this.radioExistingWS = new System.Windows.Forms.RadioButton();
            this.textPreview = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label labelProtocol = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelPort = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelServerName = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelPath = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            this.Panel.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelProtocol
            // 
            labelProtocol.AutoSize = true;
            labelProtocol.Location = new System.Drawing.Point(6, 42);
            labelProtocol.Name = "labelProtocol";
            labelProtocol.Size = new System.Drawing.Size(50, 13);
            labelProtocol.TabIndex = 3;
            labelProtocol.Text = "&Protocol:";
            // 
            // labelPort
            // 
            labelPort.AutoSize = true;
            labelPort.Location = new System.Drawing.Point(6, 66);
            labelPort.Name = "labelPort";
            labelPort.Size = new System.Drawing.Size(70, 13);
            labelPort.TabIndex = 6;
            labelPort.Text = "Port &number:";
            // 
            // labelServerName
            // 
            labelServerName.AutoSize = true;
            labelServerName.Location = new System.Drawing.Point(6, 16);
            labelServerName.Name = "labelServerName";
            labelServerName.Size = new System.Drawing.Size(72, 13);
            labelServerName.TabIndex = 1;
            labelServerName.Text = "&Server name:";
            // 
            // labelPath
            // 
            labelPath.AutoSize = true;
            labelPath.Location = new System.Drawing.Point(6, 93);
            labelPath.Name = "labelPath";
            labelPath.Size = new System.Drawing.Size(33, 13);
            labelPath.TabIndex = 8;
            labelPath.Text = "Pat&h:";
            // 
            // labelPreview
            // 
            this.labelPreview.AutoSize = true;
            this.labelPreview.Location = new System.Drawing.Point(11, 166);
            this.labelPreview.Name = "labelPreview";
            this.labelPreview.Size = new System.Drawing.Size(49, 13);
            this.labelPreview.TabIndex = 10;
            this.labelPreview.Text = "P&review:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(16, 46);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(36, 13);
            label1.TabIndex = 4;
            label1.Text = "&Login:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(16, 73);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(57, 13);
            label2.TabIndex = 6;
            label2.Text = "&Password:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(16, 100);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(46, 13);
            label3.TabIndex = 8;
            label3.Text = "&Domain:";
            // 
            // Panel
            // 
            this.Panel.Controls.Add(this.tabControl1);
            this.Panel.Controls.Add(this.labelPreview);
            this.Panel.Controls.Add(this.textPreview);
            this.Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panel.Location = new System.Drawing.Point(0, 0);
            this.Panel.Padding = new System.Windows.Forms.Padding(20);
            this.Panel.Name = "Panel";
            this.Panel.Size = new System.Drawing.Size(523, 395);
            this.Panel.TabIndex = 5;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(523, 153);
            this.tabControl1.TabIndex = 12;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.buttonBrowseProjectCollections);
            this.tabPage1.Controls.Add(this.textPath);
            this.tabPage1.Controls.Add(labelPath);
            this.tabPage1.Controls.Add(labelServerName);
            this.tabPage1.Controls.Add(this.radioHttps);
            this.tabPage1.Controls.Add(labelPort);
            this.tabPage1.Controls.Add(this.textPort);
            this.tabPage1.Controls.Add(this.radioHttp);
            this.tabPage1.Controls.Add(labelProtocol);
            this.tabPage1.Controls.Add(this.textServer);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(515, 127);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Connection Details";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // buttonBrowseProjectCollections
            // 
            this.buttonBrowseProjectCollections.Location = new System.Drawing.Point(351, 90);
            this.buttonBrowseProjectCollections.Name = "buttonBrowseProjectCollections";
            this.buttonBrowseProjectCollections.Size = new System.Drawing.Size(27, 23);
            this.buttonBrowseProjectCollections.TabIndex = 10;
            this.buttonBrowseProjectCollections.Text = "...";
            this.buttonBrowseProjectCollections.UseVisualStyleBackColor = true;
            // 
            // textPath
            // 
            this.textPath.Location = new System.Drawing.Point(83, 90);
            this.textPath.Name = "textPath";
            this.textPath.Size = new System.Drawing.Size(262, 21);
            this.textPath.TabIndex = 9;
            this.textPath.Text = "tfs";
            // 
            // radioHttps
            // 
            this.radioHttps.AutoSize = true;
            this.radioHttps.Location = new System.Drawing.Point(140, 40);
            this.radioHttps.Name = "radioHttps";
            this.radioHttps.Size = new System.Drawing.Size(56, 17);
            this.radioHttps.TabIndex = 5;
            this.radioHttps.TabStop = true;
            this.radioHttps.Text = "HTTPS";
            this.radioHttps.UseVisualStyleBackColor = true;
            // 
            // textPort
            // 
            this.textPort.Location = new System.Drawing.Point(83, 63);
            this.textPort.Name = "textPort";
            this.textPort.Size = new System.Drawing.Size(45, 21);
            this.textPort.TabIndex = 7;
            this.textPort.Text = "8080";
            // 
            // radioHttp
            // 
            this.radioHttp.AutoSize = true;
            this.radioHttp.Checked = true;
            this.radioHttp.Location = new System.Drawing.Point(83, 40);
            this.radioHttp.Name = "radioHttp";
            this.radioHttp.Size = new System.Drawing.Size(50, 17);
            this.radioHttp.TabIndex = 4;
            this.radioHttp.TabStop = true;
            this.radioHttp.Text = "HTTP";
            this.radioHttp.UseVisualStyleBackColor = true;
            // 
            // textServer
            // 
            this.textServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textServer.Location = new System.Drawing.Point(83, 13);
            this.textServer.Name = "textServer";
            this.textServer.Size = new System.Drawing.Size(422, 21);
            this.textServer.TabIndex = 2;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.checkUseLogin);
            this.tabPage2.Controls.Add(label3);
            this.tabPage2.Controls.Add(this.textDomain);
            this.tabPage2.Controls.Add(label2);
            this.tabPage2.Controls.Add(this.textPassword);
            this.tabPage2.Controls.Add(label1);
            this.tabPage2.Controls.Add(this.textLogin);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(390, 127);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Authentication";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // checkUseLogin
            // 
            this.checkUseLogin.AutoSize = true;
            this.checkUseLogin.Checked = true;
            this.checkUseLogin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkUseLogin.Location = new System.Drawing.Point(19, 17);
            this.checkUseLogin.Name = "checkUseLogin";
            this.checkUseLogin.Size = new System.Drawing.Size(141, 17);
            this.checkUseLogin.TabIndex = 9;
            this.checkUseLogin.Text = "Windows authentication";
            this.checkUseLogin.UseVisualStyleBackColor = true;
            // 
            // textDomain
            // 
            this.textDomain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textDomain.Enabled = false;
            this.textDomain.Location = new System.Drawing.Point(110, 97);
            this.textDomain.Name = "textDomain";
            this.textDomain.Size = new System.Drawing.Size(257, 21);
            this.textDomain.TabIndex = 7;
            // 
            // textPassword
            // 
            this.textPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textPassword.Enabled = false;
            this.textPassword.Location = new System.Drawing.Point(110, 70);
            this.textPassword.Name = "textPassword";
            this.textPassword.PasswordChar = '*';
            this.textPassword.Size = new System.Drawing.Size(257, 21);
            this.textPassword.TabIndex = 5;
            // 
            // textLogin
            // 
            this.textLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textLogin.Enabled = false;
            this.textLogin.Location = new System.Drawing.Point(110, 43);
            this.textLogin.Name = "textLogin";
            this.textLogin.Size = new System.Drawing.Size(257, 21);
            this.textLogin.TabIndex = 3;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.textWorkspace);
            this.tabPage3.Controls.Add(this.buttonWorkspaceBrowse);
            this.tabPage3.Controls.Add(this.radioTemporaryWS);
            this.tabPage3.Controls.Add(this.radioExistingWS);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(509, 127);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Workspaces";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // textWorkspace
            // 
            this.textWorkspace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textWorkspace.Enabled = false;
            this.textWorkspace.Location = new System.Drawing.Point(174, 21);
            this.textWorkspace.Name = "textWorkspace";
            this.textWorkspace.ReadOnly = true;
            this.textWorkspace.Size = new System.Drawing.Size(292, 21);
            this.textWorkspace.TabIndex = 11;
            // 
            // buttonWorkspaceBrowse
            // 
            this.buttonWorkspaceBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonWorkspaceBrowse.Location = new System.Drawing.Point(474, 21);
            this.buttonWorkspaceBrowse.Name = "buttonWorkspaceBrowse";
            this.buttonWorkspaceBrowse.Size = new System.Drawing.Size(23, 21);
            this.buttonWorkspaceBrowse.TabIndex = 12;
            this.buttonWorkspaceBrowse.Text = "...";
            this.buttonWorkspaceBrowse.UseVisualStyleBackColor = true;
            // 
            // radioTemporaryWS
            // 
            this.radioTemporaryWS.AutoSize = true;
            this.radioTemporaryWS.Checked = false;
            this.radioTemporaryWS.Location = new System.Drawing.Point(16, 55);
            this.radioTemporaryWS.Name = "radioTemporaryWS";
            this.radioTemporaryWS.Size = new System.Drawing.Size(274, 17);
            this.radioTemporaryWS.TabIndex = 10;
            this.radioTemporaryWS.TabStop = true;
            this.radioTemporaryWS.Text = "Create a temporary workspace for each comparison";
            this.radioTemporaryWS.UseVisualStyleBackColor = true;
            // 
            // radioExistingWS
            // 
            this.radioExistingWS.AutoSize = true;
            this.radioExistingWS.Checked = true;
            this.radioExistingWS.Location = new System.Drawing.Point(16, 22);
            this.radioExistingWS.Name = "radioExistingWS";
            this.radioExistingWS.Size = new System.Drawing.Size(152, 17);
            this.radioExistingWS.TabIndex = 9;
            this.radioExistingWS.TabStop = true;
            this.radioExistingWS.Text = "Use an existing workspace";
            this.radioExistingWS.UseVisualStyleBackColor = true;
            // 
            // textPreview
            // 
            this.textPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textPreview.Location = new System.Drawing.Point(88, 163);
            this.textPreview.Name = "textPreview";
            this.textPreview.ReadOnly = true;
            this.textPreview.Size = new System.Drawing.Size(416, 21);
            this.textPreview.TabIndex = 11;
            // 
            // SettingsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.Panel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "SettingsPanel";
            this.Size = new System.Drawing.Size(523, 395);
            this.Panel.ResumeLayout(false);
            this.Panel.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);
            this.Panel.Resize += new System.EventHandler(this.Panel_Resize);
        }

        public System.Windows.Forms.Panel Panel;
        internal System.Windows.Forms.RadioButton radioHttps;
        internal System.Windows.Forms.RadioButton radioHttp;
        internal System.Windows.Forms.TextBox textPort;
        internal System.Windows.Forms.TextBox textServer;
        internal System.Windows.Forms.TextBox textPath;
        private System.Windows.Forms.TextBox textPreview;
        private System.Windows.Forms.Label labelPreview;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        internal System.Windows.Forms.TextBox textPassword;
        internal System.Windows.Forms.TextBox textLogin;
        internal System.Windows.Forms.CheckBox checkUseLogin;
        internal System.Windows.Forms.TextBox textDomain;
        private System.Windows.Forms.TabPage tabPage3;
        internal System.Windows.Forms.RadioButton radioTemporaryWS;
        internal System.Windows.Forms.RadioButton radioExistingWS;
        internal System.Windows.Forms.TextBox textWorkspace;
        private System.Windows.Forms.Button buttonWorkspaceBrowse;
        private System.Windows.Forms.Button buttonBrowseProjectCollections;
    }
}
