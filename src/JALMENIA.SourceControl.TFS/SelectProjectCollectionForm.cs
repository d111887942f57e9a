/*
 * Fills a list with the project collection names of the server in the provider's settings when the
 * form loads, and hands back the chosen name through SelectedProjectCollection after the dialog
 * closes. The provider comes through the constructor. If the query fails, the form shows the error
 * and sets the dialog result to Abort.
 */
namespace JALMENIA.SourceControl.TFS
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Lists the project collections of the settings' server to pick one from.
    /// </summary>
    public partial class SelectProjectCollectionForm : Form
    {
        readonly TfsProvider Provider;

        public SelectProjectCollectionForm(TfsProvider provider)
        {
            InitializeComponent();
            Provider = provider;
        }

        public string SelectedProjectCollection
        {
            // This is null when nothing is selected, for example when the server has no
            // collections.
            get { return listCollections.SelectedItem as string; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            TfsConnectionSettings settings = Provider.Settings;
            try
            {
                var dllKeeper = new TfsAssemblyKeeper();
                // The configuration server's address is the settings' ServerFullName with "/tfs"
                // appended.
                string url = settings.ServerFullName + "/tfs";
                MyTfsConfigurationServer server = settings.UseLogin
                    ? new MyTfsConfigurationServer(dllKeeper, url, settings.UserName, settings.Password, settings.Domain)
                    : new MyTfsConfigurationServer(dllKeeper, url);
                // The server is authenticated before its catalog is queried.
                server.Authenticate();
                foreach (MyCatalogNode node in server.CatalogNode.QueryChildren(new[] { MyCatalogResourceTypes.ProjectCollection }, false, MyCatalogQueryOptions.None))
                    listCollections.Items.Add(node.Resource.DisplayName);
            }
            catch (Exception ex)
            {
                // For a TargetInvocationException, ErrorText shows the inner exception's message.
                MessageBox.Show(TfsProvider.ErrorText(ex), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Abort;
                return;
            }
            // The first collection is preselected, so pressing OK at once still gives a name.
            if (listCollections.Items.Count > 0)
                listCollections.SelectedIndex = 0;
        }
    }
}
