/*
 * Pairs a work item with a check-in action in the client's check-in info type, either by wrapping
 * an existing object or by building a new one through reflection.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Runtime.Remoting;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyWorkItemCheckinInfo
    {
        public readonly Type SelfType;
        public readonly object Self;

        public MyWorkItemCheckinInfo(TfsAssemblyKeeper dllKeeper, object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkItemCheckinInfo);
            Self = self;
        }

        public MyWorkItemCheckinInfo(TfsAssemblyKeeper dllKeeper, MyWorkItem workItem, MyWorkItemCheckinAction checkinAction)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkItemCheckinInfo);

            // The constructor is matched on the client's own WorkItem and WorkItemCheckinAction
            // types; a null wrapper is passed through as a null argument.
            var constructor = SelfType.GetConstructor(new Type[] { dllKeeper.GetTfsType(WrapperType.WorkItem), dllKeeper.GetTfsType(WrapperType.WorkItemCheckinAction) });
            Self = constructor
                .Invoke(BindingFlags.Default, null, new object[] { workItem != null ? workItem.Self : null, checkinAction != null ? checkinAction.Self : null }, CultureInfo.InvariantCulture);
        }
    }
}
