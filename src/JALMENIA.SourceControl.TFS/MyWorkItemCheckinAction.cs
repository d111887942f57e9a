/*
 * Holds the client's Associate check-in action value, parsed by name and case-sensitively from the
 * reflected enum type; Enum.Parse throws if that type has no such member.
 */
using System;
using System.Runtime.Remoting;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyWorkItemCheckinAction
    {
        public readonly Type SelfType;
        public readonly object Self;

        public MyWorkItemCheckinAction(TfsAssemblyKeeper dllKeeper)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkItemCheckinAction);
            Self = Enum.Parse(SelfType, "Associate", false);
        }
    }
}
