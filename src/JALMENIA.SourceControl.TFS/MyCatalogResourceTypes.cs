/*
 * Holds a fixed resource-type identifier of the kind MyCatalogNode.QueryChildren takes as a
 * filter.
 */
using System;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal static class MyCatalogResourceTypes
    {
        internal static readonly Guid ProjectCollection = new Guid("26338d9e-d437-44aa-91f2-55880a328b54");
    }
}
