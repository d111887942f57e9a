using System;

namespace JALMENIA.SourceControl.Git
{
    /// <summary>
    /// The HTTP proxy the host hands the provider, turned into git's http.proxy option.
    /// </summary>
    public class ProxyInfo
    {
        public bool EnableProxy;
        public readonly string Server;
        public readonly string Port;
        public readonly string Username;
        public readonly string Password;

        public ProxyInfo(bool enableProxy, string server, string port, string user, string password)
        {
            EnableProxy = enableProxy;
            Server = server;
            Port = port;
            Username = user;
            Password = password;
        }

        /// <summary>
        /// Returns " -c http.proxy=..." with the proxy's URL, or an empty string when the proxy is off.
        /// </summary>
        public string ToCmdLine()
        {
            if (!EnableProxy)
            {
                return string.Empty;
            }

            string url = "http://";
            if (!string.IsNullOrEmpty(Username))
            {
                url += Uri.EscapeDataString(Username) + ":" + Uri.EscapeDataString(Password ?? string.Empty) + "@";
            }
            url += Server;
            if (!string.IsNullOrEmpty(Port))
            {
                url += ":" + Port;
            }
            return " -c \"http.proxy=" + url + "\"";
        }
    }
}
