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

            Assert.True(settings.LoadFromXmlNode(Node("<c ServerName='srv' Protocol='HTTPS' Port='8443' Path='tfs/Coll' Login='u' Password='p' Domain='d' UseLogin='True' HasExistingWorkspace='True' WorkspaceName='ws' />"), out error), error);
            Assert.Equal("https://srv:8443/tfs/Coll", settings.RepositoryURI);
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
            Assert.True(loaded.UseLogin && loaded.HasExistingWorkspace);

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

                TestUtil.Find<RadioButton>(panel, "radioHttp").Checked = true;
                Assert.Equal("8080", port.Text);
                Assert.Equal("http", provider.Settings.Protocol);
                Assert.Equal("http://" + Server + ":8080/tfs/Coll", preview.Text);

                Assert.False(login.Enabled);
                windows.Checked = false;
                Assert.True(login.Enabled && TestUtil.Find<TextBox>(panel, "textPassword").Enabled && TestUtil.Find<TextBox>(panel, "textDomain").Enabled);
                Assert.True(provider.Settings.UseLogin);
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
                Assert.Equal("Invalid server name.", preview.Text);
                server.Text = string.Empty;
                Assert.Equal("Server name cannot be empty.", provider.ValidateSettingsPanel(panel));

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
            Assert.Equal(Environment.UserName, provider.GetHistory("$/", true, out error).Single(l => l.Label == "mine").Author);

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
                Assert.Equal("tfs/Two", provider.Settings.PathOnServer);
                Assert.Equal("tfs/Two", TestUtil.Find<TextBox>(panel, "textPath").Text);
            }
        }
    }
}
