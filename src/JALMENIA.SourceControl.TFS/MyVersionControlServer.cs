/*
 * Wraps the run-time-loaded version control server and exposes its history, label, item, workspace
 * and project calls with wrapper arguments and wrapper results. Each call looks up its MethodInfo
 * once, by name and exact parameter types taken from the TfsAssemblyKeeper and the My*Type
 * helpers. It passes each argument's Self object, or null for a null wrapper, and wraps whatever
 * comes back. The constructor subscribes the public VCS_NonFatalError method to the server's
 * NonFatalError event; that handler collects messages in HandledMessage and sets SeverityType.
 * Dispose removes the subscription, and workspace wrappers created here receive this server
 * wrapper too.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JALMENIA.SourceControl.TFS
{
    internal class MyVersionControlServer : IDisposable
    {
        // -----------------------------------------------------------------------------------
        // Type and object

        private readonly TfsAssemblyKeeper _dllKeeper;
        /// <summary>
        /// The raw server object that every call below is invoked on.
        /// </summary>
        public readonly Object Self;
        /// <summary>
        /// Taken from the keeper, so method lookups use the keeper's server type.
        /// </summary>
        public readonly Type SelfType;

        #region methods

        /// <summary>
        /// Each MethodInfo is cached on first use per instance and reused for later calls.
        /// </summary>
        private MethodInfo methodQueryHistory;

        private MethodInfo methodQueryLabels;

        private MethodInfo methodQueryWorkspaces;

        private MethodInfo methodGetItem;

        private MethodInfo methodGetItems;
        /// <summary>
        /// Kept apart from methodGetItems because the two GetItems overloads have different
        /// parameter lists and so need different MethodInfo objects.
        /// </summary>
        private MethodInfo methodGetItemsShort;

        private MethodInfo methodGetAllTeamProjects;

        private MethodInfo methodTryGetWorkspace;

        private MethodInfo methodGetWorkspace;

        private MethodInfo methodCreateWorkspace;

        private MethodInfo methodGetExtendedItems;

        private MethodInfo methodCreateLabel;

        #endregion

        #region properties

        private PropertyInfo propertyAuthenticatedUser;

        #endregion

        #region events

        /// <summary>
        /// Newline-separated messages from NonFatalError events; this class only appends to it.
        /// </summary>
        public string HandledMessage;
        /// <summary>
        /// Kept so that the exact delegate that was added can be removed again later.
        /// </summary>
        private Delegate handlerNonFatalError;
        /// <summary>
        /// The event is resolved once while subscribing and reused when unsubscribing.
        /// </summary>
        private EventInfo eventNonFatalError;

        #endregion

        /// <summary>
        /// Starts as None; each handled event overwrites it, so it holds the severity of the latest
        /// event, not the highest.
        /// </summary>
        public int SeverityType = MySeverityType.None;

        public MyVersionControlServer(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.VersionControlServer);
            Self = self;

            // Subscribing here means that Dispose or RemoveNonFatalErrorHandler has to be called
            // to detach this wrapper from the server's event.
            AddNonFatalErrorHandler();
        }

        public List<MyChangeset> QueryHistory(string sourceFile, MyVersionSpec versionSpec, int deletionId, int recursionType,
             string user, MyVersionSpec versionFrom, MyVersionSpec versionTo, int maxCount, bool includeChanges, bool slotMode)
        {
            if (methodQueryHistory == null)
            {
                // The type list has to match the underlying overload exactly, including the
                // recursion enum type; GetMethod returns null when nothing matches.
                methodQueryHistory = SelfType.GetMethod("QueryHistory",
                    new Type[] {
								 typeof(System.String),
								 _dllKeeper.GetTfsType(WrapperType.VersionSpec),
								 typeof(System.Int32),
								 MyRecursionType.SelfType(_dllKeeper),
								 typeof(System.String),
							     _dllKeeper.GetTfsType(WrapperType.VersionSpec),
								 _dllKeeper.GetTfsType(WrapperType.VersionSpec),
								 typeof(System.Int32),
								 typeof(System.Boolean),
								 typeof(System.Boolean) }
                );
            }

            // Arguments are passed in the same order as the type list, and ints such as
            // recursionType stand in for the enum value.
            var ret = (System.Collections.IEnumerable)methodQueryHistory.Invoke(Self,
                new Object[]{sourceFile,
										 versionSpec == null ? null : versionSpec.Self,
										 deletionId,
										 recursionType,
										 user,
										 versionFrom == null ? null : versionFrom.Self,
										 versionTo == null ? null : versionTo.Self,
										 maxCount,
										 includeChanges,
										 slotMode});
            // Returns a new list on every call, with one changeset wrapper for each element in the
            // order enumerated.
            var r = new List<MyChangeset>();
            foreach (var v in ret)
            {
                r.Add(new MyChangeset(_dllKeeper, v));
            }
            return r;
        }

        public List<MyVersionControlLabel> QueryLabels(string labelName, string labelScope, string owner,
            bool includeItems, string filterItem, MyVersionSpec versionFilterItem, bool includeDownloadInfo)
        {
            if (methodQueryLabels == null)
            {
                // Seven parameters, matched exactly; the sixth is the keeper's version-spec type.
                methodQueryLabels = SelfType.GetMethod("QueryLabels",
                    new Type[] {
								 typeof(System.String),
								 typeof(System.String),
								 typeof(System.String),
								 typeof(System.Boolean),
								 typeof(System.String),
								 _dllKeeper.GetTfsType(WrapperType.VersionSpec),
								 typeof(System.Boolean) }
                );
            }

            var ret = (System.Array)methodQueryLabels.Invoke(Self, new Object[]{
                labelName,
                labelScope,
                owner,
                includeItems,
                filterItem,
                versionFilterItem == null ? null : versionFilterItem.Self,
                includeDownloadInfo});
            var r = new List<MyVersionControlLabel>();

            // Each raw label is wrapped with the constructor that keeps an existing object.
            foreach (var v in ret)
            {
                r.Add(new MyVersionControlLabel(_dllKeeper, v));
            }
            return r;
        }

        public MyWorkspace[] QueryWorkspaces(string workspaceName, string workspaceOwner, string computer)
        {
            if (methodQueryWorkspaces == null)
            {
                methodQueryWorkspaces = SelfType.GetMethod("QueryWorkspaces",
                    new Type[] {
								 typeof(System.String),
								 typeof(System.String),
								 typeof(System.String)}
                );
            }

            // The three strings are passed through unchanged.
            var ret = (System.Array)methodQueryWorkspaces.Invoke(Self, new Object[]{
                    workspaceName,
                    workspaceOwner,
                    computer});
            MyWorkspace[] r = new MyWorkspace[ret.Length];

            int i = 0;
            // Each workspace wrapper also receives this server wrapper.
            foreach (var v in ret)
                r[i++] = new MyWorkspace(_dllKeeper, v, this);

            return r;
        }

        public MyVersionControlItem GetItem(string sourceFile, MyVersionSpec versionSpec)
        {
            if (methodGetItem == null)
            {
                methodGetItem = SelfType.GetMethod("GetItem",
                    new Type[] {
								 typeof(System.String),
								 _dllKeeper.GetTfsType(WrapperType.VersionSpec)}
                );
            }

            var ret = methodGetItem.Invoke(Self, new Object[]{
                    sourceFile,
										 versionSpec == null ? null : versionSpec.Self});

            // Wraps the result without a null check, so a null result gives a wrapper whose Self
            // is null.
            return new MyVersionControlItem(_dllKeeper, ret);
        }

        public MyItemSet GetItems(string sourceFolder, MyVersionSpec versionSpec, int recursionType, int deletedState, int itemType, bool includeDownloadInfo)
        {
            if (methodGetItems == null)
            {
                // The full overload: recursion, deleted-state and item-type enums are matched by
                // their types from the helper classes, and ints are passed for them.
                methodGetItems = SelfType.GetMethod("GetItems",
                    new Type[] {
                 typeof(System.String),
								 _dllKeeper.GetTfsType(WrapperType.VersionSpec),
								 MyRecursionType.SelfType(_dllKeeper),
								 MyDeletedState.SelfType(_dllKeeper),
								 MyItemType.SelfType(_dllKeeper),
								 typeof(System.Boolean)}
                );
            }

            var ret = methodGetItems.Invoke(Self, new Object[]{
                    sourceFolder,
										 versionSpec == null ? null : versionSpec.Self,
										 recursionType,
										 deletedState,
										 itemType,
										 includeDownloadInfo});

            return new MyItemSet(_dllKeeper, ret);
        }

        public MyItemSet GetItems(string sourceFolder, int recursionType)
        {
            if (methodGetItemsShort == null)
            {
                // The two-argument overload, matched by path string and recursion enum type only.
                methodGetItemsShort = SelfType.GetMethod("GetItems",
                    new Type[] {
                 typeof(System.String),
								 MyRecursionType.SelfType(_dllKeeper)}
                );
            }

            var ret = methodGetItemsShort.Invoke(Self, new Object[]{
                    sourceFolder,
										 recursionType});

            return new MyItemSet(_dllKeeper, ret);
        }

        public MyTeamProject[] GetAllTeamProjects(bool refresh)
        {
            if (methodGetAllTeamProjects == null)
            {
                methodGetAllTeamProjects = SelfType.GetMethod("GetAllTeamProjects",
                    new Type[] { typeof(System.Boolean) }
                );
            }

            // The result is cast to object[] so that it can be wrapped without knowing its element
            // type.
            var ret = (object[])methodGetAllTeamProjects.Invoke(Self, new Object[]{
                    refresh});
            MyTeamProject[] r = new MyTeamProject[ret.Length];

            int i = 0;
            foreach (var v in ret)
                r[i++] = new MyTeamProject(_dllKeeper, v);

            return r;
        }

        /// <summary>
        /// Returns null when the underlying call returns null; otherwise it returns a workspace
        /// wrapper tied to this server.
        /// </summary>
        internal MyWorkspace TryGetWorkspace(string localPath)
        {
            if (methodTryGetWorkspace == null)
            {
                methodTryGetWorkspace = SelfType.GetMethod("TryGetWorkspace",
                    new Type[] { typeof(System.String) }
                );
            }

            var ret = methodTryGetWorkspace.Invoke(Self, new Object[]{
                    localPath});
            if (ret != null)
                return new MyWorkspace(_dllKeeper, ret, this);

            return null;
        }

        public MyWorkspace GetWorkspace(string workspaceName, string workspaceOwner)
        {
            if (methodGetWorkspace == null)
            {
                methodGetWorkspace = SelfType.GetMethod("GetWorkspace",
                    new Type[] { typeof(System.String), typeof(System.String) }
                );
            }

            var ret = methodGetWorkspace.Invoke(Self, new Object[]{
                    workspaceName, workspaceOwner});

            // Wrapped without a null check, unlike in TryGetWorkspace.
            return new MyWorkspace(_dllKeeper, ret, this);
        }

        public MyWorkspace CreateWorkspace(string name, string owner)
        {
            if (methodCreateWorkspace == null)
            {
                methodCreateWorkspace = SelfType.GetMethod("CreateWorkspace",
                    new Type[] { typeof(System.String), typeof(System.String) }
                );
            }

            var ret = methodCreateWorkspace.Invoke(Self, new Object[]{
                    name, owner});

            return new MyWorkspace(_dllKeeper, ret, this);
        }

        public MyExtendedItem[] GetExtendedItems(string sourceFile, int deletedState, int itemType)
        {
            if (methodGetExtendedItems == null)
            {
                methodGetExtendedItems = SelfType.GetMethod("GetExtendedItems",
                    new Type[] {
                    typeof(System.String),
									 MyDeletedState.SelfType(_dllKeeper),
									 MyItemType.SelfType(_dllKeeper) }
                );
            }

            // Ints are passed for the deleted-state and item-type enum parameters.
            var ret = (object[])methodGetExtendedItems.Invoke(Self, new Object[]{
                    sourceFile,
										 deletedState,
                                         itemType
            });
            MyExtendedItem[] r = new MyExtendedItem[ret.Length];

            int i = 0;
            foreach (var v in ret)
                r[i++] = new MyExtendedItem(_dllKeeper, v);

            return r;
        }

        public MyLabelResult[] CreateLabel(MyVersionControlLabel vcl, MyLabelItemSpec[] labelItemSpecs, int labelChildOption)
        {
            // A typed array of the label item spec type is built because the parameter is matched
            // by its exact array type; for example, two specs become an array of length 2 that
            // holds their Self objects.
            var array = Array.CreateInstance(_dllKeeper.GetTfsType(WrapperType.LabelItemSpec), labelItemSpecs.Length);
            for (int i = 0; i < labelItemSpecs.Length; i++)
            {
                array.SetValue(labelItemSpecs[i].Self, i);
            }

            // The lookup comes after the array is built because array.GetType() supplies the
            // second parameter type.
            if (methodCreateLabel == null)
            {
                methodCreateLabel = SelfType.GetMethod("CreateLabel",
                    new Type[] { _dllKeeper.GetTfsType(WrapperType.VersionControlLabel),
                        array.GetType(), _dllKeeper.GetTfsType(WrapperType.LabelChildOption) }
                );
            }

            // labelChildOption is the numeric value of the child-option enum, passed in its place.
            var ret = (object[])methodCreateLabel.Invoke(Self, new Object[]{
                    vcl == null ? null : vcl.Self,
                    array,
                    labelChildOption});

            var r = new MyLabelResult[ret.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                r[i] = new MyLabelResult(_dllKeeper, ret[i]);
            }

            return r;
        }


        public string AuthenticatedUser
        {
            get
            {
                if (propertyAuthenticatedUser == null)
                {
                    propertyAuthenticatedUser = SelfType.GetProperty("AuthenticatedUser");
                }
                return (string)propertyAuthenticatedUser.GetValue(Self, null);
            }
        }

        // *** Events ***
        private void AddNonFatalErrorHandler()
        {
            // Found by name with Public | Instance, so VCS_NonFatalError has to stay public,
            // non-static and under that name, or methodInfo is null and CreateDelegate throws.
            MethodInfo methodInfo = GetType().GetMethod("VCS_NonFatalError", BindingFlags.Public | BindingFlags.Instance);
            eventNonFatalError = SelfType.GetEvent("NonFatalError");
            // The delegate is created for the event's own handler type and bound to this instance;
            // the handler's Object and EventArgs parameters let it bind to an event whose
            // arguments derive from EventArgs.
            handlerNonFatalError = Delegate.CreateDelegate(eventNonFatalError.EventHandlerType, this, methodInfo);
            eventNonFatalError.AddEventHandler(Self, handlerNonFatalError);
        }

        public void RemoveNonFatalErrorHandler()
        {
            // Skips removal when no handler has been stored.
            if (handlerNonFatalError != null)
                eventNonFatalError.RemoveEventHandler(Self, handlerNonFatalError);
        }

        /// <summary>
        /// Reads the event arguments through MyExceptionEventArgs and appends one message for this
        /// event.
        /// </summary>
        public void VCS_NonFatalError(Object sender, EventArgs e)
        {
            var args = new MyExceptionEventArgs(_dllKeeper, e);

            var exception = args.Exception;

            // The separator is added only when something is already stored, so the first message
            // has no leading newline.
            if (string.IsNullOrEmpty(HandledMessage) == false)
                HandledMessage += Environment.NewLine;

            // An exception takes precedence: its message is used and severity becomes Error, and
            // Failure is not read in that case.
            if (exception != null)
            {
                HandledMessage += exception.Message;
                SeverityType = MySeverityType.Error;
            }
            else
            {
                var failure = args.Failure;
                if (failure != null)
                {
                    HandledMessage += failure.Message;
                    SeverityType = failure.SeverityType;
                }
            }
        }

        // *** Event: end ***

        public void Dispose()
        {
            RemoveNonFatalErrorHandler();
        }
    }

    /// <summary>
    /// Wraps the arguments of a NonFatalError event, giving either the exception or the failure
    /// that it carries.
    /// </summary>
    internal class MyExceptionEventArgs
    {
        private readonly TfsAssemblyKeeper _dllKeeper;
        public readonly Type SelfType;
        public readonly Object Self;

        public MyExceptionEventArgs(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.ExceptionEventArgs);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyException;

        private PropertyInfo propertyFailure;

        #endregion

        public Exception Exception
        {
            get
            {
                if (propertyException == null)
                {
                    propertyException = SelfType.GetProperty("Exception");
                }
                // Cast to Exception, so a null property value comes back as null.
                return (Exception)propertyException.GetValue(Self, null);
            }
        }

        public MyFailure Failure
        {
            get
            {
                if (propertyFailure == null)
                {
                    propertyFailure = SelfType.GetProperty("Failure");
                }
                var v = propertyFailure.GetValue(Self, null);
                // The failure is wrapped with the same keeper so that its Message and SeverityType
                // can be read.
                return new MyFailure(_dllKeeper, v);
            }
        }
    }
}
