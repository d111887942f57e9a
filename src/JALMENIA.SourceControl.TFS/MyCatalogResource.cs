/*
 * Wraps a catalog resource object so that callers can read its display name by reflection, with
 * the property lookup cached per instance.
 */
using System;
using System.Reflection;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyCatalogResource
    {
        protected readonly TfsAssemblyKeeper _dllKeeper;
        public readonly object Self;
        public readonly Type SelfType;

        private PropertyInfo propertyDisplayName;

        public MyCatalogResource(TfsAssemblyKeeper dllKeeper, object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.CatalogResource);
            Self = self;
        }

        #region Properties

        public string DisplayName
        {
            get
            {
                if (propertyDisplayName == null)
                {
                    propertyDisplayName = SelfType.GetProperty("DisplayName");
                }
                // The value is cast straight to string, so a null value comes back as null rather
                // than as an empty string.
                return (string)propertyDisplayName.GetValue(Self, null);
            }
        }
        #endregion

    }
}
