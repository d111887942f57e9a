/*
 * Holds the global HTTP proxy settings for svn and renders them as --config-option arguments to
 * append to a command line. ToCmdLine returns an empty string while EnableProxy is false.
 * Otherwise it always emits the proxy host, and adds port, username, password and exceptions only
 * when their trimmed value is non-empty. Every quoted value passes through EscapeForQuotes, so
 * embedded quotes and backslashes survive Windows argument parsing.
 */
using System.Text;


namespace JALMENIA.SourceControl.SVN
{
    class ConfigInfo
    {
        private const string OPTION_SERVER = " --config-option servers:global:http-proxy-host=";
        private const string OPTION_PORT = " --config-option servers:global:http-proxy-port=";
        private const string OPTION_USER = " --config-option servers:global:http-proxy-username=";
        private const string OPTION_PWD = " --config-option servers:global:http-proxy-password=";
        private const string OPTION_EXCEPTIONS = " --config-option servers:global:http-proxy-exceptions=";

        /// <summary>
        /// Unlike the other settings this flag is writable after construction, and ToCmdLine reads
        /// it on every call.
        /// </summary>
        public bool EnableProxy;
        public readonly string Server;
        public readonly string Port;
        public readonly string Username;
        public readonly string Password;
        public readonly string Exceptions;


        public ConfigInfo(bool enabledProxy, string server, string port, string user, string password, string exceptions)
        {
            EnableProxy = enabledProxy;
            Server = server;
            Port = port;
            Username = user;
            Password = password;
            Exceptions = exceptions;
        }

        public string ToCmdLine()
        {
            if (!EnableProxy)
            {
                return string.Empty;
            }
            
            StringBuilder sb = new StringBuilder();

            sb.Append(OPTION_SERVER);
            // Server is not trimmed or checked, so a null or empty host still emits the host
            // option with an empty quoted value.
            sb.Append(string.Format("\"{0}\"", EscapeForQuotes(Server)));

            // Port, Username, Password and Exceptions must be non-null here, because Trim is
            // called on them directly.
            if (!string.IsNullOrEmpty(Port.Trim()))
            {
                sb.Append(OPTION_PORT);
                // The port is appended bare, without quotes or escaping.
                sb.Append(Port);
            }

            if (!string.IsNullOrEmpty(Username.Trim()))
            {
                sb.Append(OPTION_USER);
                sb.Append(string.Format("\"{0}\"", EscapeForQuotes(Username)));
            }

            if (!string.IsNullOrEmpty(Password.Trim()))
            {
                sb.Append(OPTION_PWD);
                sb.Append(string.Format("\"{0}\"", EscapeForQuotes(Password)));
            }

            if (!string.IsNullOrEmpty(Exceptions.Trim()))
            {
                sb.Append(OPTION_EXCEPTIONS);
                sb.Append(string.Format("\"{0}\"", EscapeForQuotes(Exceptions)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counts runs of backslashes and doubles them only where a quote follows. A run before a
        /// quote becomes 2n+1 backslashes, so the quote is escaped: a\"b becomes a\\\"b. A run
        /// before any other character is kept as is. A trailing run is doubled so it cannot escape
        /// the closing quote the caller adds: dir\ becomes dir\\.
        /// </summary>
        private static string EscapeForQuotes(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            // Flushes a pending run at the end of the value: doubled, because the caller's closing
            // quote comes next.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }
    }
}
