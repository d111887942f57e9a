namespace JALMENIA.SourceControl.SVN
{
    /// <summary>
    /// The Subversion part's start: the host creates it, sets the login, the repository's root URL
    /// and the proxy, and calls the client's operations.
    /// </summary>
    public class SvnProvider : SourceControlProvider
    {
        public string Username;

        public string Password;

        /// <summary>
        /// The repository's root URL.
        /// </summary>
        public string LongServerName;

        internal ConfigInfo cfgProxy = new ConfigInfo(false, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

        public readonly SvnClient Client;

        public SvnProvider()
        {
            Client = new SvnClient(this);
        }

        public void SetProxy(bool enableProxy, string server, string port, string user, string password, string exceptions)
        {
            cfgProxy = new ConfigInfo(enableProxy, server ?? string.Empty, port ?? string.Empty, user ?? string.Empty,
                password ?? string.Empty, exceptions ?? string.Empty);
        }
    }
}
