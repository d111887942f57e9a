// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.VersionControl.Client: the
// version store of one project collection, kept in memory for the life of the process. Files have
// content under $/; folders are implied by the files' paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    internal class Repository
    {
        static readonly Dictionary<string, Repository> Collections = new Dictionary<string, Repository>(StringComparer.OrdinalIgnoreCase);

        internal static readonly StringComparer Names = StringComparer.OrdinalIgnoreCase;

        internal readonly List<Changeset> Changesets = new List<Changeset>();
        internal readonly List<VersionControlLabel> Labels = new List<VersionControlLabel>();
        internal readonly List<WorkspaceData> Workspaces = new List<WorkspaceData>();

        /// <summary>Each file's versions, oldest first: the changeset that made the version, and the item.</summary>
        readonly Dictionary<string, List<KeyValuePair<int, Item>>> files = new Dictionary<string, List<KeyValuePair<int, Item>>>(Names);

        /// <summary>
        /// Every connection to the same server and collection shares one store, held in memory for
        /// the life of the process, where the real client reads and writes the server's.
        /// </summary>
        internal static Repository Of(TfsConnection connection)
        {
            lock (Collections)
            {
                string key = connection.ServerUrl + "/" + connection.CollectionName;
                Repository repository;
                if (!Collections.TryGetValue(key, out repository))
                    Collections[key] = repository = new Repository();
                return repository;
            }
        }

        internal static bool IsServerPath(string path)
        {
            return path.StartsWith("$", StringComparison.Ordinal);
        }

        internal static string ServerPath(string path)
        {
            path = path.Replace('\\', '/').TrimEnd('/');
            return path == "$" ? "$/" : path;
        }

        internal static string LocalPath(string path)
        {
            string full = Path.GetFullPath(path);
            string trimmed = full.TrimEnd(Path.DirectorySeparatorChar);
            return trimmed.Length == 0 ? full : trimmed;
        }

        internal static string Parent(string serverPath)
        {
            int slash = serverPath.LastIndexOf('/');
            return slash <= 1 ? "$/" : serverPath.Substring(0, slash);
        }

        /// <summary>The path below scope, or null when the path is not in it ("" for the scope itself).</summary>
        internal static string Below(string path, string scope, char separator)
        {
            if (Names.Equals(path, scope))
                return string.Empty;
            string prefix = scope.EndsWith(separator.ToString()) ? scope : scope + separator;
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? path.Substring(prefix.Length) : null;
        }

        internal static bool InScope(string serverPath, string scope, RecursionType recursion)
        {
            string below = Below(serverPath, scope, '/');
            if (below == null)
                return false;
            switch (recursion)
            {
                case RecursionType.None: return below.Length == 0;
                case RecursionType.OneLevel: return below.IndexOf('/') < 0;
                case RecursionType.Full: return true;
                // As the client's serializer does, a number that names no recursion is refused.
                default: throw new InvalidOperationException("'" + (int)recursion + "' is not a valid value for RecursionType.");
            }
        }

        /// <summary>The changeset a version names: the latest, a changeset, or the last one made by a date.</summary>
        internal int Resolve(VersionSpec version)
        {
            var changeset = version as ChangesetVersionSpec;
            if (changeset != null)
                return changeset.ChangesetId;
            var date = version as DateVersionSpec;
            if (date != null)
                return Changesets.Where(c => c.CreationDate <= date.Date).Select(c => c.ChangesetId).DefaultIfEmpty(0).Max();
            // Any other version, such as a workspace version, counts as the latest changeset here,
            // where the server would resolve it against the workspace.
            return Changesets.Count;
        }

        /// <summary>Every item at the version: the files, deleted ones too, and the folders their paths imply.</summary>
        List<Item> Snapshot(VersionSpec version)
        {
            var label = version as LabelVersionSpec;
            if (label != null)
            {
                VersionControlLabel found = Labels.FirstOrDefault(l => Names.Equals(l.Name, label.Label));
                if (found == null)
                    throw new ArgumentException("The label " + label.Label + " does not exist.");
                return found.Items.ToList();
            }

            int changeset = Resolve(version);
            var items = new List<Item>();
            var folders = new Dictionary<string, int>(Names) { { "$/", 0 } };
            foreach (var versions in files.Values)
            {
                var last = versions.LastOrDefault(v => v.Key <= changeset);
                if (last.Value == null)
                    continue;
                items.Add(last.Value);
                if (last.Value.DeletionId != 0)
                    continue;
                // Folders exist here only through live files below them and take the highest
                // changeset of those files, so an empty folder never appears, unlike on the
                // server, where folders are items of their own.
                for (string folder = Parent(last.Value.ServerItem); ; folder = Parent(folder))
                {
                    int id;
                    folders.TryGetValue(folder, out id);
                    folders[folder] = Math.Max(id, last.Value.ChangesetId);
                    if (folder == "$/")
                        break;
                }
            }
            items.AddRange(folders.Select(f => new Item(f.Key, ItemType.Folder, f.Value, 0, null)));
            return items;
        }

        internal Item[] GetItems(string path, VersionSpec version, RecursionType recursion, DeletedState deletedState, ItemType itemType)
        {
            string scope = ServerPath(path);
            return Snapshot(version)
                .Where(i => InScope(i.ServerItem, scope, recursion)
                    && (deletedState == DeletedState.Any || (deletedState == DeletedState.Deleted) == (i.DeletionId != 0))
                    && (itemType == ItemType.Any || i.ItemType == itemType))
                .OrderBy(i => i.ServerItem, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>Makes a changeset of the pending changes, from the local files, and returns its number.</summary>
        internal int Commit(string owner, string comment, IEnumerable<PendingChange> pending, WorkItemCheckinInfo[] workItems)
        {
            int id = Changesets.Count + 1;
            var changes = new List<Change>();
            foreach (PendingChange change in pending)
            {
                Item item;
                List<KeyValuePair<int, Item>> versions;
                if (!files.TryGetValue(change.ServerItem, out versions))
                    files[change.ServerItem] = versions = new List<KeyValuePair<int, Item>>();
                if ((change.ChangeType & ChangeType.Delete) != 0)
                    item = new Item(change.ServerItem, ItemType.File, versions.Last().Value.ChangesetId, id, null);
                else
                    item = new Item(change.ServerItem, ItemType.File, id, 0, File.ReadAllBytes(change.LocalItem));
                versions.Add(new KeyValuePair<int, Item>(id, item));
                changes.Add(new Change(item, change.ChangeType));
            }
            // The date comes from this machine's clock rather than from a server.
            Changesets.Add(new Changeset(id, owner, DateTime.Now, comment, changes.ToArray(), workItems));
            return id;
        }
    }
}
