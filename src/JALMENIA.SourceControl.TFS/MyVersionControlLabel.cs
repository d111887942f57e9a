/*
 * Wraps objects from a version-control assembly that is loaded at run time, so the rest of the
 * program can read and build them without a compile-time reference to it. Each wrapper keeps the
 * raw object in Self and gets its Type from the shared TfsAssemblyKeeper. Members are resolved by
 * name through reflection on first use, and the PropertyInfo or MethodInfo is cached in an
 * instance field. Getters that return collections or nested objects wrap each raw result in
 * another wrapper and pass the same keeper along. Constructors that take wrapper arguments hand
 * their Self objects to the real constructor, turning a null wrapper into a null argument.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace JALMENIA.SourceControl.TFS
{
    /// <summary>
    /// Label wrapper, either around a label object that a query returned or around a new one built
    /// from a server wrapper and four strings.
    /// </summary>
    internal class MyVersionControlLabel
    {
        /// <summary>
        /// Kept so that Items can wrap each returned item with the same keeper.
        /// </summary>
        private TfsAssemblyKeeper _dllKeeper;
        /// <summary>
        /// Resolved from the keeper rather than from Self.GetType(), so property lookups go against
        /// the keeper's label type.
        /// </summary>
        public readonly Type SelfType;
        public readonly Object Self;

        public MyVersionControlLabel(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.VersionControlLabel);
            Self = self;
        }

        public MyVersionControlLabel(TfsAssemblyKeeper dllKeeper, MyVersionControlServer sourceControl, String name,
            String ownerName, String scope, String comment)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.VersionControlLabel);

            // The first parameter type is the runtime type of the server object inside
            // sourceControl, so only a constructor declared with exactly that type matches; the
            // other four strings are matched by position.
            ConstructorInfo constructor = SelfType.GetConstructor(new Type[]{
                sourceControl.Self.GetType(), typeof(String), typeof(String), typeof(String), typeof(String)});
            // Arguments follow the order of the type list above: the raw server object, not its
            // wrapper, and then name, owner, scope and comment.
            Self = constructor.Invoke(BindingFlags.Default, null,
                new object[] { sourceControl.Self, name, ownerName, scope, comment }, CultureInfo.InvariantCulture);
        }

        #region properties

        /// <summary>
        /// Cached per instance on the first read of Items, so a newly created wrapper for the same
        /// label looks the property up again.
        /// </summary>
        private PropertyInfo propertyItems;

        /// <summary>
        /// Builds a new wrapper array on every read, with the same length and order as the
        /// underlying array; for example, a label holding three items yields three
        /// MyVersionControlItem objects that share this label's keeper.
        /// </summary>
        public MyVersionControlItem[] Items
        {
            get
            {
                if (propertyItems == null)
                {
                    propertyItems = SelfType.GetProperty("Items");
                }
                // Cast to the non-generic Array so that this code does not need the element type
                // of the underlying array.
                var ret = (Array)propertyItems.GetValue(Self, null);
                MyVersionControlItem[] r = new MyVersionControlItem[ret.Length];

                int i = 0;
                foreach (Object v in ret)
                    r[i++] = new MyVersionControlItem(_dllKeeper, v);

                return r;
            }
        }

        private PropertyInfo propertyName;

        public string Name
        {
            get
            {
                if (propertyName == null)
                {
                    propertyName = SelfType.GetProperty("Name");
                }
                // The value is cast, not converted, so the underlying property has to return a
                // string or null.
                return (string)propertyName.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyOwnerName;

        public string OwnerName
        {
            get
            {
                if (propertyOwnerName == null)
                {
                    propertyOwnerName = SelfType.GetProperty("OwnerName");
                }
                return (string)propertyOwnerName.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyComment;

        public string Comment
        {
            get
            {
                if (propertyComment == null)
                {
                    propertyComment = SelfType.GetProperty("Comment");
                }
                return (string)propertyComment.GetValue(Self, null);
            }
        }
        #endregion
    }

    /// <summary>
    /// Item wrapper: ChangesetId comes back as text, while DeletionId and ItemType come back as
    /// int.
    /// </summary>
    internal class MyVersionControlItem
    {
        /// <summary>
        /// Private here, unlike in most of the other wrappers, so callers can reach only Self.
        /// </summary>
        private readonly Type SelfType;
        public readonly Object Self;

        public MyVersionControlItem(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.Item);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyChangesetId;

        public string ChangesetId
        {
            get
            {
                if (propertyChangesetId == null)
                {
                    propertyChangesetId = SelfType.GetProperty("ChangesetId");
                }
                // ToString turns whatever value the property holds into text; for example, a
                // changeset number 1234 becomes "1234".
                return propertyChangesetId.GetValue(Self, null).ToString();
            }
        }

        private PropertyInfo propertyDeletionId;

        public int DeletionId
        {
            get
            {
                if (propertyDeletionId == null)
                {
                    propertyDeletionId = SelfType.GetProperty("DeletionId");
                }
                // Unboxing cast, which succeeds only when the boxed value is an int.
                return (int)propertyDeletionId.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyItemType;

        public int ItemType
        {
            get
            {
                if (propertyItemType == null)
                {
                    propertyItemType = SelfType.GetProperty("ItemType");
                }
                // Unboxed directly to int, so callers receive the numeric value of the item type.
                return (int)propertyItemType.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyServerItem;

        public string ServerItem
        {
            get
            {
                if (propertyServerItem == null)
                {
                    propertyServerItem = SelfType.GetProperty("ServerItem");
                }
                return (string)propertyServerItem.GetValue(Self, null);
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Cached after the first call; the lookup is done per wrapper instance.
        /// </summary>
        private MethodInfo methodDownloadFile;

        internal void DownloadFile(string localPath)
        {
            if (methodDownloadFile == null)
            {
                // Looked up with a single string parameter, so only the one-argument overload
                // matches.
                methodDownloadFile = SelfType.GetMethod("DownloadFile",
                    new Type[] { typeof(String) }
                );
            }

            // Downloads this item to localPath; the call returns nothing to the caller.
            methodDownloadFile.Invoke(Self, new Object[]{
										 localPath});
        }
        #endregion
    }

    /// <summary>
    /// Changeset wrapper; its Changes getter wraps each change with the same keeper.
    /// </summary>
    internal class MyChangeset
    {
        private readonly TfsAssemblyKeeper _dllKeeper;
        private Type SelfType;
        public readonly Object Self;

        public MyChangeset(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.Changeset);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyChanges;

        /// <summary>
        /// Each read enumerates the underlying collection again and returns a new list, so changes
        /// to the returned list do not reach the changeset.
        /// </summary>
        public System.Collections.Generic.List<MyChange> Changes
        {
            get
            {
                if (propertyChanges == null)
                {
                    propertyChanges = SelfType.GetProperty("Changes");
                }
                // Read as IEnumerable rather than as an array, so any sequence type from the
                // underlying property can be walked.
                var ret = (System.Collections.IEnumerable)propertyChanges.GetValue(Self, null);
                var r = new System.Collections.Generic.List<MyChange>();

                foreach (Object v in ret)
                {
                    r.Add(new MyChange(_dllKeeper, v));
                }
                return r;
            }
        }


        private PropertyInfo propertyChangesetId;

        public int ChangesetId
        {
            get
            {
                if (propertyChangesetId == null)
                {
                    propertyChangesetId = SelfType.GetProperty("ChangesetId");
                }
                // Unboxed to int, unlike the item wrapper's ChangesetId, which converts the value
                // to text.
                return (int)propertyChangesetId.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyOwner;

        public string Owner
        {
            get
            {
                if (propertyOwner == null)
                {
                    propertyOwner = SelfType.GetProperty("Owner");
                }
                return (string)propertyOwner.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyCreationDate;

        public DateTime CreationDate
        {
            get
            {
                if (propertyCreationDate == null)
                {
                    propertyCreationDate = SelfType.GetProperty("CreationDate");
                }

                // Unboxed to DateTime as-is, so the result carries whatever Kind the underlying
                // value has.
                return (DateTime)propertyCreationDate.GetValue(Self, null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Change wrapper, giving access to the changed item and a readable form of the change-type
    /// flags.
    /// </summary>
    internal class MyChange
    {
        private readonly TfsAssemblyKeeper _dllKeeper;
        public readonly Type SelfType;
        public readonly Object Self;

        public MyChange(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.Change);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyItem;

        /// <summary>
        /// Wraps whatever the property returns, so a null underlying item still gives a wrapper
        /// whose Self is null.
        /// </summary>
        public MyVersionControlItem Item
        {
            get
            {
                if (propertyItem == null)
                {
                    propertyItem = SelfType.GetProperty("Item");
                }
                var item = propertyItem.GetValue(Self, null);
                return new MyVersionControlItem(_dllKeeper, item);
            }
        }


        private PropertyInfo propertyChangeType;

        /// <summary>
        /// Turns the flag value into names joined with " | ", testing Lock, Merge, Branch,
        /// Undelete, Delete, Rename, Encoding, Edit and Add in that order.
        /// </summary>
        public string ChangeType
        {
            get
            {
                MyChangeType.SelfType(_dllKeeper);

                if (propertyChangeType == null)
                {
                    propertyChangeType = SelfType.GetProperty("ChangeType");
                }

                // The flags are read as a plain int so that they can be tested against the
                // MyChangeType constants.
                int p = (int)propertyChangeType.GetValue(Self, null);
                string result = string.Empty;
                // Each matching name goes in front of the text built so far, and its value is
                // subtracted from p, so the names come out in the reverse of the testing order;
                // for example, with Lock and Edit set the text is "Lock" after this test and "Edit
                // | Lock" after the Edit test.
                if ((p & MyChangeType.Lock) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Lock" : "Lock | " + result;
                    p -= MyChangeType.Lock;
                }

                if ((p & MyChangeType.Merge) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Merge" : "Merge | " + result;
                    p -= MyChangeType.Merge;
                }

                if ((p & MyChangeType.Branch) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Branch" : "Branch | " + result;
                    p -= MyChangeType.Branch;
                }

                if ((p & MyChangeType.Undelete) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Undelete" : "Undelete | " + result;
                    p -= MyChangeType.Undelete;
                }
                if ((p & MyChangeType.Delete) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Delete" : "Delete | " + result;
                    p -= MyChangeType.Delete;
                }

                if ((p & MyChangeType.Rename) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Rename" : "Rename | " + result;
                    p -= MyChangeType.Rename;
                }

                if ((p & MyChangeType.Encoding) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Encoding" : "Encoding | " + result;
                    p -= MyChangeType.Encoding;
                }

                if ((p & MyChangeType.Edit) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Edit" : "Edit | " + result;
                    p -= MyChangeType.Edit;
                }

                // Add is the last test, so p is not reduced after it; bits that none of the tests
                // match add nothing, and a value with none of them set gives an empty string.
                if ((p & MyChangeType.Add) != 0)
                {
                    result = String.IsNullOrEmpty(result) ? "Add" : "Add | " + result;
                }

                return result;
            }
        }

        #endregion
    }

    /// <summary>
    /// Version-spec wrapper that holds only Self; instances come from the static factories below or
    /// from callers that already have a raw spec.
    /// </summary>
    internal class MyVersionSpec
    {
        public readonly Object Self;

        public MyVersionSpec(Object self)
        {
            Self = self;
        }

        #region static
        /// <summary>
        /// Reads the static Latest property, so no target object is passed to GetValue.
        /// </summary>
        public static MyVersionSpec Latest(TfsAssemblyKeeper dllKeeper)
        {
            var type = dllKeeper.GetTfsType(WrapperType.VersionSpec);
            PropertyInfo propertyLatest = type.GetProperty("Latest");
            return new MyVersionSpec(propertyLatest.GetValue(null, null));
        }

        /// <summary>
        /// Calls the static two-string ParseSingleSpec, passing the spec text and then the user
        /// name, and wraps the parsed result.
        /// </summary>
        public static MyVersionSpec ParseSingleSpec(TfsAssemblyKeeper dllKeeper, string versionSpec, string user)
        {
            var type = dllKeeper.GetTfsType(WrapperType.VersionSpec);
            var methodParseSingleSpec = type.GetMethod("ParseSingleSpec",
                new Type[] { typeof(System.String), typeof(System.String) }
            );
            return new MyVersionSpec(methodParseSingleSpec.Invoke(null, new object[] { versionSpec, user }));
        }
        #endregion
    }

    /// <summary>
    /// Team project wrapper exposing only the project's server path.
    /// </summary>
    internal class MyTeamProject
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyTeamProject(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.TeamProject);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyServerItem;

        public string ServerItem
        {
            get
            {
                if (propertyServerItem == null)
                {
                    propertyServerItem = SelfType.GetProperty("ServerItem");
                }
                return (string)propertyServerItem.GetValue(Self, null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Item-set wrapper; Items is rebuilt on every read in the same way as the label's Items.
    /// </summary>
    internal class MyItemSet
    {
        private readonly TfsAssemblyKeeper _dllKeeper;
        public readonly Type SelfType;
        public readonly Object Self;

        public MyItemSet(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.ItemSet);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyItems;

        /// <summary>
        /// Builds a new array of wrappers with the same length and order as the underlying one; an
        /// empty set gives an empty array.
        /// </summary>
        public MyVersionControlItem[] Items
        {
            get
            {
                if (propertyItems == null)
                {
                    propertyItems = SelfType.GetProperty("Items");
                }
                var ret = (Array)propertyItems.GetValue(Self, null);
                MyVersionControlItem[] r = new MyVersionControlItem[ret.Length];

                int i = 0;
                foreach (var v in ret)
                    r[i++] = new MyVersionControlItem(_dllKeeper, v);

                return r;
            }
        }
        #endregion
    }

    /// <summary>
    /// Extended-item wrapper; ChangeType is returned as the raw int, not as names as in MyChange.
    /// </summary>
    internal class MyExtendedItem
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyExtendedItem(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.ExtendedItem);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyChangeType;

        public int ChangeType
        {
            get
            {
                if (propertyChangeType == null)
                {
                    propertyChangeType = SelfType.GetProperty("ChangeType");
                }

                return (int)propertyChangeType.GetValue(Self, null);
            }
        }

        private PropertyInfo propertyHasOtherPendingChange;

        public bool HasOtherPendingChange
        {
            get
            {
                if (propertyHasOtherPendingChange == null)
                {
                    propertyHasOtherPendingChange = SelfType.GetProperty("HasOtherPendingChange");
                }

                return (bool)propertyHasOtherPendingChange.GetValue(Self, null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the raw result object and its type only; it offers no readable members.
    /// </summary>
    internal class MyLabelResult
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyLabelResult(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.LabelResult);
            Self = self;
        }
    }

    /// <summary>
    /// Label item spec wrapper, either around an existing object or built from an item spec, a
    /// version and an exclude flag.
    /// </summary>
    internal class MyLabelItemSpec
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyLabelItemSpec(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.LabelItemSpec);
            Self = self;
        }

        /// <summary>
        /// The constructor is matched with types from the keeper, not with the arguments' runtime
        /// types, so a null itemSpec or version can still be passed and becomes a null argument.
        /// </summary>
        public MyLabelItemSpec(TfsAssemblyKeeper dllKeeper, MyItemSpec itemSpec, MyVersionSpec version, bool exclude)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.LabelItemSpec);
            var ctor = SelfType.GetConstructor(new[]
            {
                dllKeeper.GetTfsType(WrapperType.ItemSpec),
                dllKeeper.GetTfsType(WrapperType.VersionSpec),
                typeof (bool)
            });
            Self = ctor.Invoke(
                BindingFlags.Default,
                null,
                new object[] { itemSpec != null ? itemSpec.Self : null, version != null ? version.Self : null, exclude },
                CultureInfo.InvariantCulture);
        }
    }

    internal class MyItemSpec
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyItemSpec(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.ItemSpec);
            Self = self;
        }

        /// <summary>
        /// recursionType is the numeric value of a recursion member; the constructor is matched
        /// with the enum type from MyRecursionType.SelfType, and the int is passed in that
        /// position.
        /// </summary>
        public MyItemSpec(TfsAssemblyKeeper dllKeeper, string item, int recursionType)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.ItemSpec);
            var ctor = SelfType.GetConstructor(new[]
            {
                typeof (string),
                MyRecursionType.SelfType (dllKeeper)
            });
            Self = ctor.Invoke(
                BindingFlags.Default,
                null,
                new object[] { item, recursionType },
                CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Working-folder wrapper giving the local path and the server path of one mapping.
    /// </summary>
    internal class MyWorkingFolder
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyWorkingFolder(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.WorkingFolder);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyLocalItem;

        public string LocalItem
        {
            get
            {
                if (propertyLocalItem == null)
                {
                    propertyLocalItem = SelfType.GetProperty("LocalItem");
                }
                return (string)propertyLocalItem.GetValue(Self, null);
            }
        }


        private PropertyInfo propertyServerItem;

        public string ServerItem
        {
            get
            {
                if (propertyServerItem == null)
                {
                    propertyServerItem = SelfType.GetProperty("ServerItem");
                }
                return (string)propertyServerItem.GetValue(Self, null);
            }
        }
        #endregion
    }

    /// <summary>
    /// Get-status wrapper that reports failures and builds one combined failure message.
    /// </summary>
    internal class MyGetStatus
    {
        private readonly TfsAssemblyKeeper _dllKeeper;
        public readonly Type SelfType;
        public readonly Object Self;

        public MyGetStatus(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.GetStatus);
            Self = self;
        }

        #region methods

        private MethodInfo methodGetFailures;

        /// <summary>
        /// Wraps each raw failure in order with the same keeper; the result has one wrapper per
        /// element that the underlying call returns.
        /// </summary>
        public MyFailure[] GetFailures()
        {
            if (methodGetFailures == null)
            {
                methodGetFailures = SelfType.GetMethod("GetFailures", Type.EmptyTypes);
            }

            // The underlying result is cast to object[] so that it can be indexed without knowing
            // its element type.
            var ret = (object[])methodGetFailures.Invoke(Self, new object[] { });

            var r = new MyFailure[ret.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                r[i] = new MyFailure(_dllKeeper, ret[i]);
            }

            return r;
        }

        #endregion

        #region properties

        private PropertyInfo propertyNumFailures;

        public int NumFailures
        {
            get
            {
                if (propertyNumFailures == null)
                {
                    propertyNumFailures = SelfType.GetProperty("NumFailures");
                }
                return (Int32)propertyNumFailures.GetValue(Self, null);
            }
        }

        /// <summary>
        /// Each message is put after a newline, so a non-empty result starts with one; for example,
        /// failures "a" and "b" give newline, "a", newline, "b". When NumFailures is 0, GetFailures
        /// is not called and the empty string comes back.
        /// </summary>
        public string GetFailureMessage()
        {
            if (NumFailures != 0)
            {
                var failures = GetFailures();
                var message = new System.Text.StringBuilder();

                if (failures != null)
                    foreach (MyFailure fail in failures)
                    {
                        message.Append(Environment.NewLine + fail.Message);
                    }

                return message.ToString();
            }
            return string.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Get-request wrapper built from an item spec and a version spec, either of which may be null.
    /// </summary>
    internal class MyGetRequest
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyGetRequest(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.GetRequest);
            Self = self;
        }

        public MyGetRequest(TfsAssemblyKeeper dllKeeper, MyItemSpec itemSpec, MyVersionSpec version)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.GetRequest);
            // The constructor is matched with the keeper's item-spec and version-spec types, so
            // null wrappers still select the same constructor.
            var ctor = SelfType.GetConstructor(new[]
            {
                dllKeeper.GetTfsType(WrapperType.ItemSpec),
                dllKeeper.GetTfsType(WrapperType.VersionSpec)
            });
            Self = ctor.Invoke(
                BindingFlags.Default,
                null,
                new object[] { itemSpec != null ? itemSpec.Self : null, version != null ? version.Self : null },
                CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Pending-change wrapper exposing the raw change-type flags as an int.
    /// </summary>
    internal class MyPendingChange
    {
        public readonly Type SelfType;
        public readonly Object Self;

        public MyPendingChange(TfsAssemblyKeeper dllKeeper, Object self)
        {
            SelfType = dllKeeper.GetTfsType(WrapperType.PendingChange);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyChangeType;

        public int ChangeType
        {
            get
            {
                if (propertyChangeType == null)
                {
                    propertyChangeType = SelfType.GetProperty("ChangeType");
                }

                return (int)propertyChangeType.GetValue(Self, null);
            }
        }

        #endregion
    }


    /// <summary>
    /// Failure wrapper giving the message text and the severity as an int.
    /// </summary>
    internal class MyFailure
    {
        public readonly Type SelfType;
        public readonly Object Self;
        private readonly TfsAssemblyKeeper _dllKeeper;

        public MyFailure(TfsAssemblyKeeper dllKeeper, Object self)
        {
            _dllKeeper = dllKeeper;
            SelfType = dllKeeper.GetTfsType(WrapperType.Failure);
            Self = self;
        }

        #region properties

        private PropertyInfo propertyMessage;

        public string Message
        {
            get
            {
                if (propertyMessage == null)
                {
                    propertyMessage = SelfType.GetProperty("Message");
                }
                return (string)propertyMessage.GetValue(Self, null);
            }
        }

        private PropertyInfo propertySeverityType;

        public int SeverityType
        {
            get
            {
                if (propertySeverityType == null)
                {
                    // The wrapper property is called SeverityType, but the underlying property it
                    // reads is Severity.
                    propertySeverityType = SelfType.GetProperty("Severity");
                }

                // Unboxed to int; the version-control server wrapper stores this value as its
                // SeverityType.
                return (int)propertySeverityType.GetValue(Self, null);
            }
        }

        #endregion
    }
}
