/*
 * Provides the shared base for reflection wrappers around TFS connection objects. BaseWrapper
 * resolves the wrapped type once in its constructor, from the Wrapper value a subclass supplies,
 * and the subclass then creates Self. MyTfsConnection adds authentication, service lookup and
 * server version detection on top of that Self. GetBuildServer and GetVersionControlServer share
 * one cached GetService lookup, so whichever runs first fills it for the other.
 */
using System;
using System.Reflection;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class BaseWrapper
    {
        protected readonly TfsAssemblyKeeper _dllKeeper;

        protected readonly Type SelfType;

        /// <summary>
        /// The base constructor reads this before a subclass constructor body runs, so an override
        /// must return a constant and must not depend on instance fields; a class that does not
        /// override it throws during construction.
        /// </summary>
        protected virtual WrapperType Wrapper
        {
            get { throw new NotImplementedException(); }
        }

        public object Self
        {
            get;
            protected set;
        }

        public BaseWrapper(TfsAssemblyKeeper dllKeeper)
        {
            _dllKeeper = dllKeeper;

            SelfType = _dllKeeper.GetTfsType(Wrapper);

        }
    }

	internal abstract class MyTfsConnection : BaseWrapper
    {
        MethodInfo methodAuthenticate;
        protected MethodInfo methodGetService;

        public MyTfsConnection(TfsAssemblyKeeper dllKeeper):base(dllKeeper)
        {
            
        }

        public TfsVersion DetectServerVersion()
        {
            TfsVersion version = TfsVersion.Unknown;
            try
            {
                //get build server
                var buildServer = GetBuildServer();
                // The version string is upper-cased first, so "v3" becomes "V3" and maps to
                // Tfs2012; an empty or unlisted value skips the switch and reaches the return
                // after it.
                switch (buildServer.Version.ToUpper())
                {
                    case "V5":
                        //tfs 2015
                        return TfsVersion.Tfs2015;
                    case "V1":
                        //tfs 2008
                        return TfsVersion.Tfs2008;
                    case "V2":
                        //tfs 2010
                        return TfsVersion.Tfs2010;
                    case "V3":
                        //tfs 2012
                        return TfsVersion.Tfs2012;
                    case "V4":
                        //tfs 2013
                        return TfsVersion.Tfs2013;
                }
                return TfsVersion.Tfs2015;
            }
            catch (TargetInvocationException exception)
            {
                // A TargetInvocationException whose inner message lacks this prefix falls through
                // to the final return of Unknown; any other exception is caught by the block
                // below.
                if (exception.InnerException != null &&
                    exception.InnerException.Message.StartsWith("TF214015:"))
                {
                    //detection of Tfs 2005
                    return TfsVersion.Tfs2005;
                }
            }
            catch (Exception)
            {
                return TfsVersion.Unknown;
            }            
            return version;
        }

        private MyBuildServer GetBuildServer()
        {
            if (methodGetService == null)
            {
                methodGetService = SelfType.GetMethod("GetService", new Type[] { typeof(Type) });
            }
            // The service type is resolved from the loaded assemblies and passed as the Type
            // argument of GetService.
            var result = methodGetService.Invoke(Self, new object[] { _dllKeeper.GetTfsType(WrapperType.BuildServer) });

            return new MyBuildServer(_dllKeeper, result);
        }

        #region Methods

        public void Authenticate()
        {
            if (methodAuthenticate == null)
            {
                methodAuthenticate = SelfType.GetMethod("Authenticate", Type.EmptyTypes);
            }
            methodAuthenticate.Invoke(Self, null);
        }

        public MyVersionControlServer GetVersionControlServer()
        {
            if (methodGetService == null)
            {
                methodGetService = SelfType.GetMethod("GetService", new Type[] { typeof(Type) });
            }
            var result = methodGetService.Invoke(Self, new object[] { _dllKeeper.GetTfsType(WrapperType.VersionControlServer) });
            if (result == null)
                return null;
            return new MyVersionControlServer(_dllKeeper, result);
        }

        #endregion
    }
}
