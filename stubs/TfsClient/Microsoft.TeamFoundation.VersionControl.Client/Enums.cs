// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.VersionControl.Client: its
// enumerations, with the client's own int values, which the TFS part's wrappers pass for them.
using System;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum RecursionType { None = 0, OneLevel = 1, Full = 120 }

    public enum DeletedState { NonDeleted = 0, Deleted = 1, Any = 2 }

    public enum ItemType { Any = 0, Folder = 1, File = 2 }

    public enum LabelChildOption { Fail = 0, Replace = 1, Merge = 2 }

    [Flags]
    public enum ChangeType
    {
        None = 1, Add = 2, Edit = 4, Encoding = 8, Rename = 16, Delete = 32, Undelete = 64, Branch = 128, Merge = 256, Lock = 512
    }

    [Flags]
    public enum GetOptions { None = 0, Overwrite = 1, GetAll = 2, Preview = 4 }

    public enum SeverityType { Error = 0, Warning = 1 }

    public enum WorkItemCheckinAction { Associate }
}
