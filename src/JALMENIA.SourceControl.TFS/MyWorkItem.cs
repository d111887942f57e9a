/*
 * Wraps a work item object by reference; MyWorkItemCheckinInfo passes its Self on when it pairs
 * the item with a check-in action.
 */
using System;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyWorkItem
    {
        public readonly Type SelfType;
        public readonly object Self;

        public MyWorkItem(TfsAssemblyKeeper dllKeeper, object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkItem);
            Self = self;
        }
    }
}
