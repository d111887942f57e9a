namespace JALMENIA.SourceControl.TFS
{

    /*
    * Severity types for displaying messages
    */
    internal static class MySeverityType
    {
        ///Returns type of DevDiv.TF.CommandPrompt.MessageType
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // The values below are plain ints; callers turn them into this runtime type, so each
            // number has to match the client's own enumeration value.
            return dllKeeper.GetTfsType(WrapperType.SeverityType);
        }

        ///An error
        public static int Error
        {
            // Error has the lowest number and None the highest, so severity goes down as the value
            // goes up.
            get { return 0; }
        }
        ///A warning
        public static int Warning
        { get { return 1; } }
        ///A general message
        public static int None
        { get { return 2; } }
    }

    /*
    * Specifies whether a get should be recursive.
    */
    internal static class MyRecursionType
    {
        ///Returns type of Microsoft.TeamFoundation.VersionControl.Client.RecursionType
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // The value is looked up from the loaded client assembly through the keeper, so it
            // depends on that assembly being loaded.
            return dllKeeper.GetTfsType(WrapperType.RecursionType);
        }

        ///The get should not be recursive.
        public static int None
        { get { return 0; } }
        ///The get should be recursive one level.
        public static int OneLevel
        { get { return 1; } }
        ///The get should be fully recursive.
        public static int Full
        { get { return 120; } }
    }

    /*
    * The possible deletion states of a file or folder
    */
    internal static class MyDeletedState
    {
        ///Returns type of Microsoft.TeamFoundation.VersionControl.Client.DeletedState
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // NonDeleted, Deleted and Any are exclusive choices numbered 0 to 2, not bits. They
            // should not be OR-ed together.
            return dllKeeper.GetTfsType(WrapperType.DeletedState);
        }


        ///The item is not deleted
        public static int NonDeleted
        { get { return 0; } }
        ///Only show deleted items
        public static int Deleted
        { get { return 1; } }
        /// Show deleted and non-deleted items
        public static int Any
        { get { return 2; } }
    }

    /*
    * Type of items that will be processed (file, folder, etc)
    */
    internal static class MyItemType
    {
        ///Returns type of Microsoft.TeamFoundation.VersionControl.Client.ItemType
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // Any is 0 here, unlike several other wrappers in this file where 0 means none.
            return dllKeeper.GetTfsType(WrapperType.ItemType);
        }


        /// Any item
        public static int Any
        { get { return 0; } }
        /// A folder
        public static int Folder
        { get { return 1; } }
        /// A file
        public static int File
        { get { return 2; } }
    }

    /*
    * Describes what should happen if a label is applied
    * that would override an existing one.
    */
    internal static class MyLabelChildOption
    {
        ///Returns type of Microsoft.TeamFoundation.VersionControl.Client.LabelChildOption
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // Fail, Replace and Merge are alternatives numbered 0 to 2. Exactly one of them is
            // passed.
            return dllKeeper.GetTfsType(WrapperType.LabelChildOption);
        }


        ///Fail if there is an existing label
        public static int Fail
        { get { return 0; } }
        ///Replace the existing label
        public static int Replace
        { get { return 1; } }
        ///Merge with the existing label
        public static int Merge
        { get { return 2; } }

    }

    /*
    * Describes how an item has changed.
    */
    internal static class MyChangeType
    {
        ///Returns type of Microsoft.TeamFoundation.VersionControl.Client.ChangeType
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // These values are single bits, so several can be OR-ed into one mask. For example,
            // Add | Edit gives 2 + 4 = 6, and Rename | Delete gives 16 + 32 = 48.
            return dllKeeper.GetTfsType(WrapperType.ChangeType);
        }


        /// The item was not changed
        public static int None
        { get { return 1; } }
        /// The item was added
        public static int Add
        { get { return 2; } }
        /// The item was edited
        public static int Edit
        { get { return 4; } }
        /// The item's encoding was changed
        public static int Encoding
        { get { return 8; } }
        /// The item was renamed
        public static int Rename
        { get { return 16; } }
        /// The item was deleted.
        public static int Delete
        { get { return 32; } }
        /// The item was restored.
        public static int Undelete
        { get { return 64; } }
        /// The file was branched from another file.
        public static int Branch
        { get { return 128; } }
        /// A merge occurred.
        public static int Merge
        { get { return 256; } }
        /// The lock was checked-in.
        public static int Lock
        { get { return 512; } }
    }

    /*
    * Describes what clean up to do on items not
    * included in the download (see download options
    * effect on clean up at 
    * http://msdn.microsoft.com/en-us/library/microsoft.teamfoundation.versioncontrol.client.workspace.get.aspx 
    * for a more accurate description)
    */
    internal static class MyGetOptions
    {
        ///Returns type of Microsoft.TeamFoundation.VersionControl.Client.GetOptions
        public static System.Type SelfType(TfsAssemblyKeeper dllKeeper)
        {
            // These values are bits that can be combined. For example, GetAll | Preview gives 2 +
            // 4 = 6. None is 0, so OR-ing it in changes nothing.
            return dllKeeper.GetTfsType(WrapperType.GetOptions);
        }


        /// Download only items that have a different checked-in version. Items in your workspace that are not part of the get are left untouched. This option checks for local version, download URL, and attributes.
        public static int None
        { get { return 0; } }
        /// Overwrite writable files only if there are different checked-in versions. This option is available only when GetOptions.GetAll is not present.
        public static int Overwrite
        { get { return 1; } }
        /// Download items even if the versions match. Items in your workspace that are not part of the get are left untouched. This option replaces read-only files and toggles file attributes.
        public static int GetAll
        { get { return 2; } }
        /// Only preview, do not perform the download.
        public static int Preview
        { get { return 4; } }

    }

}
