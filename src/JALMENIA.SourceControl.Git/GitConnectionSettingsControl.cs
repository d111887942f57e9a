/*
 * Edits a GitConnectionSettings object bound by UpdateView; most handlers then write each user
 * edit straight into it, so UpdateView must run before any control event fires. Changes to
 * protocol, server, port or path go through UpdatePreview, which builds a URL from the text boxes,
 * shows it, and stores the protocol and that URL back into Data. The branch list is loaded from
 * outside through FillBranches, and a chosen local repository path can be vetoed by a
 * NeedValidateSettings subscriber. Validate checks the branch and, for remote use, the server name
 * and username.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace JALMENIA.SourceControl.Git
{
	/// <summary>
	/// User Control for GitConnectionSettings. 
	/// Required for compact entering or editing information about project From Git.
	/// </summary>
	public partial class GitConnectionSettingsControl : UserControl
	{
		/// <summary>
		/// Raised when the branch combo opens and after a local repository folder is chosen; it
		/// carries no data, so subscribers read the current state themselves.
		/// </summary>
		public event EventHandler NeedRefreshBranches;
		/// <summary>
		/// A subscriber rejects the newly chosen local path by setting Cancel; Data already holds
		/// the new path when this is raised.
		/// </summary>
		public event EventHandler<NeedValidateSettingsArgs> NeedValidateSettings;
		/// <summary>
		/// Null until UpdateView binds it.
		/// </summary>
		GitConnectionSettings Data;

		public GitConnectionSettingsControl()
		{
			InitializeComponent();

			buttonLocalRepositoryBrowse.Click += buttonLocalRepositoryBrowse_Click;
			cbRemoteRepository.CheckedChanged += cbRemoteRepository_CheckedChanged;
			textPort.KeyPress += textPort_KeyPress;
			// Leaving file for another protocol also raises radioFile's CheckedChanged, so this
			// handler resets the layout on any protocol switch.
			radioFile.CheckedChanged += radioProtocol_CheckedChanged;
			buttonBrowse.Click += buttonBrowse_Click;
			// The preview reads these text boxes directly, so it does not depend on the
			// Data-writing handlers attached below running first.
			foreach (Control control in new Control[] { textServerName, textPort, textPath }) {
				control.TextChanged += ConnectionParameters_Changed;
			}
			radioHttp.CheckedChanged += ConnectionParameters_Changed;
			radioHttps.CheckedChanged += ConnectionParameters_Changed;
			radioGit.CheckedChanged += ConnectionParameters_Changed;
			radioSsh.CheckedChanged += ConnectionParameters_Changed;

			comboBranch.DropDown += OnNeedRefreshBranches;

			textLogin.TextChanged += textLogin_TextChanged;			
			textPwd.TextChanged += textPwd_TextChanged;
			comboBranch.SelectedValueChanged += comboBranch_SelectedValueChanged;

			textPort.TextChanged += textPort_TextChanged;
			textPath.TextChanged += textPath_TextChanged;
			textServerName.TextChanged += textServerName_TextChanged;
  
		}

		void textPort_TextChanged(object sender, EventArgs e)
		{
			Data.Port = textPort.Text.Trim();
		}

		void textPath_TextChanged(object sender, EventArgs e)
		{
			Data.RepoPath = textPath.Text.Trim();
		}

		void textServerName_TextChanged(object sender, EventArgs e)
		{
			Data.ServerName = textServerName.Text.Trim();
		}

		void textLogin_TextChanged(object sender, EventArgs e)
		{
			Data.Username = textLogin.Text.Trim();
		}

		void textPwd_TextChanged(object sender, EventArgs e)
		{
			// Unlike the other fields, the password is stored untrimmed, so leading and trailing
			// spaces are kept.
			Data.Password = textPwd.Text;
		}

		void OnNeedRefreshBranches(object sender, EventArgs e)
		{
			if (NeedRefreshBranches != null) {
				NeedRefreshBranches(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Update all UI controls using specified data
		/// </summary>
		/// <param name="data">Data</param>
		public void UpdateView(GitConnectionSettings data)
		{
			// Assigned first because the control updates below fire handlers that write into Data.
			Data = data;

			//Fill local repository
			textLocalRepositoryPath.Text = Data.LocalRepositoryPath;

			//Set current branch name
			if (Data.CurrentBranch != null) {
				// Adding the saved branch lets it show as selected before any FillBranches call.
				if (!comboBranch.Items.Contains(Data.CurrentBranch))
					comboBranch.Items.Add(Data.CurrentBranch);

				comboBranch.SelectedItem = Data.CurrentBranch;
			}

			// Checking the remote box writes the checked radio's protocol into Data, so the loaded one is kept here.
			string protocol = Data.Protocol;

			//Check remote repository
			cbRemoteRepository.Checked = Data.HasRemoteRepository;

			// The comparison ignores case; a null or unknown protocol leaves the radios as they
			// are, with http checked by the designer.
			if (String.Compare(protocol,"http",true) == 0)
				radioHttp.Checked = true;
			else if (String.Compare(protocol,"https",true) == 0)
				radioHttps.Checked = true;
			else if (String.Compare(protocol,"ssh",true) == 0)
				radioSsh.Checked = true;
			else if (String.Compare(protocol,"git",true) == 0)
				radioGit.Checked = true;
			else if (String.Compare(protocol,"file",true) == 0)
				radioFile.Checked = true;

			// These assignments fire the TextChanged handlers, which write trimmed values back, so
			// a stored port " 8080" becomes "8080" in Data.
			textServerName.Text = (Data.ServerName ?? string.Empty).Trim();
			textPort.Text = Data.Port ?? string.Empty;
			textPath.Text = Data.RepoPath ?? string.Empty;
			textLogin.Text = Data.Username ?? string.Empty;
			textPwd.Text = Data.Password ?? string.Empty;

			// TextChanged does not fire when a value is unchanged, so the preview is rebuilt
			// explicitly here.
			UpdatePreview();
		}

		void buttonBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.ShowNewFolderButton = false;
			dialog.Description = "Please specify a repository path.";

			// Slashes become backslashes for Directory.Exists; the dialog opens at this folder
			// only if it exists.
			string dir = Data.ServerName != null ?
				Data.ServerName.Replace('/', '\\').Trim() : string.Empty;
			if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
			{
				dialog.SelectedPath = dir;
			}

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// Setting the text box fires its handlers, which store the trimmed path and
				// refresh the preview.
				Data.ServerName = dialog.SelectedPath;
				textServerName.Text = Data.ServerName;
			}
		}

		void buttonLocalRepositoryBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.ShowNewFolderButton = false;
			dialog.Description = "Please specify a local repository path.";

			string dir = Data.LocalRepositoryPath != null ?
				Data.LocalRepositoryPath.Replace('/', '\\').Trim() : string.Empty;
			if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
			{
				dialog.SelectedPath = dir;
			}

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// The new path is written before validation so subscribers check it; the old one
				// is restored on Cancel.
				string oldPath = Data.LocalRepositoryPath;
				Data.LocalRepositoryPath = dialog.SelectedPath;
				var args = new NeedValidateSettingsArgs();
				if(NeedValidateSettings != null)
                {
					NeedValidateSettings(sender, args);	
                }
				if(!args.Cancel)
					textLocalRepositoryPath.Text = Data.LocalRepositoryPath;
				else
					Data.LocalRepositoryPath = oldPath;

				// Branches are refreshed whether or not the path was accepted.
				if (NeedRefreshBranches != null)
				{
					NeedRefreshBranches(this, EventArgs.Empty);
				}
			}
		}

		void cbRemoteRepository_CheckedChanged(object sender, EventArgs e)
		{
			Data.HasRemoteRepository = cbRemoteRepository.Checked;
			bool enable = Data.HasRemoteRepository;

			textServerName.Enabled = enable;
			radioHttp.Enabled = enable;
			radioHttps.Enabled = enable;
			radioGit.Enabled = enable;
			radioSsh.Enabled = enable;
			radioFile.Enabled = enable;
			textLogin.Enabled = enable;
			textPwd.Enabled = enable;
			textPort.Enabled = enable;
			textPath.Enabled = enable;

			// The file protocol does not use port or path, so those stay disabled even when remote
			// editing is on.
			if (enable && radioFile.Checked)
			{
				textPort.Enabled = false;
				textPath.Enabled = false;
			}

			UpdatePreview();
		}

		void radioProtocol_CheckedChanged(object sender, EventArgs e)
		{
			if (radioFile.Checked)
			{
				// Narrows the server box to make room for the browse button, e.g. width 404
				// becomes 369 and the button sits at 91 + 369 + 10 = 470.
				textServerName.Width = textPath.Width - 35;
				labelServerName.Text = "&Repository";
				textPort.Enabled = false;
				textPath.Enabled = false;

				buttonBrowse.Left = textServerName.Left + textServerName.Width + 10;
				buttonBrowse.Visible = true;
			}
			else
			{
				textServerName.Width = textPath.Width;
				labelServerName.Text = "&Server name";
				textPort.Enabled = true;
				textPath.Enabled = true;

				buttonBrowse.Visible = false;
			}

			UpdatePreview();
		}

		private void textPort_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits and backspace are accepted as typed keys.
			if (!(Char.IsDigit(e.KeyChar) || e.KeyChar == '\b'))
				e.Handled = true;
		}

		private void ConnectionParameters_Changed(object sender, EventArgs e)
		{
			UpdatePreview();
		}

		private void UpdatePreview()
		{
			string output = string.Empty;

			if (radioSsh.Checked)
			{
				Data.Protocol = "ssh";
				output = "ssh://git@" + textServerName.Text;
			}

			if (radioGit.Checked)
			{
				Data.Protocol = "git";
				output = "git://" + textServerName.Text;
			}

			if (radioHttp.Checked)
			{
				Data.Protocol = "http";
				output = "http://" + textServerName.Text;
			}

			if (radioHttps.Checked)
			{
				Data.Protocol = "https";
				output = "https://" + textServerName.Text;
			}

			if (radioFile.Checked)
			{
				Data.Protocol = "file";
				output = "file:///" + textServerName.Text;
			}
			else
			{
				// Port and path are appended only for non-file protocols; the path is trimmed of
				// slashes and wrapped as "/path/".
				if (!string.IsNullOrEmpty(textPort.Text))
					output = output + ":" + textPort.Text;
				if (!string.IsNullOrEmpty(textPath.Text))
					output = output + "/" + textPath.Text.Trim('/') + "/";
			}

			this.textPreview.Text = string.IsNullOrEmpty(textServerName.Text) ? "" : output;
			Data.LongServerName = output.Trim();
		}

		/// <summary>
		/// Fill combo box with current repository branches.
		/// </summary>
		/// <param name="branches">List of branch names</param>
		/// <remarks>Old saved item are preserved in list</remarks>
		public void FillBranches(IEnumerable<string> branches)
		{
			// The previous selection is kept by name and re-selected when the new list contains
			// it.
			var oldBranch = string.Empty;
			if (comboBranch.SelectedItem != null)
			{
				oldBranch = comboBranch.SelectedItem.ToString();
			}

			comboBranch.Items.Clear();
			foreach (var s in branches)
			{
				comboBranch.Items.Add(s);
			}

			comboBranch.SelectedItem = oldBranch;
		}

		/// <summary>
		/// Проверяет данные на пользовательском интерфейсе, 
		/// на возможность создания пользователем проекта на сервере
		/// </summary>
		/// <param name="sError">If data can't be accepted .</param>
		public bool Validate(out string sError)
		{
			sError = string.Empty;

			// A branch is required in every case; the server and username checks apply only when
			// the remote box is checked.
			if ((this.comboBranch.SelectedItem == null) || (this.comboBranch.Items.Count == 0))
			{
				sError = "Please specify a branch.";
				return false;
			}

			if (cbRemoteRepository.Checked)
			{
				if (string.IsNullOrEmpty(this.textServerName.Text))
				{
					sError = "Please specify the server name.";
					return false;
				}

				// CheckUserName returns null when the name is acceptable, which IsNullOrEmpty
				// treats as success.
				sError = CheckUserName(this.textLogin.Text);

				return string.IsNullOrEmpty(sError);
			}

			return true;
		}

		/// <summary>
		/// A new array is built on each access; the error message lists these same characters.
		/// </summary>
		char[] InvalidUserNameChars { get { return new[] {'@', '.', '*', '|', '\\', '"', ':', '?', '/', '>', '<', ' ', '[', ']', '{', '}'}; } }

		string CheckUserName(string userName)
		{
			if (userName == null)
			{
				return null;
			}

			// For example "john.doe" is rejected because of the '.'.
			if (userName.IndexOfAny(InvalidUserNameChars) != -1)
			{
				return string.Format("The specified username is not an accessible user name. The accessible username cannot contains space or any of the following characters: {0}", new string(InvalidUserNameChars));
			}

			return null;
		}

		void comboBranch_SelectedValueChanged(object sender, EventArgs e)
		{
			// No selection is stored as an empty string rather than null.
			Data.CurrentBranch = this.comboBranch.SelectedItem == null ? string.Empty : this.comboBranch.SelectedItem.ToString();
		}
	}
}
