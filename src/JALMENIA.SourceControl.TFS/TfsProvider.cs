using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace JALMENIA.SourceControl.TFS
{
    /// <summary>
    /// The TFS part's start: the host creates it, loads its Settings, connects it and calls its
    /// operations, which drive the TFS client libraries through the wrappers. Each operation
    /// gives a bool or a list, and the error text through error.
    /// </summary>
    public class TfsProvider : SourceControlProvider
    {
        public readonly TfsConnectionSettings Settings;

        TfsAssemblyKeeper dllKeeper;
        MyTfsConnection connection;
        MyVersionControlServer vcs;
        TfsVersion serverVersion;
        MyWorkspace temporaryWorkspace;

        public TfsProvider()
        {
            Settings = new TfsConnectionSettings { Provider = this };
        }

        internal MyVersionControlServer VersionControlServer
        {
            get { return vcs; }
        }

        /// <summary>
        /// A settings panel showing Settings.
        /// </summary>
        public SettingsPanel CreateSettingsPanel()
        {
            var panel = new SettingsPanel();
            panel.UpdateView(Settings);
            return panel;
        }

        /// <summary>
        /// The panel's full check, for the host's OK: an empty string when the input is valid.
        /// </summary>
        public string ValidateSettingsPanel(SettingsPanel panel)
        {
            return panel.ValidateInputData(true);
        }

        /// <summary>
        /// Checks the settings before a connection: the server name, the port and, when UseLogin
        /// is set, the login.
        /// </summary>
        public bool VerifySettings(out string error)
        {
            int port;
            error = string.Empty;
            if (string.IsNullOrEmpty(Settings.ServerName))
                error = "Server name cannot be empty.";
            else if (!string.IsNullOrEmpty(Settings.Port) && !int.TryParse(Settings.Port, out port))
                error = "Invalid port number.";
            else if (Settings.UseLogin && string.IsNullOrEmpty(Settings.UserName))
                error = "Login cannot be empty.";
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Connects to the project collection of the settings; a failure throws with its message.
        /// </summary>
        public void Connect()
        {
            Disconnect();
            try
            {
                dllKeeper = new TfsAssemblyKeeper();
                string uri = Settings.RepositoryURI;
                if (dllKeeper.ClientVersion < TfsVersion.Tfs2010)
                    connection = Settings.UseLogin
                        ? new MyTeamFoundationServer(dllKeeper, uri, Settings.UserName, Settings.Password, Settings.Domain)
                        : new MyTeamFoundationServer(dllKeeper, uri);
                else
                    connection = Settings.UseLogin
                        ? new MyTfsTeamProjectCollection(dllKeeper, uri, Settings.UserName, Settings.Password, Settings.Domain)
                        : new MyTfsTeamProjectCollection(dllKeeper, uri);
                connection.Authenticate();
                serverVersion = connection.DetectServerVersion();
                vcs = connection.GetVersionControlServer();
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException(ErrorText(e), e);
            }
        }

        /// <summary>
        /// Deletes the temporary workspace, if one was made, and lets the version control server go.
        /// </summary>
        public void Disconnect()
        {
            if (temporaryWorkspace != null)
            {
                temporaryWorkspace.Delete();
                temporaryWorkspace = null;
            }
            if (vcs != null)
            {
                vcs.Dispose();
                vcs = null;
            }
        }

        internal static string ErrorText(Exception e)
        {
            return e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message;
        }

        /// <summary>
        /// Runs an operation that gives a wrapper's error text (null for none); what it throws
        /// becomes the error text too, but for a version filter that has no version spec.
        /// </summary>
        static bool Run(Func<string> operation, out string error)
        {
            try
            {
                error = operation() ?? string.Empty;
            }
            catch (Exception e) when (!(e is NotImplementedException))
            {
                error = ErrorText(e);
            }
            return string.IsNullOrEmpty(error);
        }

        MyVersionSpec GetVersionSpec(VersionFilter filterType, object filterObject)
        {
            switch (filterType)
            {
                case VersionFilter.Latest:
                    return MyVersionSpec.Latest(dllKeeper);
                case VersionFilter.ChangeSet:
                    return MyVersionSpec.ParseSingleSpec(dllKeeper, "C" + filterObject, null);
                case VersionFilter.Date:
                    return MyVersionSpec.ParseSingleSpec(dllKeeper, "D" + ((DateTime)filterObject).ToString("o", CultureInfo.InvariantCulture), null);
                case VersionFilter.Label:
                    return MyVersionSpec.ParseSingleSpec(dllKeeper, "L" + filterObject, null);
                default:
                    throw new NotImplementedException(String.Format("LoadVersion: Filter = {0} - {1}.", ((int)filterType).ToString(), filterType.ToString()));
            }
        }

        /// <summary>
        /// The items at the path; the root $/ lists the team projects.
        /// </summary>
        public List<SCItemVersion> GetFilesList(string path, VersionFilter filterType, object filterObject, bool includeSubFolders, out string error)
        {
            var result = new List<SCItemVersion>();
            Run(() =>
            {
                if (path == "$/")
                {
                    foreach (MyTeamProject project in vcs.GetAllTeamProjects(true))
                        result.Add(new SCItemVersion(project.ServerItem, SCItemType.Project, string.Empty, string.Empty, DateTime.Now, string.Empty));
                    return null;
                }
                int recursion = includeSubFolders ? MyRecursionType.Full : MyRecursionType.OneLevel;
                MyItemSet items = filterType == VersionFilter.Latest
                    ? vcs.GetItems(path, recursion)
                    : vcs.GetItems(path, GetVersionSpec(filterType, filterObject), recursion, MyDeletedState.NonDeleted, MyItemType.Any, false);
                foreach (MyVersionControlItem item in items.Items)
                    result.Add(new SCItemVersion(item.ServerItem, item.ItemType == MyItemType.Folder ? SCItemType.Folder : SCItemType.File,
                        item.ChangesetId, string.Empty, DateTime.Now, string.Empty));
                return null;
            }, out error);
            return string.IsNullOrEmpty(error) ? result : null;
        }

        /// <summary>
        /// The changesets of the path, newest first, each with its action there; with onlyLabels,
        /// the labels on the path instead.
        /// </summary>
        public List<SCItemVersion> GetHistory(string path, bool onlyLabels, out string error)
        {
            var result = new List<SCItemVersion>();
            Run(() =>
            {
                if (onlyLabels)
                {
                    foreach (MyVersionControlLabel label in vcs.QueryLabels(null, null, null, true, path, null, false))
                    {
                        int changeset = label.Items.Select(i => int.Parse(i.ChangesetId)).DefaultIfEmpty(0).Max();
                        result.Add(new SCItemVersion(path, SCItemType.FileVersion, changeset.ToString(), label.OwnerName, DateTime.Now, label.Name, label.Comment));
                    }
                    return null;
                }
                foreach (MyChangeset changeset in vcs.QueryHistory(path, MyVersionSpec.Latest(dllKeeper), 0, MyRecursionType.Full, null, null, null, int.MaxValue, true, false))
                {
                    List<MyChange> changes = changeset.Changes;
                    MyChange own = changes.FirstOrDefault(c => string.Equals(c.Item.ServerItem, path, StringComparison.OrdinalIgnoreCase));
                    string action = own != null ? own.ChangeType
                        : string.Join(", ", changes.Select(c => c.ChangeType).Distinct().OrderBy(s => s).ToArray());
                    result.Add(new SCItemVersion(path, SCItemType.FileVersion, changeset.ChangesetId.ToString(), changeset.Owner, changeset.CreationDate, action, string.Empty));
                }
                return null;
            }, out error);
            return string.IsNullOrEmpty(error) ? result : null;
        }

        /// <summary>
        /// Labels the path, fully recursive, at the latest version; an existing label of that name is replaced.
        /// </summary>
        public bool Label(string path, string labelName, string comment, out string error)
        {
            return Run(() =>
            {
                var label = new MyVersionControlLabel(dllKeeper, vcs, labelName, vcs.AuthenticatedUser, null, comment);
                var itemSpec = new MyLabelItemSpec(dllKeeper, new MyItemSpec(dllKeeper, path, MyRecursionType.Full), MyVersionSpec.Latest(dllKeeper), false);
                vcs.CreateLabel(label, new[] { itemSpec }, MyLabelChildOption.Replace);
                return null;
            }, out error);
        }

        /// <summary>
        /// The settings' existing workspace or, with a temporary one chosen, the one made for this
        /// connection.
        /// </summary>
        MyWorkspace GetWorkspace()
        {
            if (!Settings.HasExistingWorkspace)
            {
                if (temporaryWorkspace == null)
                    temporaryWorkspace = vcs.CreateWorkspace("JALMENIA_" + Guid.NewGuid().ToString("N"), vcs.AuthenticatedUser);
                return temporaryWorkspace;
            }
            return vcs.GetWorkspace(Settings.WorkspaceName, vcs.AuthenticatedUser);
        }

        /// <summary>
        /// Maps the server folder to the local one in the workspace and gets it at the version.
        /// </summary>
        public bool DownloadFolder(string sourceFolder, VersionFilter filterType, object filterObject, string localFolder, bool includeSubFolders, out string error)
        {
            return Run(() =>
            {
                MyWorkspace workspace = GetWorkspace();
                if (workspace.IsDeleted)
                    return "The workspace " + workspace.Name + " has been deleted.";
                string local = Path.GetFullPath(localFolder).TrimEnd(Path.DirectorySeparatorChar);
                foreach (MyWorkingFolder folder in workspace.Folders)
                {
                    if (string.Equals(Path.GetFullPath(folder.LocalItem).TrimEnd(Path.DirectorySeparatorChar), local, StringComparison.OrdinalIgnoreCase))
                        workspace.DeleteMapping(folder);
                }
                workspace.Map(sourceFolder, localFolder);
                var request = new MyGetRequest(dllKeeper,
                    new MyItemSpec(dllKeeper, sourceFolder, includeSubFolders ? MyRecursionType.Full : MyRecursionType.OneLevel),
                    GetVersionSpec(filterType, filterObject));
                return workspace.Get(new[] { request }, MyGetOptions.GetAll | MyGetOptions.Overwrite).GetFailureMessage().Trim();
            }, out error);
        }

        public bool DownloadFile(string sourceFile, VersionFilter filterType, object filterObject, string localFile, out string error)
        {
            return Run(() =>
            {
                vcs.GetItem(sourceFile, GetVersionSpec(filterType, filterObject)).DownloadFile(localFile);
                return null;
            }, out error);
        }

        /// <summary>
        /// Runs the operation on the workspace that maps the local path.
        /// </summary>
        bool InWorkspace(string localPath, Func<MyWorkspace, string> operation, out string error)
        {
            return Run(() =>
            {
                MyWorkspace workspace = vcs.TryGetWorkspace(localPath);
                return workspace == null ? "The path " + localPath + " is not mapped in a workspace." : operation(workspace);
            }, out error);
        }

        public bool CheckOut(string localFile, out string error)
        {
            return InWorkspace(localFile, w => w.PendEdit(new[] { localFile }), out error);
        }

        public bool AddFile(string localFile, out string error)
        {
            return InWorkspace(localFile, w => w.PendAdd(localFile), out error);
        }

        public bool DeleteFile(string localFile, out string error)
        {
            return InWorkspace(localFile, w => w.PendDelete(localFile), out error);
        }

        public bool UndoCheckOut(string localPath, out string error)
        {
            return InWorkspace(localPath, w => w.Undo(w.GetPendingChanges(new[] { localPath })), out error);
        }

        /// <summary>
        /// Checks in the changes pending under the folder, with the work items given.
        /// </summary>
        public bool CheckIn(string localFolder, string comment, int[] workItemIds, out string error)
        {
            return InWorkspace(localFolder, workspace =>
            {
                MyPendingChange[] changes = workspace.GetPendingChanges(new[] { localFolder });
                if (workItemIds != null && workItemIds.Length > 0)
                {
                    var collection = connection as MyTfsTeamProjectCollection;
                    MyWorkItemStore store = collection != null
                        ? new MyWorkItemStore(dllKeeper, collection)
                        : new MyWorkItemStore(dllKeeper, (MyTeamFoundationServer)connection);
                    MyWorkItemCheckinInfo[] workItems = workItemIds
                        .Select(id => new MyWorkItemCheckinInfo(dllKeeper, store.GetWorkItem(id), new MyWorkItemCheckinAction(dllKeeper)))
                        .ToArray();
                    return workspace.CheckIn(changes, comment, workItems);
                }
                if (serverVersion >= TfsVersion.Tfs2010)
                    return workspace.CheckIn(new MyWorkspaceCheckInParameters(dllKeeper, changes, comment));
                return workspace.CheckIn(changes, comment);
            }, out error);
        }

        /// <summary>
        /// True when another workspace has a change pending on the file.
        /// </summary>
        public bool IsLocked(string sourceFile)
        {
            try
            {
                return vcs.GetExtendedItems(sourceFile, MyDeletedState.NonDeleted, MyItemType.Any).Any(i => i.HasOtherPendingChange);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
