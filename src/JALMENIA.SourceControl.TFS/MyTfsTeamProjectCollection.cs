/*
 * Creates a team project collection object from the client assemblies by reflection, using default
 * or explicit credentials; its Self is what MyWorkItemStore passes to the work item store
 * constructor.
 */
using System;
using System.Reflection;
using System.Globalization;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyTfsTeamProjectCollection : MyTfsConnection
    {
        protected override WrapperType Wrapper
        {
            get
            {
                return WrapperType.TfsTeamProjectCollection;
            }
        }

        public MyTfsTeamProjectCollection(TfsAssemblyKeeper dllKeeper, string name)
            : base(dllKeeper)
        {
            // SelfType is already set here, because the base constructor reads the Wrapper
            // override first.
            var constructor = SelfType.GetConstructor(new Type[] { typeof(Uri) });
            Self = constructor
                .Invoke(BindingFlags.Default, null, new object[] { new Uri(name) }, CultureInfo.InvariantCulture);
        }

        public MyTfsTeamProjectCollection(TfsAssemblyKeeper dllKeeper, string name, string userName, string password, string domain)
            : base(dllKeeper)
        {
            // A null or empty domain makes UserCredential hand out a credential without a domain.
            UserCredential userCred = new UserCredential(userName, password, domain);
            var constructor = SelfType.GetConstructor(new Type[] { typeof(Uri), typeof(System.Net.ICredentials) });
            Self = constructor
                .Invoke(BindingFlags.Default, null, new object[] { new Uri(name), userCred }, CultureInfo.InvariantCulture);
        }
    }
}
