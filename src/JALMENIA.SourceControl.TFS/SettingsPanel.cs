/*
 * Edits a TfsConnectionSettings object through the connection, authentication and workspace tabs.
 * Each control change is written straight into the object, and the preview box shows either the
 * resulting URL or the first validation error. UpdateView must run before the user edits anything,
 * because it assigns Data, which every change handler writes to. UpdateView also fills the
 * controls, and those assignments fire the same handlers. Workspaces picked in the browse dialog
 * are remembered per server text, and a tab cannot be left while validation fails.
 */
namespace JALMENIA.SourceControl.TFS
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class SettingsPanel : UserControl
    {
        /// <summary>
        /// Assigned only in UpdateView; every change handler writes into it.
        /// </summary>
        TfsConnectionSettings Data;
        string[] Paths;
        /// <summary>
        /// Maps the untrimmed server text to the workspace last picked for it. It is created on the
        /// first completed browse.
        /// </summary>
        private Dictionary<string, string> dictionaryWS;

        public SettingsPanel()
        {
            InitializeComponent();

            // Computed before the handlers are linked, so with the designer defaults the preview
            // shows the empty-server message.
            textPreview.Text = GetPreview();
            LinkHandlers();
        }

        private void Panel_Resize(object sender, EventArgs e)
        {
            // For a 523 by 395 panel, the tabs get width 490 (7845 / 16 in integer division), x =
            // (523 - 490) / 2 = 16 and y = 395 / 5 = 79. With their height of 153, the preview box
            // goes to y 232 + 21 / 2 = 242 and its label to 242 + 21 / 10 = 244.
            tabControl1.Width = Panel.Width * 15 / 16;
            tabControl1.Location = new Point((Panel.Width - tabControl1.Width) / 2, Panel.Height / 5);
            textPreview.Location = new Point(textPreview.Location.X, tabControl1.Bottom + textPreview.Height / 2);
            labelPreview.Location = new Point(labelPreview.Location.X, textPreview.Location.Y + textPreview.Height / 10);
        }

        private void LinkHandlers()
        {
            textPort.TextChanged += serverUrl_Changed;
            textServer.TextChanged += serverUrl_Changed;
            textPath.TextChanged += serverUrl_Changed;
            radioHttp.CheckedChanged += serverUrl_Changed;
            radioExistingWS.CheckedChanged += radio_workspace_Changed;
            buttonWorkspaceBrowse.Click += buttonBrowseWorkspace_Click;
            tabControl1.Deselecting += tabControl1_Deselecting;

            textPort.TextChanged += textPort_TextChanged;
            textServer.TextChanged += textServer_TextChanged;
            textPath.TextChanged += textPath_TextChanged;
            textLogin.TextChanged += textLogin_TextChanged;
            radioHttp.CheckedChanged += radioHttp_CheckedChanged;
            checkUseLogin.CheckedChanged += checkUseLogin_CheckedChanged;
            textPassword.TextChanged += textPassword_TextChanged;
            textDomain.TextChanged += textDomain_TextChanged;
            textWorkspace.TextChanged += textWorkspace_TextChanged;
            // Handlers fire in subscription order, so this runs after serverUrl_Changed and
            // radioHttp_CheckedChanged. The new port's TextChanged then rebuilds the preview
            // again. Subscribing only radioHttp suffices because both radios share tabPage1, so
            // switching either way changes radioHttp.Checked.
            radioHttp.CheckedChanged += delegate { textPort.Text = radioHttp.Checked ? "8080" : "443"; };

            buttonBrowseProjectCollections.Click += buttonBrowseProjectCollections_Click;
        }

        private void buttonBrowseProjectCollections_Click(object sender, EventArgs e)
        {
            using (SelectProjectCollectionForm f = new SelectProjectCollectionForm(Data.Provider))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return;
                // The chosen collection gets a "tfs/" prefix, so "abc" becomes "tfs/abc". The text
                // assignment then fires textPath_TextChanged, which stores the value again.
                textPath.Text = Data.PathOnServer = "tfs/" + f.SelectedProjectCollection;
            }
        }

        private void textPassword_TextChanged(object sender, EventArgs e)
        {
            Data.Password = textPassword.Text;
        }
        private void textDomain_TextChanged(object sender, EventArgs e)
        {
            Data.Domain = textDomain.Text.Trim();
        }
        private void textWorkspace_TextChanged(object sender, EventArgs e)
        {
            Data.WorkspaceName = textWorkspace.Text.Trim();
        }
        private void textLogin_TextChanged(object sender, EventArgs e)
        {
            Data.UserName = textLogin.Text.Trim();
        }
        private void checkUseLogin_CheckedChanged(object sender, EventArgs e)
        {
            // The box means Windows authentication, so UseLogin is its inverse. The explicit login
            // fields are enabled only when the box is cleared.
            Data.UseLogin = !checkUseLogin.Checked;
            textLogin.Enabled = !checkUseLogin.Checked;
            textPassword.Enabled = !checkUseLogin.Checked;
            textDomain.Enabled = !checkUseLogin.Checked;
        }
        private void radioHttp_CheckedChanged(object sender, EventArgs e)
        {
            if (radioHttp.Checked)
                Data.Protocol = "http";
            else
                Data.Protocol = "https";
        }
        private void textPath_TextChanged(object sender, EventArgs e)
        {
            // Backslashes become slashes, so "tfs\abc" is stored as "tfs/abc", matching the
            // preview.
            Data.PathOnServer = textPath.Text.Trim().Replace('\\', '/');
        }
        private void textServer_TextChanged(object sender, EventArgs e)
        {
            Data.ServerName = textServer.Text.Trim();
        }
        private void textPort_TextChanged(object sender, EventArgs e)
        {
            Data.Port = textPort.Text.Trim();
        }

        private void tabControl1_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            // The workspace check is skipped here, so only server, login and port errors keep the
            // user on the current tab.
            string error = ValidateInputData(false);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        private void buttonBrowseWorkspace_Click(object sender, EventArgs e)
        {
            using (var selectWorkspace = new SelectWorkspaceForm())
            {
                string error;
                // The provider is verified and connected before it is handed to the dialog. Any
                // error is shown and the field stays unchanged.
                ConnectProvider(out error);
                if (!string.IsNullOrEmpty(error))
                {
                    MessageBox.Show(error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                DialogResult res = selectWorkspace.ShowDialog(Data.Provider, textWorkspace.Text);
                // Cancel and Abort leave the field as it was; any other result takes the dialog's
                // Workspace.
                if (res == DialogResult.Cancel || res == DialogResult.Abort)
                    return;
                textWorkspace.Text = selectWorkspace.Workspace.Trim();

                if(dictionaryWS == null)
                {
                    dictionaryWS = new Dictionary<string, string>();
                }
                // Records the pick for the current server text, replacing a different older entry,
                // so serverUrl_Changed can restore it when this server is entered again.
                if(dictionaryWS.ContainsKey(textServer.Text))
                {
                    string strWorkspaceName;
                    dictionaryWS.TryGetValue(textServer.Text, out strWorkspaceName);
                    if(strWorkspaceName != textWorkspace.Text)
                    {
                        dictionaryWS.Remove(textServer.Text);
                        dictionaryWS.Add(textServer.Text, textWorkspace.Text);
                    }
                }
                else
                {
                    dictionaryWS.Add(textServer.Text, textWorkspace.Text);
                }
            }
        }

        public void UpdateView(TfsConnectionSettings data)
        {
            Data = data;
            checkUseLogin.Checked = !Data.UseLogin;
            // Settings with no server name default to an existing workspace. Setting these radios
            // fires radio_workspace_Changed only when the value actually changes.
            radioExistingWS.Checked = Data.ServerName == null || Data.HasExistingWorkspace;
            radioTemporaryWS.Checked = !radioExistingWS.Checked;

            if (string.IsNullOrEmpty(Data.Protocol))
                Data.Protocol = "http";
            if (string.IsNullOrEmpty(Data.Port))
                Data.Port = "8080";
            // Checking a protocol radio writes its default port into Data, so the loaded one is kept here.
            string port = Data.Port;

            // The comparison ignores case. A protocol other than http or https leaves the radios
            // as they were.
            if (string.Compare(Data.Protocol, "http", true) == 0)
                radioHttp.Checked = true;
            else if (string.Compare(Data.Protocol, "https", true) == 0)
                radioHttps.Checked = true;

            textServer.Text = (Data.ServerName ?? string.Empty).Trim();
            textPort.Text = port;
            textPath.Text = Data.PathOnServer ?? string.Empty;

            textLogin.Text = Data.UserName ?? string.Empty;
            textPassword.Text = Data.Password ?? string.Empty;
            textDomain.Text = Data.Domain ?? string.Empty;
            textWorkspace.Text = Data.WorkspaceName ?? string.Empty;

            textPreview.Text = GetPreview();
        }

        void ConnectProvider(out string error)
        {
            // VerifySettings reports problems through error. When it succeeds, a Connect
            // exception's message replaces whatever error it set.
            if (!Data.Provider.VerifySettings(out error))
                return;

            try
            {
                Data.Provider.Connect();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        void radio_workspace_Changed(object sender, EventArgs e)
        {
            buttonWorkspaceBrowse.Enabled = radioExistingWS.Checked;
            Data.HasExistingWorkspace = radioExistingWS.Checked;
            // Choosing a temporary workspace clears the name, and textWorkspace_TextChanged copies
            // that empty name into Data.
            if (!radioExistingWS.Checked)
                textWorkspace.Text = string.Empty;
        }
        void serverUrl_Changed(object sender, EventArgs e)
        {
            textPreview.Text = GetPreview();
            // When the server text has no remembered workspace, TryGetValue yields null and the
            // TextBox shows an empty name.
            if(radioExistingWS.Checked && dictionaryWS != null && dictionaryWS.Count > 0)
            {
                string strWorkspaceName = string.Empty;
                dictionaryWS.TryGetValue(textServer.Text, out strWorkspaceName);
                textWorkspace.Text = strWorkspaceName;
            }
        }

        string GetPreview()
        {
            string error = ValidateInputData(false);
            // An invalid form previews its error message instead of a URL.
            if (!string.IsNullOrEmpty(error))
                return error;

            string port = textPort.Text.Trim();
            string server = textServer.Text;
            string protocol = radioHttp.Checked ? "http" : "https";
            string path = textPath.Text.Replace('\\', '/');

            return string.Format("{0}://{1}{2}/{3}",
                protocol,
                server,
                string.IsNullOrEmpty(port) ? string.Empty : ":" + port,
                path);
        }

        /// <summary>
        /// Returns the first failing check's message, or an empty string when all pass. Login and
        /// password are required only when Windows authentication is cleared. The workspace is
        /// required only when checkWS is set and an existing workspace is chosen.
        /// </summary>
        internal string ValidateInputData(bool checkWS)
        {
            string server = textServer.Text;
            if (string.IsNullOrEmpty(server))
                return "Server name cannot be empty.";
            // A colon is rejected, so "host:8080" fails and the port has to go in its own field.
            if (server.IndexOfAny(new char[] { '\\', ':' }) >= 0)
                return "Invalid server name.";

            if (!checkUseLogin.Checked)
            {
                if (string.IsNullOrEmpty(textLogin.Text))
                    return "Login cannot be empty.";
                if (string.IsNullOrEmpty(textPassword.Text))
                    return "Password cannot be empty.";
            }

            int port;
            // An empty port is accepted and omitted from the URL; otherwise the text must parse as
            // an int.
            if (!string.IsNullOrEmpty(textPort.Text.Trim()) && !int.TryParse(textPort.Text, out port))
                return "Invalid port number.";

            if (checkWS && radioExistingWS.Checked)
            {
                if (string.IsNullOrEmpty(textWorkspace.Text))
                    return "Workspace name cannot be empty.";
            }

            return string.Empty;
        }

        public void SetPaths(string[] paths)
        {
            Paths = paths;
        }
    }
}
