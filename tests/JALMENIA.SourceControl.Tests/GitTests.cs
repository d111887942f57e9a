using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using JALMENIA.SourceControl.Git;
using Microsoft.Win32;
using Xunit;

namespace JALMENIA.SourceControl.Tests
{
    public class GitTests
    {
        readonly string Bare;
        readonly string Work;
        readonly GitProvider Provider;

        public GitTests()
        {
            GitClient.UtilExe = "git";
            Bare = TestUtil.NewDir();
            Work = TestUtil.NewDir();
            Git(Bare, "init -q --bare -b master");
            Git(Work, "init -q -b master");
            Git(Work, "config user.name \"Test User\"");
            Git(Work, "config user.email test@example.com");
            Provider = new GitProvider();
            string error;
            Assert.True(Provider.Data.LoadFromXmlNode(Node("<c Protocol='file' ServerName='" + Bare.TrimStart('/') + "' LocalRepo='" + Work + "' Branch='master' HasRemote='1' Login='' />"), out error), error);
        }

        static string Git(string dir, string args)
        {
            return TestUtil.Run("git", args, dir);
        }

        static XmlNode Node(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        string Commit(string file, string content, string message)
        {
            string path = Path.Combine(Work, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            Git(Work, "add -A");
            Git(Work, "commit -q -m \"" + message + "\"");
            return Git(Work, "rev-parse HEAD").Trim();
        }

        [Fact]
        public void ConnectionSettingsLoadCheckParseAndSave()
        {
            var settings = new GitConnectionSettings();
            string error;
            var cases = new[]
            {
                Tuple.Create("<c ServerName='s' Login='' />", "1201"),
                Tuple.Create("<c Protocol='svn' ServerName='s' Login='' />", "1202"),
                Tuple.Create("<c Protocol='http' Port='80x' ServerName='s' Login='' />", "1204"),
                Tuple.Create("<c Protocol='http' Login='' />", "1200"),
                Tuple.Create("<c Protocol='http' ServerName='s' />", "1301"),
                Tuple.Create("<c Protocol='http' ServerName='s' Login='u' />", "1302"),
            };
            foreach (var c in cases)
            {
                Assert.False(settings.LoadFromXmlNode(Node(c.Item1), out error));
                Assert.StartsWith("Error " + c.Item2 + ".", error);
            }

            Assert.True(settings.LoadFromXmlNode(Node("<c Protocol='HTTPS' ServerName='host:8443/group/repo/' Login='u' Password=' p ' HasRemote='1' Branch='dev' LocalRepo='/w' />"), out error), error);
            Assert.Equal("https", settings.Protocol);
            Assert.Equal("host", settings.ServerName);
            Assert.Equal("8443", settings.Port);
            Assert.Equal("group/repo/", settings.RepoPath);
            Assert.Equal("https://host:8443/group/repo/", settings.LongServerName);
            Assert.Equal(" p ", settings.Password);

            Assert.True(settings.LoadFromXmlNode(Node("<c Protocol='ssh' ServerName='host/repo.git' Login='' />"), out error), error);
            Assert.Equal("ssh://git@host/repo.git/", settings.LongServerName);

            Assert.True(settings.LoadFromXmlNode(Node("<c Protocol='http' ServerName='host' Port='8080' Path='/r' Login='' />"), out error), error);
            Assert.Equal("http://host:8080/r/", settings.LongServerName);
            Assert.False(settings.HasRemoteRepository);

            Assert.True(settings.LoadFromXmlNode(Node("<c Protocol='file' ServerName='C:\\repos\\a' Login='' />"), out error), error);
            Assert.Equal("C:/repos/a", settings.ServerName);
            Assert.Equal("file:///C:/repos/a", settings.LongServerName);

            settings.Protocol = "http";
            settings.ParseServerName("srv:");
            Assert.Equal("srv", settings.ServerName);
            Assert.Equal(string.Empty, settings.Port);

            Provider.Data.Username = "user";
            Provider.Data.Password = "s3cret";
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("c");
                Provider.Data.SaveToXmlNode(writer, "git");
                writer.WriteEndElement();
            }
            var loaded = new GitConnectionSettings();
            Assert.True(loaded.LoadFromXmlNode(Node(text.ToString()), out error), error);
            Assert.Equal(Provider.Data.LongServerName, loaded.LongServerName);
            Assert.Equal(Work, loaded.LocalRepositoryPath);
            Assert.Equal("master", loaded.CurrentBranch);
            Assert.True(loaded.HasRemoteRepository);
            Assert.DoesNotContain("s3cret", text.ToString());
            Assert.Equal("s3cret", loaded.Password);
            Assert.Equal("git", Node(text.ToString()).Attributes["name"].Value);
        }

        [Fact]
        public void SettingsControlShowsAndChecksTheSettings()
        {
            Commit("a.txt", "a", "one");
            Git(Work, "branch feature");
            string error;
            Provider.Data.LoadFromXmlNode(Node("<c Protocol='http' ServerName='host' Port='8080' Path='repo' LocalRepo='" + Work + "' Branch='master' Login='user' Password='pw' />"), out error);
            using (var control = Provider.CreateSettingsControl())
            {
                var preview = TestUtil.Find<TextBox>(control, "textPreview");
                var remote = TestUtil.Find<CheckBox>(control, "cbRemoteRepository");
                var server = TestUtil.Find<TextBox>(control, "textServerName");
                var port = TestUtil.Find<TextBox>(control, "textPort");
                var path = TestUtil.Find<TextBox>(control, "textPath");
                var login = TestUtil.Find<TextBox>(control, "textLogin");
                var branch = TestUtil.Find<ComboBox>(control, "comboBranch");
                Assert.Equal(Work, TestUtil.Find<TextBox>(control, "textLocalRepositoryPath").Text);
                Assert.Equal("user", login.Text);
                Assert.Equal("master", branch.SelectedItem);
                Assert.Equal("http://host:8080/repo/", preview.Text);
                Assert.False(server.Enabled);

                remote.Checked = true;
                Assert.True(server.Enabled && port.Enabled && path.Enabled && login.Enabled);
                Assert.True(Provider.Data.HasRemoteRepository);

                TestUtil.Find<RadioButton>(control, "radioHttps").Checked = true;
                Assert.Equal("https://host:8080/repo/", preview.Text);
                Assert.Equal("https", Provider.Data.Protocol);

                TestUtil.Find<RadioButton>(control, "radioFile").Checked = true;
                Assert.Equal("file:///host", preview.Text);
                Assert.Equal("file:///host", Provider.Data.LongServerName);
                Assert.False(port.Enabled || path.Enabled);
                remote.Checked = false;
                remote.Checked = true;
                Assert.False(port.Enabled || path.Enabled);
                Assert.True(server.Enabled);

                // The branch list comes from the repository when the list drops down.
                typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(branch, new object[] { EventArgs.Empty });
                Assert.Equal(new[] { "feature", "master" }, branch.Items.Cast<string>().OrderBy(s => s).ToArray());
                Assert.Equal("master", branch.SelectedItem);
                control.FillBranches(new[] { "other" });
                Assert.Null(branch.SelectedItem);

                Assert.False(control.Validate(out error));
                Assert.Equal("Please specify a branch.", error);
                control.FillBranches(new[] { "other" });
                branch.SelectedItem = "other";
                server.Text = string.Empty;
                Assert.False(control.Validate(out error));
                Assert.Equal("Please specify the server name.", error);
                Assert.Equal(string.Empty, preview.Text);
                server.Text = "host";
                login.Text = "bad user";
                Assert.False(control.Validate(out error));
                Assert.StartsWith("The specified username is not an accessible user name.", error);
                login.Text = "user";
                Assert.True(control.Validate(out error));
                remote.Checked = false;
                login.Text = "bad user";
                Assert.True(control.Validate(out error));
            }

            // Checking the remote box while the settings are shown keeps the loaded protocol.
            Provider.Data.LoadFromXmlNode(Node("<c Protocol='https' ServerName='h' Path='r.git' LocalRepo='" + Work + "' Branch='master' HasRemote='1' Login='' />"), out error);
            using (var control = Provider.CreateSettingsControl())
            {
                Assert.True(TestUtil.Find<RadioButton>(control, "radioHttps").Checked);
                Assert.Equal("https", Provider.Data.Protocol);
                Assert.Equal("https://h/r.git/", TestUtil.Find<TextBox>(control, "textPreview").Text);
            }
            Provider.Data.LoadFromXmlNode(Node("<c Protocol='git' ServerName='h' Path='r.git' LocalRepo='" + Work + "' Branch='master' HasRemote='1' Login='' />"), out error);
            using (var control = Provider.CreateSettingsControl())
            {
                Assert.Equal("git", Provider.Data.Protocol);
                Assert.Equal("git://h/r.git/", TestUtil.Find<TextBox>(control, "textPreview").Text);
            }
        }

        [Fact]
        public void ProviderRefusesAFolderThatIsNotAWorkingTree()
        {
            using (var control = Provider.CreateSettingsControl())
            {
                var handlers = (EventHandler<NeedValidateSettingsArgs>)typeof(GitConnectionSettingsControl)
                    .GetField("NeedValidateSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
                var args = new NeedValidateSettingsArgs();
                handlers(control, args);
                Assert.False(args.Cancel);

                Provider.Data.LocalRepositoryPath = TestUtil.NewDir();
                handlers(control, args);
                Assert.True(args.Cancel);
            }
        }

        [Fact]
        public void ClientVersion()
        {
            string error;
            Assert.StartsWith("git version", Provider.Client.GetVersionClient(out error));
            Assert.Equal(string.Empty, error);
        }

        [Fact]
        public void BranchRevisionRootAndLocalBranches()
        {
            Commit("a.txt", "a", "one");
            Git(Work, "branch feature/x");
            string error;
            Assert.Equal("master", Provider.Client.GetCurrentBranch(out error));
            Assert.Equal(Git(Work, "rev-parse --short HEAD").Trim(), Provider.Client.GetLastRevision(out error));
            Assert.Equal(Work, Provider.Client.GetRootFolder(out error));
            Assert.Equal(new[] { "feature/x", "master" }, Provider.Client.GetLocalBranches(out error).OrderBy(s => s).ToArray());
            Assert.True(Provider.Client.IsBranch("feature/x", out error));
            Assert.False(Provider.Client.IsBranch("nope", out error));
        }

        [Fact]
        public void StatusOfARepositoryAndOfAPlainFolder()
        {
            string error;
            Assert.True(Provider.Client.Status(out error), error);
            Provider.Data.LocalRepositoryPath = TestUtil.NewDir();
            Assert.False(Provider.Client.Status(out error));
            Assert.Contains("not a git repository", error);
            Assert.False(Provider.Client.IsBranch("master", out error));
        }

        [Fact]
        public void AddFiles()
        {
            File.WriteAllText(Path.Combine(Work, "new.txt"), "n");
            string error;
            Assert.True(Provider.Client.AddFiles("new.txt", out error), error);
            Assert.Equal("A  new.txt", Git(Work, "status --porcelain").Trim());

            // A warning for each of many files fills the error pipe while git still runs.
            Git(Work, "config core.autocrlf true");
            Directory.CreateDirectory(Path.Combine(Work, "many"));
            for (int i = 0; i < 1000; i++)
                File.WriteAllText(Path.Combine(Work, "many", "f" + i + ".txt"), "line\n");
            var add = System.Threading.Tasks.Task.Run(() => Provider.Client.AddFiles("many", out error));
            Assert.True(add.Wait(TimeSpan.FromSeconds(60)));
            Assert.Contains("LF will be replaced by CRLF", error);
            Assert.Equal(1001, Git(Work, "diff --cached --name-only").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void CheckInKeepsTheWholeComment()
        {
            Commit("a.txt", "a", "one");
            File.WriteAllText(Path.Combine(Work, "a.txt"), "changed");
            Git(Work, "add a.txt");
            const string comment = "say \"hi\" to C:\\dir\\ and \\\"x\\";
            string error;
            Assert.True(Provider.Client.CheckIn(Work, comment, out error), error);
            Assert.Equal(comment, Git(Work, "log -1 --format=%B").TrimEnd('\n'));
            Assert.Equal(string.Empty, Git(Work, "status --porcelain"));
        }

        [Fact]
        public void UndoCheckOutUnstages()
        {
            Commit("a.txt", "a", "one");
            File.WriteAllText(Path.Combine(Work, "a.txt"), "changed");
            Git(Work, "add a.txt");
            string error;
            Assert.True(Provider.Client.UndoCheckOut("a.txt", out error), error);
            Assert.Equal("M a.txt", Git(Work, "status --porcelain").Trim());
        }

        [Fact]
        public void DeleteRemovesFromTheIndex()
        {
            Commit("dir/a.txt", "a", "one");
            string error;
            Assert.True(Provider.Client.Delete("dir", out error), error);
            Assert.Equal("D  dir/a.txt", Git(Work, "status --porcelain").Trim());
            Assert.False(File.Exists(Path.Combine(Work, "dir/a.txt")));
        }

        [Fact]
        public void HistoryAllOnePathAndTags()
        {
            string first = Commit("a.txt", "a", "first");
            Commit("b.txt", "b", "second");
            Git(Work, "tag v1 " + first);
            Git(Work, "tag v1.1 " + first);
            string error;
            var all = Provider.Client.GetHistory("", false, false, out error);
            // The commit with two tags gives an item for each.
            Assert.Equal(new[] { "second ", "first ", "first " }, all.Select(i => i.Comment).ToArray());
            Assert.Equal("Test User", all[0].Author);
            Assert.Equal(first.Substring(0, 7), all[1].Version);
            Assert.True(all[1].Date > DateTime.Now.AddHours(-1) && all[1].Date < DateTime.Now.AddHours(1));

            var onePath = Provider.Client.GetHistory("a.txt", false, true, out error);
            Assert.Equal(new[] { "v1", "v1.1" }, onePath.Select(i => i.Label).OrderBy(s => s).ToArray());

            var tags = Provider.Client.GetHistory("", true, false, out error);
            Assert.Equal(new[] { "v1", "v1.1" }, tags.Select(i => i.Label).OrderBy(s => s).ToArray());
            Assert.All(tags, i => Assert.Equal("first ", i.Comment));
        }

        [Fact]
        public void FilesListAtEachVersionFilter()
        {
            string error;
            Assert.Empty(Provider.Client.GetFilesList("", VersionFilter.Latest, null, true, true, out error));
            Assert.Equal(string.Empty, error);

            string first = Commit("a.txt", "a", "first");
            Git(Work, "tag v1");
            DateTime between = DateTime.Now;
            System.Threading.Thread.Sleep(1100);
            Commit("sub/b.txt", "b", "second");

            var top = Provider.Client.GetFilesList("", VersionFilter.Latest, null, false, true, out error);
            Assert.Equal(new[] { "/a.txt", "/sub" }, top.Select(i => i.Path).ToArray());
            Assert.Equal(new[] { SCItemType.File, SCItemType.Folder }, top.Select(i => i.ItemType).ToArray());
            Assert.Equal(Git(Work, "rev-parse HEAD").Trim(), top[0].Version);

            var all = Provider.Client.GetFilesList("", VersionFilter.Latest, null, true, true, out error);
            Assert.Equal(new[] { "/a.txt", "/sub/b.txt" }, all.Select(i => i.Path).ToArray());

            foreach (var filter in new[] { Tuple.Create(VersionFilter.Date, (object)between), Tuple.Create(VersionFilter.Label, (object)"v1"), Tuple.Create(VersionFilter.ChangeSet, (object)first) })
            {
                var old = Provider.Client.GetFilesList("", filter.Item1, filter.Item2, true, true, out error);
                Assert.Equal(new[] { "/a.txt" }, old.Select(i => i.Path).ToArray());
                Assert.Equal(first, old[0].Version);
            }
            Assert.Throws<NotImplementedException>(() => Provider.Client.GetFilesList("", VersionFilter.Version, "1", true, true, out error));

            Provider.Data.LocalRepositoryPath = TestUtil.NewDir();
            Assert.Null(Provider.Client.GetFilesList("", VersionFilter.ChangeSet, first, true, true, out error));
            Assert.Contains("not a git repository", error);
        }

        [Fact]
        public void DownloadAVersionIntoAnotherFolder()
        {
            string first = Commit("a.txt", "old", "first");
            Commit("a.txt", "new", "second");
            string target = Path.Combine(TestUtil.NewDir(), "out");
            string error;
            Assert.True(Provider.Client.Download("a.txt", target, VersionFilter.ChangeSet, first, true, out error), error);
            Assert.Equal("old", File.ReadAllText(Path.Combine(target, "a.txt")));

            // A version that does not resolve downloads nothing.
            File.Delete(Path.Combine(target, "a.txt"));
            Assert.False(Provider.Client.Download("a.txt", target, VersionFilter.Label, "nope", true, out error));
            Assert.Contains("nope", error);
            Assert.False(Provider.Client.Download("a.txt", target, VersionFilter.Date, new DateTime(2000, 1, 1), true, out error));
            Assert.Equal("There is no version before 2000-01-01 00:00:00.", error);
            Assert.False(File.Exists(Path.Combine(target, "a.txt")));

            Provider.Data.LocalRepositoryPath = TestUtil.NewDir();
            Assert.False(Provider.Client.Download("a.txt", target, VersionFilter.ChangeSet, first, true, out error));
            Assert.Contains("not a git repository", error);
        }

        [Fact]
        public void CheckoutToAVersion()
        {
            string first = Commit("a.txt", "old", "first");
            Commit("a.txt", "new", "second");
            string error;
            Assert.True(Provider.Client.Checkout(".", VersionFilter.ChangeSet, first, out error), error);
            Assert.Equal(first, Git(Work, "rev-parse HEAD").Trim());
            Assert.Equal("old", File.ReadAllText(Path.Combine(Work, "a.txt")));
            Assert.False(Provider.Client.Checkout(".", VersionFilter.Label, "nope", out error));
            Assert.Contains("nope", error);
        }

        [Fact]
        public void TagPlainAndWithMessage()
        {
            Commit("a.txt", "a", "first");
            string error;
            Assert.True(Provider.Client.Tag("plain", null, out error), error);
            Assert.True(Provider.Client.Tag("annotated", "release \"one\"", out error), error);
            Assert.Equal("commit", Git(Work, "cat-file -t plain").Trim());
            Assert.Equal("tag", Git(Work, "cat-file -t annotated").Trim());
            Assert.Equal("release \"one\"", Git(Work, "tag -l --format=%(contents:subject) annotated").Trim());
        }

        [Fact]
        public void InfoOfAReachableAndAnUnreachableRemote()
        {
            string error;
            Assert.True(Provider.Client.Info(Provider.Data.LongServerName, out error), error);
            Commit("a.txt", "a", "first");
            Assert.True(Provider.Client.Info(Provider.Data.LongServerName, out error), error);
            Assert.False(Provider.Client.Info("file:///" + Bare + "-missing", out error));
            Assert.Contains("-missing", error);
            Provider.Data.LocalRepositoryPath = TestUtil.NewDir();
            Assert.False(Provider.Client.Info(Provider.Data.LongServerName, out error));
            Assert.Contains("not a git repository", error);
        }

        [Fact]
        public void PushAndNoPasswordInTheError()
        {
            string head = Commit("a.txt", "a", "first");
            string error;
            Assert.True(Provider.Client.Push(Provider.Data.LongServerName, out error), error);
            Assert.Equal(head, Git(Bare, "rev-parse master").Trim());

            Provider.Data.Username = "user";
            Provider.Data.Password = "s3cret";
            Assert.False(Provider.Client.Push("http://127.0.0.1:1/repo/", out error));
            Assert.Contains("127.0.0.1:1/repo", error);
            Assert.DoesNotContain("s3cret", error);

            // A server that asks for a login gets the password, which git's command line does not hold.
            Provider.Data.Password = "p@ss word";
            string argsFile = Path.Combine(Work, "args.txt");
            string wrapper = Path.Combine(TestUtil.NewDir(), "git.sh");
            File.WriteAllText(wrapper, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + argsFile + "'\nexec git \"$@\"\n");
            TestUtil.Run("chmod", "+x \"" + wrapper + "\"", Work);
            GitClient.UtilExe = wrapper;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var logins = new System.Collections.Concurrent.ConcurrentBag<string>();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                server.BeginGetContext(OnRequest, Tuple.Create(server, logins));
                Assert.False(Provider.Client.Push("http://127.0.0.1:" + port + "/repo/", out error));
            }
            Assert.Contains("user:p@ss word", logins);
            Assert.DoesNotContain(File.ReadAllLines(argsFile), arg => arg.Contains("p@ss"));
        }

        /// <summary>Asks for a login until one with a password comes, which it keeps and refuses.</summary>
        static void OnRequest(IAsyncResult result)
        {
            var state = (Tuple<HttpListener, System.Collections.Concurrent.ConcurrentBag<string>>)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = state.Item1.EndGetContext(result);
            }
            catch (Exception)
            {
                return;
            }
            state.Item1.BeginGetContext(OnRequest, state);
            string header = context.Request.Headers["Authorization"];
            string login = header == null ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring("Basic ".Length)));
            state.Item2.Add(login);
            context.Response.StatusCode = login.EndsWith(":") || login.Length == 0 ? 401 : 403;
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"repo\"");
            context.Response.Close();
        }

