using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using JALMENIA.SourceControl.TFS;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Xunit;

namespace JALMENIA.SourceControl.Tests
{
    /// <summary>
    /// Each test gets its own server name and local folder, so workspaces and check-ins do not leak
    /// between tests.
    /// </summary>
    public class TfsTests
    {
        /// <summary>A server name of this test's own, so that the stand-in's state of other tests stays apart.</summary>
        readonly string Server = "tfs-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string Local = TestUtil.NewDir();

        static XmlNode Node(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// The default attributes give http on port 8080, matching the URI that Store builds.
        /// </summary>
        TfsProvider NewProvider(string attributes = "Protocol='http' Port='8080'")
        {
            var provider = new TfsProvider();
            string error;
            Assert.True(provider.Settings.LoadFromXmlNode(Node("<c ServerName='" + Server + "' " + attributes + " />"), out error), error);
            return provider;
        }

        TfsProvider Connected(string attributes = "Protocol='http' Port='8080'")
        {
            TfsProvider provider = NewProvider(attributes);
            provider.Connect();
            return provider;
        }

        /// <summary>The stand-in's own view of the collection, as another client of the server sees it.</summary>
        VersionControlServer Store(string collection = "")
        {
            // The URI must use the same host, scheme and port as the provider's settings, or it
            // names a different server.
            return (VersionControlServer)new TfsTeamProjectCollection(new Uri("http://" + Server + ":8080/tfs" + collection)).GetService(typeof(VersionControlServer));
        }

        string Write(string relative, string content)
        {
            string path = Path.Combine(Local, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Maps $/Proj to Local in a temporary workspace and checks in a.txt and sub/b.txt.</summary>
        TfsProvider WithProject()
        {
            TfsProvider provider = Connected();
            string error;
            // The download maps $/Proj to Local in the temporary workspace; AddFile below needs
            // the files to lie under a mapped folder.
            Assert.True(provider.DownloadFolder("$/Proj", VersionFilter.Latest, null, Local, true, out error), error);
            Assert.True(provider.AddFile(Write("a.txt", "one"), out error), error);
            Assert.True(provider.AddFile(Write("sub/b.txt", "b"), out error), error);
            Assert.True(provider.CheckIn(Local, "first", null, out error), error);
            return provider;
        }

        [Fact]
        public void ConnectionSettingsLoadSaveAndUris()
        {
            var settings = new TfsConnectionSettings();
            string error;
            // Each case lacks or spoils one attribute, and the load must fail with that case's own
            // error number at the start of the message.
            var cases = new[]
            {
                Tuple.Create("<c Protocol='http' Port='8080' />", "1200"),
                Tuple.Create("<c ServerName='s' Port='8080' />", "1201"),
                Tuple.Create("<c ServerName='s' Protocol='ftp' Port='8080' />", "1202"),
                Tuple.Create("<c ServerName='s' Protocol='http' />", "1203"),
                Tuple.Create("<c ServerName='s' Protocol='http' Port='80a' />", "1204"),
            };
            foreach (var c in cases)
            {
                Assert.False(settings.LoadFromXmlNode(Node(c.Item1), out error));
                Assert.StartsWith("Error " + c.Item2 + ".", error);
            }

            // The protocol is accepted in upper case and appears in lower case in the URI.
            Assert.True(settings.LoadFromXmlNode(Node("<c ServerName='srv' Protocol='HTTPS' Port='8443' Path='tfs/Coll' Login='u' Password='p' Domain='d' UseLogin='True' HasExistingWorkspace='True' WorkspaceName='ws' />"), out error), error);
            Assert.Equal("https://srv:8443/tfs/Coll", settings.RepositoryURI);
            // ServerFullName leaves out the collection path.
            Assert.Equal("https://srv:8443", settings.ServerFullName);
            Assert.True(settings.UseLogin && settings.HasExistingWorkspace);

            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("c");
                settings.SaveToXmlNode(writer, "tfs");
                writer.WriteEndElement();
            }
            var loaded = new TfsConnectionSettings();
            Assert.True(loaded.LoadFromXmlNode(Node(text.ToString()), out error), error);
            Assert.Equal(settings.RepositoryURI, loaded.RepositoryURI);
            Assert.Equal(new[] { "u", "p", "d", "ws" }, new[] { loaded.UserName, loaded.Password, loaded.Domain, loaded.WorkspaceName });
            // The password round-trips without being written as a plain attribute.
            Assert.DoesNotContain("Password=\"p\"", text.ToString());
            Assert.True(loaded.UseLogin && loaded.HasExistingWorkspace);

            // An empty port is refused, while an empty path is accepted. UseLogin is false when
            // its attribute is missing.
            Assert.True(loaded.LoadFromXmlNode(Node("<c ServerName='srv' Protocol='http' Port='' Path='' />"), out error) == false);
            Assert.True(loaded.LoadFromXmlNode(Node("<c ServerName='srv' Protocol='http' Port='80' Path='' />"), out error), error);
            Assert.Equal("http://srv:80", loaded.RepositoryURI);
            Assert.False(loaded.UseLogin);
        }

        [Fact]
        public void SettingsPanelShowsAndChecksTheSettings()
        {
            TfsProvider provider = NewProvider("Protocol='https' Port='8443' Path='tfs/Coll'");
            provider.Settings.Protocol = "https";
            using (var form = new Form())
            using (SettingsPanel panel = provider.CreateSettingsPanel())
            {
                form.Controls.Add(panel);
                form.Show();
                var port = TestUtil.Find<TextBox>(panel, "textPort");
                var server = TestUtil.Find<TextBox>(panel, "textServer");
                var preview = TestUtil.Find<TextBox>(panel, "textPreview");
                var windows = TestUtil.Find<CheckBox>(panel, "checkUseLogin");
                var login = TestUtil.Find<TextBox>(panel, "textLogin");
                var tabs = TestUtil.Find<TabControl>(panel, "tabControl1");
                Assert.Equal("8443", port.Text);
                Assert.Equal("8443", provider.Settings.Port);
                Assert.Equal("https://" + Server + ":8443/tfs/Coll", preview.Text);
                Assert.True(TestUtil.Find<RadioButton>(panel, "radioHttps").Checked);

                // Choosing a protocol resets the port to that protocol's default and updates the
                // settings and the preview at once.
                TestUtil.Find<RadioButton>(panel, "radioHttp").Checked = true;
                Assert.Equal("8080", port.Text);
                Assert.Equal("http", provider.Settings.Protocol);
                Assert.Equal("http://" + Server + ":8080/tfs/Coll", preview.Text);

                Assert.False(login.Enabled);
                // Clearing this checkbox enables the login fields and sets UseLogin to true.
                windows.Checked = false;
                Assert.True(login.Enabled && TestUtil.Find<TextBox>(panel, "textPassword").Enabled && TestUtil.Find<TextBox>(panel, "textDomain").Enabled);
                Assert.True(provider.Settings.UseLogin);
                // Validation returns the first problem found and an empty string when there is
                // none. Each step here clears one problem, so the next message surfaces.
                Assert.Equal("Login cannot be empty.", provider.ValidateSettingsPanel(panel));
                login.Text = "user";
                Assert.Equal("Password cannot be empty.", provider.ValidateSettingsPanel(panel));
                TestUtil.Find<TextBox>(panel, "textPassword").Text = "pw";
                TestUtil.Find<RadioButton>(panel, "radioExistingWS").Checked = true;
                Assert.Equal("Workspace name cannot be empty.", provider.ValidateSettingsPanel(panel));
                TestUtil.Find<RadioButton>(panel, "radioTemporaryWS").Checked = true;
                Assert.False(provider.Settings.HasExistingWorkspace);
                Assert.Equal(string.Empty, provider.ValidateSettingsPanel(panel));
                port.Text = "80x";
                Assert.Equal("Invalid port number.", provider.ValidateSettingsPanel(panel));
                port.Text = "8080";
                server.Text = "bad:name";
                Assert.Equal("Invalid server name.", provider.ValidateSettingsPanel(panel));
                // An invalid server name replaces the URI preview with the error text.
                Assert.Equal("Invalid server name.", preview.Text);
                server.Text = string.Empty;
                Assert.Equal("Server name cannot be empty.", provider.ValidateSettingsPanel(panel));

                // Leaving the first tab with invalid settings shows one message box and keeps the
                // first tab selected.
                Assert.Equal(1, TestUtil.AnswerMessageBoxes(() => tabs.SelectedIndex = 1));
                Assert.Equal(0, tabs.SelectedIndex);
                server.Text = Server;
                tabs.SelectedIndex = 1;
                Assert.Equal(1, tabs.SelectedIndex);
            }
        }

        [Fact]
        public void VerifySettingsAndConnect()
        {
            TfsProvider provider = NewProvider("Protocol='http' Port='8080' Login='user' Password='pw' Domain='DOM' UseLogin='True'");
            string error;
            Assert.True(provider.VerifySettings(out error), error);
            provider.Connect();
            Assert.True(provider.Label("$/", "whose", "c", out error), error);
            Assert.Equal("DOM\\user", provider.GetHistory("$/", true, out error).Single().Author);
            provider.Disconnect();

            provider = Connected();
            Assert.True(provider.Label("$/", "mine", "c", out error), error);
            // Without a login, the author is the current Windows user.
            Assert.Equal(Environment.UserName, provider.GetHistory("$/", true, out error).Single(l => l.Label == "mine").Author);

            // Each change adds a problem that is checked earlier than the previous one, so its
            // message replaces the previous one.
            provider.Settings.UseLogin = true;
            provider.Settings.UserName = string.Empty;
            Assert.False(provider.VerifySettings(out error));
            Assert.Equal("Login cannot be empty.", error);
            provider.Settings.Port = "x";
            Assert.False(provider.VerifySettings(out error));
            Assert.Equal("Invalid port number.", error);
            provider.Settings.ServerName = string.Empty;
            Assert.False(provider.VerifySettings(out error));
            Assert.Equal("Server name cannot be empty.", error);
        }

        [Fact]
        public void DialogListsTheProjectCollections()
        {
            // Connecting with these paths creates the collections One and Two; the dialog lists
            // them without the "tfs/" prefix.
            Connected("Protocol='http' Port='8080' Path='tfs/One'");
            Connected("Protocol='http' Port='8080' Path='tfs/Two'");
            TfsProvider provider = NewProvider();
            using (var host = new Form())
            using (SettingsPanel panel = provider.CreateSettingsPanel())
            {
                host.Controls.Add(panel);
                host.Show();
                string[] listed = null;
                TestUtil.AnswerForms(() => new SelectProjectCollectionForm(provider).ShowDialog(), form => form is SelectProjectCollectionForm, form =>
                {
                    listed = TestUtil.Find<ListBox>(form, "listCollections").Items.Cast<string>().ToArray();
                    form.DialogResult = DialogResult.Cancel;
                });
                Assert.Equal(new[] { "One", "Two" }, listed);

                // The panel's browse button opens the dialog; its OK takes the selected collection.
                Assert.Equal(1, TestUtil.AnswerForms(() => TestUtil.Find<Button>(panel, "buttonBrowseProjectCollections").PerformClick(),
                    form => form is SelectProjectCollectionForm, form =>
                    {
                        TestUtil.Find<ListBox>(form, "listCollections").SelectedItem = "Two";
                        form.DialogResult = DialogResult.OK;
                    }));
                // OK writes the full path back to the settings and to the panel's text box.
                Assert.Equal("tfs/Two", provider.Settings.PathOnServer);
                Assert.Equal("tfs/Two", TestUtil.Find<TextBox>(panel, "textPath").Text);
            }
        }

        [Fact]
        public void DialogListsTheWorkspaces()
        {
            // A workspace owned by another user is not listed. Columns are name, then mappings as
            // "server = local", then an empty third column.
            Store().CreateWorkspace("first", Environment.UserName).Map("$/A", Local);
            Store().CreateWorkspace("second", Environment.UserName);
            Store().CreateWorkspace("someone's", "someone");
            // The dialog opens with the workspace named in the settings already selected.
            TfsProvider provider = NewProvider("Protocol='http' Port='8080' HasExistingWorkspace='True' WorkspaceName='second'");
            using (var host = new Form())
            using (SettingsPanel panel = provider.CreateSettingsPanel())
            {
                host.Controls.Add(panel);
                host.Show();
                TestUtil.Find<TabControl>(panel, "tabControl1").SelectedIndex = 2;
                string[][] listed = null;
                string selected = null;
                TestUtil.AnswerForms(() => TestUtil.Find<Button>(panel, "buttonWorkspaceBrowse").PerformClick(), form => form is SelectWorkspaceForm, form =>
                {
                    var list = TestUtil.Find<ListView>(form, "listWorkspaces");
                    listed = list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray()).ToArray();
                    selected = ((SelectWorkspaceForm)form).Workspace;
                    list.Items[0].Selected = true;
                    form.DialogResult = DialogResult.OK;
                });
                Assert.Equal(new[] { new[] { "first", "$/A = " + Local, "" }, new[] { "second", "", "" } }, listed);
                Assert.Equal("second", selected);
                Assert.Equal("first", provider.Settings.WorkspaceName);
            }
        }

        [Fact]
        public void TemporaryWorkspaceAddCheckInListHistoryLabelAndDownload()
        {
            TfsProvider provider = WithProject();
            string error;
            // Unlike the svn listing, a TFS listing includes the queried folder itself; everything
            // is at changeset 1.
            var files = provider.GetFilesList("$/Proj", VersionFilter.Latest, null, true, out error);
            Assert.Equal(new[] { "$/Proj", "$/Proj/a.txt", "$/Proj/sub", "$/Proj/sub/b.txt" }, files.Select(i => i.Path).ToArray());
            Assert.Equal(new[] { SCItemType.Folder, SCItemType.File, SCItemType.Folder, SCItemType.File }, files.Select(i => i.ItemType).ToArray());
            Assert.All(files, i => Assert.Equal("1", i.Version));
            Assert.Equal(new[] { "$/Proj", "$/Proj/a.txt", "$/Proj/sub" }, provider.GetFilesList("$/Proj", VersionFilter.Latest, null, false, out error).Select(i => i.Path).ToArray());
            // Listing the root returns the team projects as items of type Project.
            var projects = provider.GetFilesList("$/", VersionFilter.Latest, null, false, out error);
            Assert.Equal("$/Proj", projects.Single().Path);
            Assert.Equal(SCItemType.Project, projects.Single().ItemType);

            // Taken after changeset 1 and before changeset 2, so the Date filter below resolves to
            // the first content.
            DateTime afterFirst = DateTime.Now;
            string a = Path.Combine(Local, "a.txt");
            Assert.True(provider.CheckOut(a, out error), error);
            File.WriteAllText(a, "two");
            Assert.True(provider.CheckIn(Local, "second", null, out error), error);
            Assert.True(provider.Label("$/Proj", "L2", "labelled", out error), error);
            File.WriteAllText(a, "three");
            Assert.True(provider.CheckOut(a, out error), error);
            Assert.True(provider.CheckIn(Local, "third", null, out error), error);

            var history = provider.GetHistory("$/Proj/a.txt", false, out error);
            Assert.Equal(new[] { "3", "2", "1" }, history.Select(i => i.Version).ToArray());
            Assert.Equal(new[] { "Edit", "Edit", "Add" }, history.Select(i => i.Label).ToArray());
            Assert.Equal(Environment.UserName, history[0].Author);
            Assert.Equal(new[] { "Edit", "Edit", "Add" }, provider.GetHistory("$/Proj", false, out error).Select(i => i.Label).ToArray());
            // In label mode the entry's version is the changeset the label was applied at.
            var label = provider.GetHistory("$/Proj/a.txt", true, out error).Single();
            Assert.Equal(new[] { "L2", "2", "labelled" }, new[] { label.Label, label.Version, label.Comment });

            var versions = new[]
            {
                Tuple.Create(VersionFilter.ChangeSet, (object)1, "one"),
                Tuple.Create(VersionFilter.Date, (object)afterFirst, "one"),
                Tuple.Create(VersionFilter.Label, (object)"L2", "two"),
                Tuple.Create(VersionFilter.Latest, (object)null, "three"),
            };
            foreach (var version in versions)
            {
                string folder = TestUtil.NewDir();
                Assert.True(provider.DownloadFolder("$/Proj", version.Item1, version.Item2, folder, true, out error), error);
                Assert.Equal(version.Item3, File.ReadAllText(Path.Combine(folder, "a.txt")));
                Assert.True(File.Exists(Path.Combine(folder, "sub", "b.txt")));
                string file = Path.Combine(TestUtil.NewDir(), "a.txt");
                Assert.True(provider.DownloadFile("$/Proj/a.txt", version.Item1, version.Item2, file, out error), error);
                Assert.Equal(version.Item3, File.ReadAllText(file));
            }
            string top = TestUtil.NewDir();
            Assert.True(provider.DownloadFolder("$/Proj", VersionFilter.Latest, null, top, false, out error), error);
            Assert.False(File.Exists(Path.Combine(top, "sub", "b.txt")));
            var atFirst = provider.GetFilesList("$/Proj", VersionFilter.ChangeSet, 1, true, out error);
            Assert.Equal(files.Select(i => i.Path), atFirst.Select(i => i.Path));
            Assert.All(atFirst, i => Assert.Equal("1", i.Version));
            // TFS versions are changesets, so the Version filter throws.
            Assert.Throws<NotImplementedException>(() => provider.GetFilesList("$/Proj", VersionFilter.Version, 1, false, out error));
            Assert.False(provider.DownloadFile("$/Proj/none.txt", VersionFilter.Latest, null, Path.Combine(top, "none.txt"), out error));
            Assert.Contains("$/Proj/none.txt", error);

            // The temporary workspace lives only while connected, and Disconnect deletes it.
            Assert.Single(Store().QueryWorkspaces(null, null, null));
            provider.Disconnect();
            Assert.Empty(Store().QueryWorkspaces(null, null, null));
        }

        [Fact]
        public void UndoDeleteAndLockedFromASecondWorkspace()
        {
            TfsProvider provider = WithProject();
            string a = Path.Combine(Local, "a.txt");
            string error;
            Assert.True(provider.CheckOut(a, out error), error);
            File.WriteAllText(a, "changed");
            Assert.True(provider.UndoCheckOut(a, out error), error);
            Assert.Equal("one", File.ReadAllText(a));
            // A path outside every mapping cannot be checked out.
            Assert.False(provider.CheckOut(Path.Combine(TestUtil.NewDir(), "x.txt"), out error));
            Assert.Contains("is not mapped", error);
            Assert.False(provider.AddFile(a, out error));
            Assert.Contains("already exists", error);

            // The local file goes at once, but the deletion stays pending until the check-in.
            Assert.True(provider.DeleteFile(a, out error), error);
            Assert.False(File.Exists(a));
            Assert.True(provider.CheckIn(Local, "deleted", null, out error), error);
            Assert.Equal(new[] { "$/Proj", "$/Proj/sub", "$/Proj/sub/b.txt" }, provider.GetFilesList("$/Proj", VersionFilter.Latest, null, true, out error).Select(i => i.Path).ToArray());
            Assert.Equal("Delete", provider.GetHistory("$/Proj/a.txt", false, out error)[0].Label);

            string b = Path.Combine(Local, "sub", "b.txt");
            // IsLocked accepts server and local paths and reports a checkout held by another
            // workspace; a checkout held by the same workspace does not count.
            Assert.False(provider.IsLocked("$/Proj/sub/b.txt"));
            TfsProvider second = Connected();
            string secondLocal = TestUtil.NewDir();
            Assert.True(second.DownloadFolder("$/Proj", VersionFilter.Latest, null, secondLocal, true, out error), error);
            Assert.True(second.CheckOut(Path.Combine(secondLocal, "sub", "b.txt"), out error), error);
            Assert.True(provider.IsLocked("$/Proj/sub/b.txt"));
            Assert.True(provider.IsLocked(b));
            Assert.False(second.IsLocked(Path.Combine(secondLocal, "sub", "b.txt")));
        }

        [Fact]
        public void WorkItemsAndAnExistingWorkspace()
        {
            TfsProvider provider = WithProject();
            string error;
            File.WriteAllText(Path.Combine(Local, "a.txt"), "two");
            Assert.True(provider.CheckOut(Path.Combine(Local, "a.txt"), out error), error);
            // The work item ids are associated with the changeset; an unknown id fails the whole
            // check-in.
            Assert.True(provider.CheckIn(Local, "fixes", new[] { 7, 9 }, out error), error);
            Changeset changeset = Store().QueryHistory("$/Proj", VersionSpec.Latest, 0, RecursionType.Full, null, null, null, 1, false, false).Single();
            Assert.Equal(new[] { 7, 9 }, changeset.WorkItems.Select(w => w.WorkItem.Id).ToArray());
            Assert.Equal(WorkItemCheckinAction.Associate, changeset.WorkItems[0].CheckinAction);
            Assert.Empty(Store().QueryHistory("$/Proj", VersionSpec.Latest, 0, RecursionType.Full, null, null, null, 2, false, false)[1].WorkItems);
            Assert.True(provider.CheckOut(Path.Combine(Local, "a.txt"), out error), error);
            Assert.False(provider.CheckIn(Local, "no such work item", new[] { 0 }, out error));
            Assert.Contains("work item", error);

            // An existing workspace keeps its mapping on the server after the download, as
            // GetWorkspace shows.
            Store().CreateWorkspace("mine", Environment.UserName);
            TfsProvider existing = Connected("Protocol='http' Port='8080' HasExistingWorkspace='True' WorkspaceName='mine'");
            string mine = TestUtil.NewDir();
            Assert.True(existing.DownloadFolder("$/Proj", VersionFilter.Latest, null, mine, true, out error), error);
            Assert.Equal("two", File.ReadAllText(Path.Combine(mine, "a.txt")));
            Assert.Equal(mine, Store().GetWorkspace("mine", Environment.UserName).Folders.Single().LocalItem);

            existing.Settings.WorkspaceName = "nope";
            Assert.False(existing.DownloadFolder("$/Proj", VersionFilter.Latest, null, mine, true, out error));
            // An unknown workspace is reported as "name;owner".
            Assert.Equal("The workspace nope;" + Environment.UserName + " does not exist.", error);
        }
    }
}
