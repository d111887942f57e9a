namespace JALMENIA.SourceControl.Git
{
	partial class GitConnectionSettingsControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components holds only non-control designer components; child controls are disposed
			// by base.Dispose through the Controls collection.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupParams = new System.Windows.Forms.GroupBox();
			this.labelLogin = new System.Windows.Forms.Label();
			this.textLogin = new System.Windows.Forms.TextBox();
			this.labelPwd = new System.Windows.Forms.Label();
			this.textPwd = new System.Windows.Forms.TextBox();
			this.labelPreview = new System.Windows.Forms.Label();
			this.textPreview = new System.Windows.Forms.TextBox();
			this.radioHttps = new System.Windows.Forms.RadioButton();
			this.radioHttp = new System.Windows.Forms.RadioButton();
			this.radioGit = new System.Windows.Forms.RadioButton();
			this.radioSsh = new System.Windows.Forms.RadioButton();
			this.radioFile = new System.Windows.Forms.RadioButton();
			this.labelProtocol = new System.Windows.Forms.Label();
			this.labelPath = new System.Windows.Forms.Label();
			this.textPath = new System.Windows.Forms.TextBox();
			this.textPort = new System.Windows.Forms.TextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.textServerName = new System.Windows.Forms.TextBox();
			this.labelServerName = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textLocalRepositoryPath = new System.Windows.Forms.TextBox();
			this.buttonLocalRepositoryBrowse = new System.Windows.Forms.Button();
			this.labelLocalRepositoryPath = new System.Windows.Forms.Label();
			this.cbRemoteRepository = new System.Windows.Forms.CheckBox();
			this.labelCurrentBranch = new System.Windows.Forms.Label();
			this.comboBranch = new System.Windows.Forms.ComboBox();
			this.panelBody = new System.Windows.Forms.Panel();
			this.groupParams.SuspendLayout();
			this.panelBody.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupParams
			// 
			this.groupParams.Controls.Add(this.labelLogin);
			this.groupParams.Controls.Add(this.textLogin);
			this.groupParams.Controls.Add(this.labelPwd);
			this.groupParams.Controls.Add(this.textPwd);
			this.groupParams.Controls.Add(this.labelPreview);
			this.groupParams.Controls.Add(this.textPreview);
			this.groupParams.Controls.Add(this.radioHttps);
			this.groupParams.Controls.Add(this.radioHttp);
			this.groupParams.Controls.Add(this.radioGit);
			this.groupParams.Controls.Add(this.radioSsh);
			this.groupParams.Controls.Add(this.radioFile);
			this.groupParams.Controls.Add(this.labelProtocol);
			this.groupParams.Controls.Add(this.labelPath);
			this.groupParams.Controls.Add(this.textPath);
			this.groupParams.Controls.Add(this.textPort);
			this.groupParams.Controls.Add(this.labelPort);
			this.groupParams.Controls.Add(this.textServerName);
			this.groupParams.Controls.Add(this.labelServerName);
			this.groupParams.Controls.Add(this.buttonBrowse);
			this.groupParams.Controls.Add(this.textLocalRepositoryPath);
			this.groupParams.Controls.Add(this.buttonLocalRepositoryBrowse);
			this.groupParams.Controls.Add(this.labelLocalRepositoryPath);
			this.groupParams.Controls.Add(this.cbRemoteRepository);
			this.groupParams.Controls.Add(this.labelCurrentBranch);
			this.groupParams.Controls.Add(this.comboBranch);
			this.groupParams.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupParams.Location = new System.Drawing.Point(0, 0);
			this.groupParams.Name = "groupParams";
			this.groupParams.Size = new System.Drawing.Size(512, 280);
			this.groupParams.TabIndex = 22;
			this.groupParams.TabStop = false;
			this.groupParams.Text = "Connection Details";
			// 
			// labelLogin
			// 
			this.labelLogin.AutoSize = true;
			this.labelLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelLogin.Location = new System.Drawing.Point(15, 202);
			this.labelLogin.Name = "labelLogin";
			this.labelLogin.Size = new System.Drawing.Size(55, 13);
			this.labelLogin.TabIndex = 16;
			this.labelLogin.Text = "&Username";
			// 
			// textLogin
			// 
			this.textLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textLogin.Enabled = false;
			this.textLogin.Location = new System.Drawing.Point(91, 199);
			this.textLogin.Name = "textLogin";
			this.textLogin.Size = new System.Drawing.Size(404, 20);
			this.textLogin.TabIndex = 17;
			// 
			// labelPwd
			// 
			this.labelPwd.AutoSize = true;
			this.labelPwd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelPwd.Location = new System.Drawing.Point(15, 227);
			this.labelPwd.Name = "labelPwd";
			this.labelPwd.Size = new System.Drawing.Size(53, 13);
			this.labelPwd.TabIndex = 18;
			this.labelPwd.Text = "Password";
			// 
			// textPwd
			// 
			this.textPwd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textPwd.Enabled = false;
			this.textPwd.Location = new System.Drawing.Point(91, 224);
			this.textPwd.Name = "textPwd";
			this.textPwd.PasswordChar = '*';
			this.textPwd.Size = new System.Drawing.Size(404, 20);
			this.textPwd.TabIndex = 19;
			// 
			// labelPreview
			// 
			this.labelPreview.AutoSize = true;
			this.labelPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelPreview.Location = new System.Drawing.Point(15, 252);
			this.labelPreview.Name = "labelPreview";
			this.labelPreview.Size = new System.Drawing.Size(48, 13);
			this.labelPreview.TabIndex = 20;
			this.labelPreview.Text = "Preview:";
			// 
			// textPreview
			// 
			this.textPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textPreview.Location = new System.Drawing.Point(91, 249);
			this.textPreview.Name = "textPreview";
			this.textPreview.ReadOnly = true;
			this.textPreview.Size = new System.Drawing.Size(404, 20);
			this.textPreview.TabIndex = 21;
			// 
			// radioHttps
			// 
			this.radioHttps.AutoSize = true;
			this.radioHttps.Enabled = false;
			this.radioHttps.Location = new System.Drawing.Point(148, 100);
			this.radioHttps.Name = "radioHttps";
			this.radioHttps.Size = new System.Drawing.Size(48, 17);
			this.radioHttps.TabIndex = 6;
			this.radioHttps.TabStop = true;
			this.radioHttps.Text = "https";
			this.radioHttps.UseVisualStyleBackColor = true;
			// 
			// radioHttp
			// 
			this.radioHttp.AutoSize = true;
			this.radioHttp.Checked = true;
			this.radioHttp.Enabled = false;
			this.radioHttp.Location = new System.Drawing.Point(91, 100);
			this.radioHttp.Name = "radioHttp";
			this.radioHttp.Size = new System.Drawing.Size(43, 17);
			this.radioHttp.TabIndex = 5;
			this.radioHttp.TabStop = true;
			this.radioHttp.Text = "http";
			this.radioHttp.UseVisualStyleBackColor = true;
			// 
			// radioGit
			// 
			this.radioGit.AutoSize = true;
			this.radioGit.Enabled = false;
			this.radioGit.Location = new System.Drawing.Point(312, 100);
			this.radioGit.Name = "radioGit";
			this.radioGit.Size = new System.Drawing.Size(36, 17);
			this.radioGit.TabIndex = 7;
			this.radioGit.TabStop = true;
			this.radioGit.Text = "git";
			this.radioGit.UseVisualStyleBackColor = true;
			this.radioGit.Visible = false;
			// 
			// radioSsh
			// 
			this.radioSsh.AutoSize = true;
			this.radioSsh.Enabled = false;
			this.radioSsh.Location = new System.Drawing.Point(261, 100);
			this.radioSsh.Name = "radioSsh";
			this.radioSsh.Size = new System.Drawing.Size(41, 17);
			this.radioSsh.TabIndex = 8;
			this.radioSsh.TabStop = true;
			this.radioSsh.Text = "ssh";
			this.radioSsh.UseVisualStyleBackColor = true;
			this.radioSsh.Visible = false;
			// 
			// radioFile
			// 
			this.radioFile.AutoSize = true;
			this.radioFile.Enabled = false;
			this.radioFile.Location = new System.Drawing.Point(210, 100);
			this.radioFile.Name = "radioFile";
			this.radioFile.Size = new System.Drawing.Size(38, 17);
			this.radioFile.TabIndex = 9;
			this.radioFile.TabStop = true;
			this.radioFile.Text = "file";
			this.radioFile.UseVisualStyleBackColor = true;
			// 
			// labelProtocol
			// 
			this.labelProtocol.AutoSize = true;
			this.labelProtocol.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelProtocol.Location = new System.Drawing.Point(15, 102);
			this.labelProtocol.Name = "labelProtocol";
			this.labelProtocol.Size = new System.Drawing.Size(46, 13);
			this.labelProtocol.TabIndex = 31;
			this.labelProtocol.Text = "Pro&tocol";
			// 
			// labelPath
			// 
			this.labelPath.AutoSize = true;
			this.labelPath.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelPath.Location = new System.Drawing.Point(15, 177);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(29, 13);
			this.labelPath.TabIndex = 14;
			this.labelPath.Text = "&Path";
			// 
			// textPath
			// 
			this.textPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textPath.Enabled = false;
			this.textPath.Location = new System.Drawing.Point(91, 174);
			this.textPath.Name = "textPath";
			this.textPath.Size = new System.Drawing.Size(404, 20);
			this.textPath.TabIndex = 15;
			// 
			// textPort
			// 
			this.textPort.Enabled = false;
			this.textPort.Location = new System.Drawing.Point(91, 149);
			this.textPort.Name = "textPort";
			this.textPort.Size = new System.Drawing.Size(45, 20);
			this.textPort.TabIndex = 11;
			// 
			// labelPort
			// 
			this.labelPort.AutoSize = true;
			this.labelPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelPort.Location = new System.Drawing.Point(15, 152);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(64, 13);
			this.labelPort.TabIndex = 29;
			this.labelPort.Text = "Port &number";
			// 
			// textServerName
			// 
			this.textServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textServerName.Enabled = false;
			this.textServerName.Location = new System.Drawing.Point(91, 124);
			this.textServerName.Name = "textServerName";
			this.textServerName.Size = new System.Drawing.Size(404, 20);
			this.textServerName.TabIndex = 10;
			// 
			// labelServerName
			// 
			this.labelServerName.AutoSize = true;
			this.labelServerName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelServerName.Location = new System.Drawing.Point(15, 127);
			this.labelServerName.Name = "labelServerName";
			this.labelServerName.Size = new System.Drawing.Size(67, 13);
			this.labelServerName.TabIndex = 40;
			this.labelServerName.Text = "&Server name";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowse.Location = new System.Drawing.Point(446, 123);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(23, 21);
			this.buttonBrowse.TabIndex = 13;
			this.buttonBrowse.Text = "...";
			this.buttonBrowse.UseVisualStyleBackColor = true;
			this.buttonBrowse.Visible = false;
			// 
			// textLocalRepositoryPath
			// 
			this.textLocalRepositoryPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textLocalRepositoryPath.Enabled = false;
			this.textLocalRepositoryPath.Location = new System.Drawing.Point(101, 20);
			this.textLocalRepositoryPath.Name = "textLocalRepositoryPath";
			this.textLocalRepositoryPath.Size = new System.Drawing.Size(365, 20);
			this.textLocalRepositoryPath.TabIndex = 0;
			// 
			// buttonLocalRepositoryBrowse
			// 
			this.buttonLocalRepositoryBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonLocalRepositoryBrowse.Location = new System.Drawing.Point(472, 20);
			this.buttonLocalRepositoryBrowse.Name = "buttonLocalRepositoryBrowse";
			this.buttonLocalRepositoryBrowse.Size = new System.Drawing.Size(23, 21);
			this.buttonLocalRepositoryBrowse.TabIndex = 1;
			this.buttonLocalRepositoryBrowse.Text = "...";
			this.buttonLocalRepositoryBrowse.UseVisualStyleBackColor = true;
			// 
			// labelLocalRepositoryPath
			// 
			this.labelLocalRepositoryPath.AutoSize = true;
			this.labelLocalRepositoryPath.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelLocalRepositoryPath.Location = new System.Drawing.Point(15, 23);
			this.labelLocalRepositoryPath.Name = "labelLocalRepositoryPath";
			this.labelLocalRepositoryPath.Size = new System.Drawing.Size(81, 13);
			this.labelLocalRepositoryPath.TabIndex = 2;
			this.labelLocalRepositoryPath.Text = "&Local repository";
			// 
			// cbRemoteRepository
			// 
			this.cbRemoteRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cbRemoteRepository.Location = new System.Drawing.Point(15, 76);
			this.cbRemoteRepository.Name = "cbRemoteRepository";
			this.cbRemoteRepository.Size = new System.Drawing.Size(294, 21);
			this.cbRemoteRepository.TabIndex = 4;
			this.cbRemoteRepository.Text = "Use re&mote  repository";
			// 
			// labelCurrentBranch
			// 
			this.labelCurrentBranch.Location = new System.Drawing.Point(15, 55);
			this.labelCurrentBranch.Name = "labelCurrentBranch";
			this.labelCurrentBranch.Size = new System.Drawing.Size(60, 16);
			this.labelCurrentBranch.TabIndex = 32;
			this.labelCurrentBranch.Text = "&Branch";
			// 
			// comboBranch
			// 
			this.comboBranch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBranch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBranch.Location = new System.Drawing.Point(91, 53);
			this.comboBranch.Name = "comboBranch";
			this.comboBranch.Size = new System.Drawing.Size(404, 21);
			this.comboBranch.TabIndex = 3;
			// 
			// panelBody
			// 
			this.panelBody.Controls.Add(this.groupParams);
			this.panelBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBody.Location = new System.Drawing.Point(0, 0);
			this.panelBody.Name = "panelBody";
			this.panelBody.Size = new System.Drawing.Size(512, 280);
			this.panelBody.TabIndex = 41;
			// 
			// GitConnectionSettingsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelBody);
			this.Name = "GitConnectionSettingsControl";
			this.Size = new System.Drawing.Size(512, 280);
			this.groupParams.ResumeLayout(false);
			this.groupParams.PerformLayout();
			this.panelBody.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox groupParams;

		private System.Windows.Forms.Label labelLogin;

		private System.Windows.Forms.TextBox textLogin;

		private System.Windows.Forms.Label labelPwd;

		private System.Windows.Forms.TextBox textPwd;

		private System.Windows.Forms.Label labelPreview;

		private System.Windows.Forms.TextBox textPreview;

		private System.Windows.Forms.RadioButton radioHttps;

		private System.Windows.Forms.RadioButton radioHttp;

		private System.Windows.Forms.RadioButton radioGit;

		private System.Windows.Forms.RadioButton radioSsh;

		private System.Windows.Forms.RadioButton radioFile;

		private System.Windows.Forms.Label labelProtocol;

		private System.Windows.Forms.Label labelPath;

		private System.Windows.Forms.TextBox textPath;

		private System.Windows.Forms.TextBox textPort;

		private System.Windows.Forms.Label labelPort;

		private System.Windows.Forms.TextBox textServerName;

		private System.Windows.Forms.Label labelServerName;

		private System.Windows.Forms.Button buttonBrowse;

		private System.Windows.Forms.TextBox textLocalRepositoryPath;

		private System.Windows.Forms.Button buttonLocalRepositoryBrowse;

		private System.Windows.Forms.Label labelLocalRepositoryPath;

		/// <summary>
		/// Starts unchecked, so every remote field is created disabled to match; they are enabled
		/// only in the CheckedChanged handler.
		/// </summary>
		private System.Windows.Forms.CheckBox cbRemoteRepository;

		private System.Windows.Forms.Label labelCurrentBranch;

		/// <summary>
		/// DropDownList accepts only entries already in Items, which is why UpdateView adds the
		/// current branch before selecting it.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBranch;

		private System.Windows.Forms.Panel panelBody;
	}
}
