/*
 * Builds the client's check-in parameters object from wrapped pending changes and a comment, or
 * wraps an existing object, and exposes its NoAutoResolve flag. The pending changes are unwrapped
 * into an array typed with the client's PendingChange type. The reflected constructor therefore
 * receives client objects, not wrappers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyWorkspaceCheckInParameters
    {
        public readonly Type SelfType;
        public readonly object Self;
        readonly TfsAssemblyKeeper _dllKeeper;

        public MyWorkspaceCheckInParameters(TfsAssemblyKeeper dllKeeper, object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkspaceCheckInParameters);
            Self = self;
        }

        public MyWorkspaceCheckInParameters(TfsAssemblyKeeper dllKeeper, MyPendingChange[] changes, string comment)
        {
            _dllKeeper = dllKeeper;

            SelfType = _dllKeeper.GetTfsType(WrapperType.WorkspaceCheckInParameters);

            // changes must not be null; its Length sizes the array, so three wrappers give a
            // three-slot array that the loop below fills.
            Array array = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.PendingChange), changes.Length);

            var constructedListType = typeof(List<>).MakeGenericType(_dllKeeper.GetTfsType(WrapperType.PendingChange));

            for (int i = 0; i < changes.Length; i++)
            {
                // SetValue checks each element against the array's element type, so a Self of
                // another type throws here.
                array.SetValue(changes[i].Self, i);
            }

            // The constructor is looked up with a list of the client's PendingChange type, which the
            // typed array passed to it also is; if none matches, GetConstructor returns null and the
            // Invoke below throws.
            var constructor = SelfType.GetConstructor(new Type[] { constructedListType, typeof(string) });

            Self = constructor
                .Invoke(BindingFlags.Default, null, new object[] { array, comment }, CultureInfo.InvariantCulture);

        }

        private PropertyInfo propertyNoAutoResolve;

        public bool NoAutoResolve
        {
            get
            {
                // The getter and the setter share this cached PropertyInfo, so whichever runs
                // first does the lookup.
                if (propertyNoAutoResolve == null)
                {
                    propertyNoAutoResolve = SelfType.GetProperty("NoAutoResolve");
                }
                return (bool)propertyNoAutoResolve.GetValue(Self, null);
            }
            set
            {
                if (propertyNoAutoResolve == null)
                {
                    propertyNoAutoResolve = SelfType.GetProperty("NoAutoResolve");
                }
                propertyNoAutoResolve.SetValue(Self, value, null);
            }
        }
    }
}
