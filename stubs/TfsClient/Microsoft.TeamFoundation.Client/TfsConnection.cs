// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.Client: a connection to a
// server kept in this process's memory. The three connection kinds share this base.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Microsoft.TeamFoundation.VersionControl.Client")]
[assembly: InternalsVisibleTo("Microsoft.TeamFoundation.WorkItemTracking.Client")]
[assembly: InternalsVisibleTo("Microsoft.TeamFoundation.Build.Client")]

namespace Microsoft.TeamFoundation.Client
{
    public abstract class TfsConnection
    {
        /// <summary>The project collections that connections recorded, by server (scheme://host:port).</summary>
        static readonly Dictionary<string, List<string>> Collections = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        readonly ICredentials credentials;

        protected TfsConnection(Uri uri, ICredentials credentials)
        {
            Uri = uri;
            this.credentials = credentials;
        }

        public Uri Uri { get; private set; }

        internal string ServerUrl
        {
            get { return Uri.GetLeftPart(UriPartial.Authority); }
        }

        /// <summary>The part of the URL after /tfs; DefaultCollection when there is none.</summary>
        internal string CollectionName
        {
            get
            {
                string[] segments = Uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                int tfs = Array.FindIndex(segments, s => string.Equals(s, "tfs", StringComparison.OrdinalIgnoreCase));
                return tfs >= 0 && tfs + 1 < segments.Length ? Uri.UnescapeDataString(segments[tfs + 1]) : "DefaultCollection";
            }
        }

        /// <summary>The credentials' user (domain\user when a domain is given), else the machine's user.</summary>
        internal string UserName
        {
            get
            {
                NetworkCredential credential = credentials == null ? null : credentials.GetCredential(Uri, "Negotiate");
                if (credential == null || string.IsNullOrEmpty(credential.UserName))
                    return Environment.UserName;
                return string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + "\\" + credential.UserName;
            }
        }

        internal static IList<string> CollectionsOf(string serverUrl)
        {
            lock (Collections)
            {
                List<string> names;
                return Collections.TryGetValue(serverUrl, out names) ? names.ToList() : new List<string>();
            }
        }

        /// <summary>Connecting to a project collection records it on its server.</summary>
        public void Authenticate()
        {
            if (this is TfsConfigurationServer)
                return;
            lock (Collections)
            {
                List<string> names;
                if (!Collections.TryGetValue(ServerUrl, out names))
                    Collections[ServerUrl] = names = new List<string>();
                if (!names.Contains(CollectionName, StringComparer.OrdinalIgnoreCase))
                    names.Add(CollectionName);
            }
        }

        /// <summary>
        /// The service of the given type for this connection, made on first request with the
        /// connection; for an interface, by the class of its assembly that implements it.
        /// </summary>
        public object GetService(Type serviceType)
        {
            lock (services)
            {
                object service;
                if (services.TryGetValue(serviceType, out service))
                    return service;
                Type type = serviceType;
                if (type.IsInterface || type.IsAbstract)
                    type = type.Assembly.GetTypes().FirstOrDefault(t => serviceType.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);
                if (type == null)
                    return null;
                service = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
                services[serviceType] = service;
                return service;
            }
        }
    }

    public class TeamFoundationServer : TfsConnection
    {
        public TeamFoundationServer(string url) : base(new Uri(url), null) { }

        public TeamFoundationServer(string url, ICredentials credentials) : base(new Uri(url), credentials) { }
    }

    public class TfsTeamProjectCollection : TfsConnection
    {
        public TfsTeamProjectCollection(Uri uri) : base(uri, null) { }

        public TfsTeamProjectCollection(Uri uri, ICredentials credentials) : base(uri, credentials) { }
    }

    public class TfsConfigurationServer : TfsConnection
    {
        public TfsConfigurationServer(Uri uri) : base(uri, null) { }

        public TfsConfigurationServer(Uri uri, ICredentials credentials) : base(uri, credentials) { }

        public Framework.Client.CatalogNode CatalogNode
        {
            get { return new Framework.Client.CatalogNode(this, null); }
        }
    }
}
