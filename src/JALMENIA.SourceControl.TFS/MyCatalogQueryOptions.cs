/*
 * Exposes the client's CatalogQueryOptions type and fixed integer option values that callers pass
 * to MyCatalogNode.QueryChildren as its queryOptions argument.
 */
using System;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal static class MyCatalogQueryOptions
    {
        /// <summary>
        /// The type is resolved through the keeper on every call, because this class holds no
        /// state.
        /// </summary>
        public static Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            return dllKeeper.GetTfsType(WrapperType.CatalogQueryOptions);
        }

        public static int None
        {
            get
            {
                return 0;
            }
        }

        public static int ExpandDependencies
        {
            get
            {
                return 1;
            }
        }

        public static int IncludeParents
        {
            get
            {
                return 2;
            }
        }

    }
}
