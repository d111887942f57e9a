/*
 * Creates a configuration server object from the client assemblies by reflection, using either
 * default or explicit credentials, and gives access to its root catalog node. The base constructor
 * resolves SelfType from the Wrapper override before these constructors run. Both constructors can
 * therefore look up the reflected constructor straight away.
 */
using System;
using System.Reflection;
using System.Globalization;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{

    internal class MyTfsConfigurationServer : MyTfsConnection
    {
        protected override WrapperType Wrapper
        {
            get
            {
                return WrapperType.TfsConfigurationServer;
            }
        }

        PropertyInfo propertyCatalogNode;

        public MyTfsConfigurationServer(TfsAssemblyKeeper dllKeeper, string name)
            : base(dllKeeper)
        {
            // name must be an absolute URI string; new Uri throws on a malformed one before the
            // client object is built.
            var constructor = SelfType.GetConstructor(new Type[] { typeof(Uri) });
            Self = constructor
                .Invoke(BindingFlags.Default, null, new object[] { new Uri(name) }, CultureInfo.InvariantCulture);
        }

        public MyTfsConfigurationServer(TfsAssemblyKeeper dllKeeper, string name, string userName, string password, string domain)
            : base(dllKeeper)
        {
            UserCredential userCred = new UserCredential(userName, password, domain);
            // UserCredential is passed where the client constructor expects ICredentials.
            var constructor = SelfType.GetConstructor(new Type[] { typeof(Uri), typeof(System.Net.ICredentials) });
            Self = constructor
                .Invoke(BindingFlags.Default, null, new object[] { new Uri(name), userCred }, CultureInfo.InvariantCulture);
        }


        #region Properties

        public MyCatalogNode CatalogNode
        {
            get
            {
                if (propertyCatalogNode == null)
                {
                    propertyCatalogNode = SelfType.GetProperty("CatalogNode");
                }
                var result = propertyCatalogNode.GetValue(Self, null);
                return new MyCatalogNode(_dllKeeper, result);
            }
        }
        #endregion
    }
}
