// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.Common: the catalog query
// options, with the values the TFS part passes as ints.
using System;

namespace Microsoft.TeamFoundation.Framework.Common
{
    [Flags]
    public enum CatalogQueryOptions
    {
        None = 0,
        ExpandDependencies = 1,
        IncludeParents = 2
    }
}
