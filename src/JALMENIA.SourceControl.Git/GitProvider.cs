using System;

namespace JALMENIA.SourceControl.Git
{
    /// <summary>
    /// The Git part's start: the host creates it, hands it the connection settings and the proxy,
    /// and calls the client's operations.
    /// </summary>
    public class GitProvider : SourceControlProvider
    {
        public GitConnectionSettings Data = new GitConnectionSettings();

        public ProxyInfo cfgProxy = new ProxyInfo(false, string.Empty, string.Empty, string.Empty, string.Empty);

        public readonly GitClient Client;

        public GitProvider()
        {
            Client = new GitClient(this);
        }

        public void SetProxy(bool enableProxy, string server, string port, string user, string password)
        {
            cfgProxy = new ProxyInfo(enableProxy, server, port, user, password);
        }

        /// <summary>
        /// A settings control showing Data, whose branch list and folder check come from this provider.
        /// </summary>
        public GitConnectionSettingsControl CreateSettingsControl()
        {
            var control = new GitConnectionSettingsControl();
            control.UpdateView(Data);
            control.NeedRefreshBranches += (sender, e) =>
            {
                string error;
                control.FillBranches(Client.GetLocalBranches(out error));
            };
            control.NeedValidateSettings += (sender, e) =>
            {
                string error;
                string root = Client.GetRootFolder(out error);
                e.Cancel = !string.IsNullOrEmpty(error) || string.IsNullOrEmpty(root);
            };
            return control;
        }
    }
}
