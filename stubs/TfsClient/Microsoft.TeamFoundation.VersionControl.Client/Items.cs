// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.VersionControl.Client: the
// values that the version store and the workspaces hand out and take in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>A file or folder of the store at one version; a file holds its content.</summary>
    public class Item
    {
        internal readonly byte[] Content;

        internal Item(string serverItem, ItemType itemType, int changesetId, int deletionId, byte[] content)
        {
            ServerItem = serverItem;
            ItemType = itemType;
            ChangesetId = changesetId;
            DeletionId = deletionId;
            Content = content;
        }

        public string ServerItem { get; private set; }
        public ItemType ItemType { get; private set; }
        public int ChangesetId { get; private set; }
        public int DeletionId { get; private set; }

        /// <summary>
        /// This writes the bytes kept in memory instead of downloading them from the server as the
        /// client does, and it throws for folders and deleted files.
        /// </summary>
        public void DownloadFile(string localFileName)
        {
            if (ItemType != ItemType.File || Content == null)
                throw new InvalidOperationException(ServerItem + " is not a file that can be downloaded.");
            string folder = Path.GetDirectoryName(Path.GetFullPath(localFileName));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(localFileName, Content);
        }
    }

    public class ItemSet
    {
        internal ItemSet(Item[] items)
        {
            Items = items;
        }

        public Item[] Items { get; private set; }
    }

    /// <summary>
    /// Only the pending change type and the other-workspace flag are kept here, while the client's
    /// ExtendedItem also carries paths, versions and more.
    /// </summary>
    public class ExtendedItem
    {
        internal ExtendedItem(ChangeType changeType, bool hasOtherPendingChange)
        {
            ChangeType = changeType;
            HasOtherPendingChange = hasOtherPendingChange;
        }

        /// <summary>The pending change of the workspace the item was asked through, else None.</summary>
        public ChangeType ChangeType { get; private set; }

        /// <summary>Whether another workspace has a change pending on the item.</summary>
        public bool HasOtherPendingChange { get; private set; }
    }

    public class TeamProject
    {
        internal TeamProject(string serverItem)
        {
            ServerItem = serverItem;
        }

        public string ServerItem { get; private set; }
    }

    public class Changeset
    {
        internal Changeset(int changesetId, string owner, DateTime creationDate, string comment, Change[] changes, WorkItemCheckinInfo[] workItems)
        {
            ChangesetId = changesetId;
            Owner = owner;
            CreationDate = creationDate;
            Comment = comment;
            Changes = changes;
            WorkItems = workItems;
        }

        public int ChangesetId { get; private set; }
        public string Owner { get; private set; }
        public DateTime CreationDate { get; private set; }
        public string Comment { get; private set; }
        public Change[] Changes { get; private set; }

        /// <summary>The work items checked in with the changeset.</summary>
        public WorkItemCheckinInfo[] WorkItems { get; private set; }
    }

    public class Change
    {
        internal Change(Item item, ChangeType changeType)
        {
            Item = item;
            ChangeType = changeType;
        }

        public Item Item { get; private set; }
        public ChangeType ChangeType { get; private set; }
    }

    public class ItemSpec
    {
        public ItemSpec(string item, RecursionType recursionType)
        {
            Item = item;
            RecursionType = recursionType;
        }

        public string Item { get; private set; }
        public RecursionType RecursionType { get; private set; }
    }

    public class LabelItemSpec
    {
        public LabelItemSpec(ItemSpec itemSpec, VersionSpec version, bool exclude)
        {
            ItemSpec = itemSpec;
            Version = version;
            Exclude = exclude;
        }

        public ItemSpec ItemSpec { get; private set; }
        public VersionSpec Version { get; private set; }
        public bool Exclude { get; private set; }
    }

    public class VersionControlLabel
    {
        /// <summary>
        /// The server argument is ignored in this stub, and a new label starts with no items.
        /// </summary>
        public VersionControlLabel(VersionControlServer server, string name, string ownerName, string scope, string comment)
        {
            Name = name;
            OwnerName = ownerName;
            Scope = scope;
            Comment = comment;
            Items = new Item[0];
        }

        public string Name { get; private set; }
        public string OwnerName { get; internal set; }
        public string Scope { get; private set; }
        public string Comment { get; private set; }
        public Item[] Items { get; internal set; }
    }

    public class LabelResult
    {
        internal LabelResult(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }

    public class WorkingFolder
    {
        public WorkingFolder(string serverItem, string localItem)
        {
            ServerItem = serverItem;
            LocalItem = localItem;
        }

        public string ServerItem { get; private set; }
        public string LocalItem { get; private set; }
    }

    public class GetRequest
    {
        public GetRequest(ItemSpec itemSpec, VersionSpec versionSpec)
        {
            ItemSpec = itemSpec;
            VersionSpec = versionSpec;
        }

        public ItemSpec ItemSpec { get; private set; }
        public VersionSpec VersionSpec { get; private set; }
    }

    /// <summary>
    /// Only failures are counted here, while the client's GetStatus also reports operations,
    /// warnings and conflicts.
    /// </summary>
    public class GetStatus
    {
        readonly List<Failure> failures;

        internal GetStatus(List<Failure> failures)
        {
            this.failures = failures;
        }

        public int NumFailures
        {
            get { return failures.Count; }
        }

        public Failure[] GetFailures()
        {
            return failures.ToArray();
        }
    }

    public class PendingChange
    {
        internal PendingChange(string serverItem, string localItem, ChangeType changeType)
        {
            ServerItem = serverItem;
            LocalItem = localItem;
            ChangeType = changeType;
        }

        public string ServerItem { get; private set; }
        public string LocalItem { get; private set; }
        public ChangeType ChangeType { get; internal set; }
    }

    public class Failure
    {
        internal Failure(string message, SeverityType severity)
        {
            Message = message;
            Severity = severity;
        }

        public string Message { get; private set; }
        public SeverityType Severity { get; private set; }
    }

    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

    public class ExceptionEventArgs : EventArgs
    {
        internal ExceptionEventArgs(Exception exception, Failure failure)
        {
            Exception = exception;
            Failure = failure;
        }

        public Exception Exception { get; private set; }
        public Failure Failure { get; private set; }
    }

    /// <summary>
    /// The body is empty in this stub, while the client's class carries the note's field values.
    /// </summary>
    public class CheckinNote
    {
    }

    /// <summary>
    /// The body is empty in this stub, while the client's class carries the override comment and
    /// the policy failures.
    /// </summary>
    public class PolicyOverrideInfo
    {
    }

    public class WorkItemCheckinInfo
    {
        public WorkItemCheckinInfo(WorkItem workItem, WorkItemCheckinAction checkinAction)
        {
            WorkItem = workItem;
            CheckinAction = checkinAction;
        }

        public WorkItem WorkItem { get; private set; }
        public WorkItemCheckinAction CheckinAction { get; private set; }
    }

    public class CheckInParameters
    {
        public CheckInParameters(IEnumerable<PendingChange> pendingChanges, string comment)
        {
            PendingChanges = pendingChanges.ToArray();
            Comment = comment;
        }

        public PendingChange[] PendingChanges { get; private set; }
        public string Comment { get; private set; }
        public bool NoAutoResolve { get; set; }
    }
}
