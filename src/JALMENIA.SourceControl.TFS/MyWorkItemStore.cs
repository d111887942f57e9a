/*
 * Wraps the client's work item store and fetches work items by id. The store is either an existing
 * object or one built by reflection from a team project collection or a team foundation server
 * wrapper. Each constructor resolves SelfType itself, and GetWorkItem caches its reflected method
 * per instance after the first call.
 */
using System;
using System.Reflection;
using System.Globalization;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyWorkItemStore
    {
        public readonly Type SelfType;
        public readonly object Self;
        readonly TfsAssemblyKeeper _dllKeeper;

        MethodInfo methodGetWorkItem;

        public MyWorkItemStore(TfsAssemblyKeeper dllKeeper, object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkItemStore);
            Self = self;
        }

        public MyWorkItemStore(TfsAssemblyKeeper dllKeeper, MyTfsTeamProjectCollection teamProjectCollection)
        {
            _dllKeeper = dllKeeper;
            SelfType = _dllKeeper.GetTfsType(WrapperType.WorkItemStore);

            // The constructor overload is chosen by the collection type resolved from the loaded
            // assemblies; a null wrapper becomes a null argument.
            var constructor = SelfType.GetConstructor(new Type[] {dllKeeper.GetTfsType(WrapperType.TfsTeamProjectCollection)});
            Self = constructor
                .Invoke( BindingFlags.Default, null, new object[] { teamProjectCollection != null ? teamProjectCollection.Self : null }, CultureInfo.InvariantCulture);
        }

        public MyWorkItemStore(TfsAssemblyKeeper dllKeeper, MyTeamFoundationServer teamFoundationServer)
        {
            _dllKeeper = dllKeeper;
            SelfType = _dllKeeper.GetTfsType(WrapperType.WorkItemStore);

            var constructor = SelfType.GetConstructor(new Type[] { dllKeeper.GetTfsType(WrapperType.TeamFoundationServer) });
            Self = constructor
                .Invoke( BindingFlags.Default, null, new object[] { teamFoundationServer != null ? teamFoundationServer.Self : null }, CultureInfo.InvariantCulture);
        }


        public MyWorkItem GetWorkItem(int id)
        {
            if (methodGetWorkItem == null)
            {
                methodGetWorkItem = SelfType.GetMethod("GetWorkItem", new Type[] { typeof(int) });
            }
            // Whatever the store returns is wrapped as it is; an exception thrown inside the store
            // reaches the caller wrapped in a TargetInvocationException.
            return new MyWorkItem(_dllKeeper, methodGetWorkItem.Invoke(Self, new object[] { id }));
        }
    }
}
