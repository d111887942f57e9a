/*
 * Wraps a catalog node object that is held only as object and reached by reflection. Resource and
 * QueryChildren each cache their reflected member on first use, invoke it on Self, and wrap the
 * returned objects in new wrappers that share the same TfsAssemblyKeeper. A caller can therefore
 * walk the catalog tree one node at a time.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using JALMENIA.SourceControl.TFS;
using System.Collections;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyCatalogNode
    {
        protected readonly TfsAssemblyKeeper _dllKeeper;
        public readonly object Self;
        public readonly Type SelfType;

        private PropertyInfo propertyResource;
        private MethodInfo methodQueryChildren;

        public MyCatalogNode(TfsAssemblyKeeper dllKeeper, object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.CatalogNode);
            Self = self;
        }

        #region Properties

        public MyCatalogResource Resource
        {
            get
            {
                if (propertyResource == null)
                {
                    propertyResource = SelfType.GetProperty("Resource");
                }
                var result = propertyResource.GetValue(Self, null);
                return new MyCatalogResource(_dllKeeper, result);
            }
        }
        #endregion

        #region Methods
        public List<MyCatalogNode> QueryChildren(IEnumerable<Guid> resourceTypeFilters, bool recurse,
            int queryOptions)
        {
            if (methodQueryChildren == null)
            {
                // The overload is chosen by exact parameter types; the third type is resolved as
                // the CatalogQueryOptions type of the loaded assemblies.
                methodQueryChildren = SelfType.GetMethod("QueryChildren",
                    new Type[] { typeof(IEnumerable<Guid>), typeof(Boolean), MyCatalogQueryOptions.SelfType(_dllKeeper) });
            }
            // The result is enumerated as an untyped IEnumerable, so any collection the client
            // returns works; an empty one gives an empty list.
            var children = (IEnumerable)methodQueryChildren.Invoke(Self, new object[] { resourceTypeFilters, recurse, queryOptions });
            var result = new List<MyCatalogNode>();
            foreach (var item in children)
            {
                result.Add(new MyCatalogNode(_dllKeeper, item));
            }
            return result;
        }
        #endregion
    }
}
