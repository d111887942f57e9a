/*
 * Lists the authenticated user's workspaces on this machine and lets one be picked. The caller
 * opens the form through ShowDialog(provider, workspace), which stores the provider and the name
 * to preselect before the form loads. OnLoad then queries the provider's version control server,
 * so the provider must already be connected, and adds one row per workspace with its folder
 * mappings and comment. Workspace gives the chosen row's name after the dialog closes.
 */
namespace JALMENIA.SourceControl.TFS
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Lists the workspaces of the connected user on this machine to pick one from.
    /// </summary>
    public partial class SelectWorkspaceForm : Form
    {
        TfsProvider Provider;
        string InitialWorkspace;

        public SelectWorkspaceForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The name of the workspace chosen.
        /// </summary>
        public string Workspace
        {
            // The list allows a single selection, so this is the only selected row, or an empty
            // string when none is selected.
            get { return listWorkspaces.SelectedItems.Count > 0 ? listWorkspaces.SelectedItems[0].Text : string.Empty; }
        }

        /// <summary>
        /// Shows the workspaces of the connected provider, with the given one selected.
        /// </summary>
        public DialogResult ShowDialog(TfsProvider provider, string workspace)
        {
            // Both fields are set before ShowDialog because OnLoad reads them.
            Provider = provider;
            InitialWorkspace = workspace;
            return ShowDialog();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                MyVersionControlServer vcs = Provider.VersionControlServer;
                foreach (MyWorkspace workspace in vcs.QueryWorkspaces(null, vcs.AuthenticatedUser, Environment.MachineName))
                {
                    var properties = new WorkspaceProperties
                    {
                        Name = workspace.Name,
                        Folders = string.Join("; ", workspace.Folders.Select(f => f.ServerItem + " = " + f.LocalItem).ToArray()),
                        Comment = workspace.Comment
                    };
                    var item = new ListViewItem(new[] { properties.Name, properties.Folders, properties.Comment });
                    // The name match ignores case, and an empty or unknown name leaves no row
                    // selected.
                    item.Selected = string.Equals(properties.Name, InitialWorkspace, StringComparison.OrdinalIgnoreCase);
                    listWorkspaces.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(TfsProvider.ErrorText(ex), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Abort lets the caller tell a failed listing from a cancel.
                DialogResult = DialogResult.Abort;
            }
        }
    }
}
