/*
 * Wraps an object of the type given by SelfType and stores it in Self. The object is built by
 * reflection from a server name, with or without credentials.
 */
namespace JALMENIA.SourceControl.TFS
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Reflection;

    internal class MyTeamFoundationServer : MyTfsConnection
    {
        protected override WrapperType Wrapper
        {
            get
            {
                return WrapperType.TeamFoundationServer;
            }
        }

        public MyTeamFoundationServer(TfsAssemblyKeeper dllKeeper, string name)
            : base(dllKeeper)
        {
            // Looks up the constructor that takes a single string. If SelfType has none, info is
            // null and Invoke throws a NullReferenceException.
            ConstructorInfo info = SelfType.GetConstructor(new Type[] { typeof(string) });
            Self = info.Invoke(BindingFlags.Default, null, new object[] { name },
                CultureInfo.InvariantCulture);
        }

        public MyTeamFoundationServer(TfsAssemblyKeeper dllKeeper, string name, string userName,
            string password, string domain)
            : base(dllKeeper)
        {
            UserCredential credential = new UserCredential(userName, password, domain);

            // Selects the constructor whose second parameter is ICredentials, and passes the
            // UserCredential as that argument.
            ConstructorInfo info = SelfType.GetConstructor(new Type[] { typeof(string), typeof(ICredentials) });
            Self = info.Invoke(BindingFlags.Default, null, new object[] { name, credential },
                CultureInfo.InvariantCulture);
        }
    }
}
