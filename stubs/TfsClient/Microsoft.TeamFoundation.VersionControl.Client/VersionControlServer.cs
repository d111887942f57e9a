// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.VersionControl.Client: the
// version control service of one connection, over its collection's in-memory store.
using System;
using System.Linq;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public class VersionControlServer
    {
        readonly TfsConnection connection;
        internal readonly Repository Repository;

        internal VersionControlServer(TfsConnection connection)
        {
            this.connection = connection;
            Repository = Repository.Of(connection);
        }

        public event ExceptionEventHandler NonFatalError;

        internal void OnNonFatalError(string message)
        {
            ExceptionEventHandler handler = NonFatalError;
            if (handler != null)
                handler(this, new ExceptionEventArgs(null, new Failure(message, SeverityType.Error)));
        }

        public string AuthenticatedUser
        {
            get { return connection.UserName; }
        }

        /// <summary>The changesets that changed the path, newest first, each with its changes there.</summary>
        public Changeset[] QueryHistory(string path, VersionSpec version, int deletionId, RecursionType recursion, string user,
            VersionSpec versionFrom, VersionSpec versionTo, int maxCount, bool includeChanges, bool slotMode)
        {
            // This stub ignores deletionId and slotMode. In the library, slotMode chooses between
            // the history of whatever occupied the path and the history of the item that is there
            // now.
            string scope = Repository.ServerPath(path);
            int upper = Math.Min(Repository.Resolve(version ?? VersionSpec.Latest), versionTo == null ? int.MaxValue : Repository.Resolve(versionTo));
            int lower = versionFrom == null ? 1 : Repository.Resolve(versionFrom);
            return Repository.Changesets
                .Where(c => c.ChangesetId >= lower && c.ChangesetId <= upper && (user == null || Repository.Names.Equals(user, c.Owner)))
                .Select(c => new { Changeset = c, Changes = c.Changes.Where(ch => Repository.InScope(ch.Item.ServerItem, scope, recursion)).ToArray() })
                .Where(c => c.Changes.Length > 0)
                .OrderByDescending(c => c.Changeset.ChangesetId)
                .Take(maxCount > 0 ? maxCount : int.MaxValue)
                .Select(c => new Changeset(c.Changeset.ChangesetId, c.Changeset.Owner, c.Changeset.CreationDate, c.Changeset.Comment,
                    includeChanges ? c.Changes : new Change[0], c.Changeset.WorkItems))
                .ToArray();
        }

        /// <summary>The labels of that name and owner (null for any) holding the item or items below it.</summary>
        public VersionControlLabel[] QueryLabels(string labelName, string labelScope, string owner, bool includeItems,
            string filterItem, VersionSpec versionFilterItem, bool includeDownloadInfo)
        {
            // This stub returns every label with its items, while the library fills them in only
            // when includeItems is true. labelScope, versionFilterItem and includeDownloadInfo are
            // ignored here.
            return Repository.Labels
                .Where(l => (labelName == null || Repository.Names.Equals(l.Name, labelName))
                    && (owner == null || Repository.Names.Equals(l.OwnerName, owner))
                    && (filterItem == null || l.Items.Any(i => Repository.InScope(i.ServerItem, Repository.ServerPath(filterItem), RecursionType.Full))))
                .ToArray();
        }

        public Workspace[] QueryWorkspaces(string workspaceName, string workspaceOwner, string computer)
        {
            return Repository.Workspaces
                .Where(w => (workspaceName == null || Repository.Names.Equals(w.Name, workspaceName))
                    && (workspaceOwner == null || Repository.Names.Equals(w.Owner, workspaceOwner))
                    && (computer == null || Repository.Names.Equals(w.Computer, computer)))
                .Select(w => new Workspace(this, w)).ToArray();
        }

        public Item GetItem(string path, VersionSpec version)
        {
            Item item = Repository.GetItems(path, version, RecursionType.None, DeletedState.NonDeleted, ItemType.Any).FirstOrDefault();
            if (item == null)
                throw new ArgumentException(path + " does not exist at the specified version.");
            return item;
        }

        public ItemSet GetItems(string path, VersionSpec version, RecursionType recursion, DeletedState deletedState, ItemType itemType, bool includeDownloadInfo)
        {
            return new ItemSet(Repository.GetItems(path, version, recursion, deletedState, itemType));
        }

        public ItemSet GetItems(string path, RecursionType recursion)
        {
            return GetItems(path, VersionSpec.Latest, recursion, DeletedState.NonDeleted, ItemType.Any, false);
        }

        /// <summary>The top folders of the store.</summary>
        public TeamProject[] GetAllTeamProjects(bool refresh)
        {
            return Repository.GetItems("$/", VersionSpec.Latest, RecursionType.OneLevel, DeletedState.NonDeleted, ItemType.Folder)
                .Where(i => i.ServerItem != "$/").Select(i => new TeamProject(i.ServerItem)).ToArray();
        }

        /// <summary>The workspace with a mapping of the local path, or null.</summary>
        WorkspaceData MappingOf(string localPath)
        {
            string path = Repository.LocalPath(localPath);
            return Repository.Workspaces.FirstOrDefault(w => w.ToServer(path) != null);
        }

        public Workspace TryGetWorkspace(string localPath)
        {
            WorkspaceData found = MappingOf(localPath);
            return found == null ? null : new Workspace(this, found);
        }

        public Workspace GetWorkspace(string workspaceName, string workspaceOwner)
        {
            Workspace found = QueryWorkspaces(workspaceName, workspaceOwner, null).FirstOrDefault();
            // This stub throws InvalidOperationException here, whereas the library throws
            // WorkspaceNotFoundException.
            if (found == null)
                throw new InvalidOperationException("The workspace " + workspaceName + ";" + workspaceOwner + " does not exist.");
            return found;
        }

        public Workspace CreateWorkspace(string name, string owner)
        {
            owner = owner ?? AuthenticatedUser;
            if (QueryWorkspaces(name, owner, null).Length > 0)
                throw new InvalidOperationException("The workspace " + name + ";" + owner + " already exists.");
            var data = new WorkspaceData(Repository, name, owner, Environment.MachineName);
            Repository.Workspaces.Add(data);
            return new Workspace(this, data);
        }

        /// <summary>
        /// The items at the path, each with the change pending on it in the workspace that maps the
        /// path (when it is a local one) and whether another workspace has one pending.
        /// </summary>
        public ExtendedItem[] GetExtendedItems(string path, DeletedState deletedState, ItemType itemType)
        {
            WorkspaceData own = null;
            string serverPath = path;
            if (!Repository.IsServerPath(path))
            {
                own = MappingOf(path);
                serverPath = own == null ? null : own.ToServer(Repository.LocalPath(path));
            }
            if (serverPath == null)
                return new ExtendedItem[0];
            return Repository.GetItems(serverPath, VersionSpec.Latest, RecursionType.None, deletedState, itemType)
                .Select(i =>
                {
                    PendingChange mine = own == null ? null : own.PendingOn(i.ServerItem);
                    bool other = Repository.Workspaces.Any(w => w != own && w.PendingOn(i.ServerItem) != null);
                    return new ExtendedItem(mine == null ? ChangeType.None : mine.ChangeType, other);
                }).ToArray();
        }

        /// <summary>
        /// Labels the items the specs name at their versions. An existing label of that name fails,
        /// has the items replaced (Replace) or keeps those it has and gains the others (Merge).
        /// </summary>
        public LabelResult[] CreateLabel(VersionControlLabel label, LabelItemSpec[] itemSpecs, LabelChildOption option)
        {
            var items = itemSpecs.Where(s => !s.Exclude)
                .SelectMany(s => Repository.GetItems(s.ItemSpec.Item, s.Version ?? VersionSpec.Latest, s.ItemSpec.RecursionType, DeletedState.NonDeleted, ItemType.Any))
                .ToList();
            foreach (LabelItemSpec excluded in itemSpecs.Where(s => s.Exclude))
                items.RemoveAll(i => Repository.InScope(i.ServerItem, Repository.ServerPath(excluded.ItemSpec.Item), excluded.ItemSpec.RecursionType));

            VersionControlLabel existing = Repository.Labels.FirstOrDefault(l => Repository.Names.Equals(l.Name, label.Name));
            if (existing == null)
            {
                existing = new VersionControlLabel(this, label.Name, label.OwnerName ?? AuthenticatedUser, label.Scope, label.Comment);
                Repository.Labels.Add(existing);
            }
            else if (option == LabelChildOption.Fail)
                throw new InvalidOperationException("The label " + label.Name + " already exists.");
            else if (option == LabelChildOption.Merge)
                items.RemoveAll(i => existing.Items.Any(e => Repository.Names.Equals(e.ServerItem, i.ServerItem)));

            existing.Items = existing.Items.Where(e => !items.Any(i => Repository.Names.Equals(e.ServerItem, i.ServerItem)))
                .Concat(items).OrderBy(i => i.ServerItem, StringComparer.OrdinalIgnoreCase).ToArray();
            return new[] { new LabelResult(label.Name) };
        }
    }
}
