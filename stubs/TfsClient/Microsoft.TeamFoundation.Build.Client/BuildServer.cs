// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.Build.Client: the build
// service, asked only for its version, which is that of a 2013 server.
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.Build.Client
{
    public interface IBuildServer
    {
        string BuildServerVersion { get; }
    }

    internal class BuildServer : IBuildServer
    {
        public BuildServer(TfsConnection connection) { }

        public string BuildServerVersion
        {
            get { return "V4"; }
        }
    }
}
