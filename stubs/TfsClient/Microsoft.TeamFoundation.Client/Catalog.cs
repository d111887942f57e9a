// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.Client: the catalog of a
// configuration server, whose children are the project collections connections recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Framework.Common;

namespace Microsoft.TeamFoundation.Framework.Client
{
    public class CatalogNode
    {
        static readonly Guid ProjectCollectionType = new Guid("26338d9e-d437-44aa-91f2-55880a328b54");

        readonly TfsConfigurationServer server;

        internal CatalogNode(TfsConfigurationServer server, CatalogResource resource)
        {
            this.server = server;
            Resource = resource;
        }

        public CatalogResource Resource { get; private set; }

        public CatalogNode[] QueryChildren(IEnumerable<Guid> resourceTypeFilters, bool recurse, CatalogQueryOptions queryOptions)
        {
            // The recurse flag and query options are ignored, and only the root node has children:
            // the collections this process authenticated to, not the server's catalog.
            if (Resource != null || (resourceTypeFilters.Any() && !resourceTypeFilters.Contains(ProjectCollectionType)))
                return new CatalogNode[0];
            return TfsConnection.CollectionsOf(server.ServerUrl)
                .Select(name => new CatalogNode(server, new CatalogResource(name))).ToArray();
        }
    }

    public class CatalogResource
    {
        internal CatalogResource(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }
    }
}
