/*
 * Wraps a build server object from the loaded TFS client assemblies and reads its version string
 * by reflection; that string is what MyTfsConnection.DetectServerVersion maps to a TfsVersion.
 */
using System;
using System.Reflection;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyBuildServer
    {
        public readonly object Self;
        public readonly Type SelfType;

        public MyBuildServer(TfsAssemblyKeeper dllKeeper, object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.BuildServer);
            Self = self;
        }

        #region Properties

        private PropertyInfo propertyVersion;

        public string Version
        {
            get
            {
                // The PropertyInfo is looked up on first read and kept per instance, so each new
                // wrapper does the lookup once.
                if (propertyVersion == null)
                {
                    propertyVersion = SelfType.GetProperty("BuildServerVersion");
                }
                var result = propertyVersion.GetValue(Self, null);
                return result != null ? result.ToString() : string.Empty;            
            }
        }

        #endregion

    }
}
