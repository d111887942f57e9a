// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.VersionControl.Client: a
// workspace, its mappings of server folders to local ones and its pending changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>What the store keeps of a workspace; each server connection hands out its own Workspace over it.</summary>
    internal class WorkspaceData
    {
        internal readonly Repository Repository;
        internal readonly string Name;
        internal readonly string Owner;
        internal readonly string Computer;
        internal bool Deleted;
        internal readonly List<WorkingFolder> Folders = new List<WorkingFolder>();
        internal readonly List<PendingChange> Pending = new List<PendingChange>();

        /// <summary>The changeset of each file that a get or a check-in left in the local folders.</summary>
        internal readonly Dictionary<string, int> Gotten = new Dictionary<string, int>(Repository.Names);

        internal WorkspaceData(Repository repository, string name, string owner, string computer)
        {
            Repository = repository;
            Name = name;
            Owner = owner;
            Computer = computer;
        }

        /// <summary>The server path a mapping gives the local path, or null when none maps it.</summary>
        internal string ToServer(string localPath)
        {
            foreach (WorkingFolder folder in Folders)
            {
                string below = Repository.Below(localPath, folder.LocalItem, Path.DirectorySeparatorChar);
                if (below != null)
                    return below.Length == 0 ? folder.ServerItem : folder.ServerItem.TrimEnd('/') + "/" + below.Replace(Path.DirectorySeparatorChar, '/');
            }
            return null;
        }

        internal string ToLocal(string serverPath)
        {
            foreach (WorkingFolder folder in Folders)
            {
                string below = Repository.Below(serverPath, folder.ServerItem, '/');
                if (below != null)
                    return below.Length == 0 ? folder.LocalItem : Path.Combine(folder.LocalItem, below.Replace('/', Path.DirectorySeparatorChar));
            }
            return null;
        }

        internal PendingChange PendingOn(string serverPath)
        {
            return Pending.FirstOrDefault(p => Repository.Names.Equals(p.ServerItem, serverPath));
        }
    }

    public class Workspace
    {
        readonly VersionControlServer server;
        readonly WorkspaceData data;

        internal Workspace(VersionControlServer server, WorkspaceData data)
        {
            this.server = server;
            this.data = data;
        }

        public string Name { get { return data.Name; } }
        public string OwnerName { get { return data.Owner; } }
        public string Computer { get { return data.Computer; } }
        public string Comment { get { return string.Empty; } }
        public bool IsDeleted { get { return data.Deleted; } }

        public WorkingFolder[] Folders
        {
            get { return data.Folders.ToArray(); }
        }

        /// <summary>Maps the server folder to the local one, in place of any mapping of either.</summary>
        public void Map(string serverPath, string localPath)
        {
            var folder = new WorkingFolder(Repository.ServerPath(serverPath), Repository.LocalPath(localPath));
            data.Folders.RemoveAll(f => f.LocalItem == folder.LocalItem || Repository.Names.Equals(f.ServerItem, folder.ServerItem));
            data.Folders.Add(folder);
        }

        public void DeleteMapping(WorkingFolder workingFolder)
        {
            data.Folders.RemoveAll(f => f.LocalItem == workingFolder.LocalItem);
        }

        public bool Delete()
        {
            data.Deleted = true;
            return data.Repository.Workspaces.Remove(data);
        }

        /// <summary>
        /// Writes the items each request names, at its version, into the mapped local folders, and
        /// removes the files an earlier get left there that the version no longer has.
        /// </summary>
        public GetStatus Get(GetRequest[] requests, GetOptions options)
        {
            var failures = new List<Failure>();
            foreach (GetRequest request in requests)
            {
                string item = request.ItemSpec.Item;
                string scope = Repository.IsServerPath(item) ? Repository.ServerPath(item) : data.ToServer(Repository.LocalPath(item));
                if (scope == null || data.ToLocal(scope) == null)
                {
                    failures.Add(new Failure(item + " is not mapped in workspace " + Name + ".", SeverityType.Error));
                    continue;
                }
                RecursionType recursion = request.ItemSpec.RecursionType;
                Item[] items = data.Repository.GetItems(scope, request.VersionSpec ?? VersionSpec.Latest, recursion, DeletedState.NonDeleted, ItemType.Any);
                foreach (Item i in items)
                {
                    string local = data.ToLocal(i.ServerItem);
                    if (i.ItemType == ItemType.Folder)
                    {
                        Directory.CreateDirectory(local);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(local));
                    File.WriteAllBytes(local, i.Content);
                    data.Gotten[i.ServerItem] = i.ChangesetId;
                }
                foreach (string gone in data.Gotten.Keys.Where(k => Repository.InScope(k, scope, recursion)
                    && !items.Any(i => Repository.Names.Equals(i.ServerItem, k))).ToList())
                {
                    string local = data.ToLocal(gone);
                    if (File.Exists(local))
                        File.Delete(local);
                    data.Gotten.Remove(gone);
                }
            }
            return new GetStatus(failures);
        }

        /// <summary>Pends the change on a local file; a failure is reported through the server's NonFatalError.</summary>
        int Pend(string localPath, ChangeType changeType)
        {
            string serverPath = data.ToServer(localPath);
            if (serverPath == null)
            {
                server.OnNonFatalError(localPath + " is not mapped in workspace " + Name + ".");
                return 0;
            }
            bool onServer = data.Repository.GetItems(serverPath, VersionSpec.Latest, RecursionType.None, DeletedState.NonDeleted, ItemType.File).Length > 0;
            if (changeType == ChangeType.Add ? onServer || !File.Exists(localPath) : !onServer)
            {
                server.OnNonFatalError(serverPath + (onServer ? " already exists." : " was not found."));
                return 0;
            }
            PendingChange pending = data.PendingOn(serverPath);
            if (pending == null)
                data.Pending.Add(new PendingChange(serverPath, localPath, changeType));
            else if (changeType == ChangeType.Delete)
                pending.ChangeType = ChangeType.Delete;
            return 1;
        }

        /// <summary>Pends an add of the file, or of every file below the folder.</summary>
        public int PendAdd(string path)
        {
            string local = Repository.LocalPath(path);
            if (data.ToServer(local) != null && Directory.Exists(local))
                return Directory.GetFiles(local, "*", SearchOption.AllDirectories).Sum(f => Pend(f, ChangeType.Add));
            return Pend(local, ChangeType.Add);
        }

        public int PendEdit(string[] paths)
        {
            return paths.Sum(p => Pend(Repository.LocalPath(p), ChangeType.Edit));
        }

        /// <summary>Pends a delete of the file, or of every file below the folder, and deletes it locally.</summary>
        public int PendDelete(string path)
        {
            string local = Repository.LocalPath(path);
            string serverPath = data.ToServer(local);
            if (serverPath == null || !Directory.Exists(local))
            {
                int count = Pend(local, ChangeType.Delete);
                if (count > 0)
                    File.Delete(local);
                return count;
            }
            int pended = data.Repository.GetItems(serverPath, VersionSpec.Latest, RecursionType.Full, DeletedState.NonDeleted, ItemType.File)
                .Sum(i => Pend(data.ToLocal(i.ServerItem), ChangeType.Delete));
            Directory.Delete(local, true);
            return pended;
        }

        /// <summary>The pending changes at or below the given server or local paths; all of them for null.</summary>
        public PendingChange[] GetPendingChanges(string[] items)
        {
            return data.Pending.Where(p => items == null || items.Any(i => Repository.IsServerPath(i)
                ? Repository.InScope(p.ServerItem, Repository.ServerPath(i), RecursionType.Full)
                : Repository.Below(p.LocalItem, Repository.LocalPath(i), Path.DirectorySeparatorChar) != null)).ToArray();
        }

        /// <summary>Drops the changes; an edited or deleted file gets back the version the workspace had.</summary>
        public int Undo(PendingChange[] changes)
        {
            int undone = 0;
            foreach (PendingChange change in changes)
            {
                PendingChange pending = data.PendingOn(change.ServerItem);
                if (pending == null)
                    continue;
                data.Pending.Remove(pending);
                undone++;
                if (pending.ChangeType == ChangeType.Add)
                    continue;
                int changeset;
                VersionSpec version = data.Gotten.TryGetValue(pending.ServerItem, out changeset) ? new ChangesetVersionSpec(changeset) : VersionSpec.Latest;
                Directory.CreateDirectory(Path.GetDirectoryName(pending.LocalItem));
                File.WriteAllBytes(pending.LocalItem, server.GetItem(pending.ServerItem, version).Content);
            }
            return undone;
        }

        public int CheckIn(PendingChange[] changes, string comment)
        {
            return CheckIn(changes, comment, null, null, null);
        }

        public int CheckIn(CheckInParameters parameters)
        {
            return CheckIn(parameters.PendingChanges, parameters.Comment, null, null, null);
        }

        /// <summary>Makes a changeset of those of the changes still pending here and returns its number (0: none).</summary>
        public int CheckIn(PendingChange[] changes, string comment, CheckinNote checkinNote, WorkItemCheckinInfo[] workItemChanges, PolicyOverrideInfo policyOverride)
        {
            List<PendingChange> pending = changes.Select(c => data.PendingOn(c.ServerItem)).Where(p => p != null).Distinct().ToList();
            if (pending.Count == 0)
                return 0;
            int id = data.Repository.Commit(server.AuthenticatedUser, comment, pending, workItemChanges ?? new WorkItemCheckinInfo[0]);
            foreach (PendingChange change in pending)
            {
                data.Pending.Remove(change);
                if (change.ChangeType == ChangeType.Delete)
                    data.Gotten.Remove(change.ServerItem);
                else
                    data.Gotten[change.ServerItem] = id;
            }
            return id;
        }
    }
}