        [Fact]
        public void HostOptionsAndProxyReachTheCommandLine()
        {
            Commit("a.txt", "a", "first");
            string error;
            using (var key = Registry.CurrentUser.CreateSubKey(SourceControlProvider.OptionsKey + "Git\\Commands"))
            {
                key.SetValue("tag", " tag custom-%1");
                try
                {
                    Assert.True(Provider.Client.Tag("t", null, out error), error);
                }
                finally
                {
                    key.DeleteValue("tag");
                }
            }
            Assert.Equal("custom-t", Git(Work, "tag -l").Trim());

            string argsFile = Path.Combine(Work, "args.txt");
            GitClient.UtilExe = TestUtil.ArgsRecorder(TestUtil.NewDir(), argsFile);
            Provider.SetProxy(true, "proxy.local", "3128", "pu", "p@ss");
            Provider.Data.LongServerName = "https://host/repo/";
            Provider.Client.Push(Provider.Data.LongServerName, out error);
            Assert.Equal(new[] { "-c", "http.proxy=http://pu:p%40ss@proxy.local:3128", "push", "https://@host/repo", "master" }, File.ReadAllLines(argsFile));

            Provider.Data.LongServerName = "file:///srv/repo";
            Provider.Client.Push(Provider.Data.LongServerName, out error);
            Assert.Equal("push", File.ReadAllLines(argsFile)[0]);

            Provider.cfgProxy.EnableProxy = false;
            Provider.Data.LongServerName = "http://host/repo/";
            Provider.Client.Push(Provider.Data.LongServerName, out error);
            Assert.Equal("push", File.ReadAllLines(argsFile)[0]);
        }
    }
}
