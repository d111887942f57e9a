/*
 * Integration tests that drive SvnProvider's client against a real Subversion repository, which
 * the constructor builds through the svn and svnadmin command-line tools. xUnit makes a new class
 * instance for each fact, so every test starts with its own repository, working copy and provider,
 * and tests that commit or delete don't see each other's changes. Most tests call one client
 * method, then check its return value or the returned XmlDocument or item list, or run svn
 * directly to inspect the result. The last test swaps the static UtilExe for an argument recorder
 * to check the exact command line the client builds.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using JALMENIA.SourceControl.SVN;
using Xunit;

namespace JALMENIA.SourceControl.Tests
{
    public class SvnTests
    {
        readonly string Root;
        readonly string Trunk;
        readonly string Wc;
        readonly SvnProvider Provider;

        /// <summary>
        /// A repository whose r1 imports trunk/a.txt and trunk/sub/b.txt, dated 2020-01-01, and whose
        /// r2 changes a.txt; Wc is a working copy of trunk.
        /// </summary>
        public SvnTests()
        {
            // UtilExe is static and the last test replaces it, so each constructor sets it back
            // before running any client command.
            SvnClient.UtilExe = "svn";
            string dir = TestUtil.NewDir();
            string repo = Path.Combine(dir, "repo");
            TestUtil.Run("svnadmin", "create \"" + repo + "\"", dir);
            // Subversion refuses revision property changes unless this hook exists and exits 0, so
            // the later svn:date propset needs it.
            File.WriteAllText(Path.Combine(repo, "hooks", "pre-revprop-change"), "#!/bin/sh\nexit 0\n");
            TestUtil.Run("chmod", "+x hooks/pre-revprop-change", repo);
            Root = "file://" + repo;
            Trunk = Root + "/trunk";
            Directory.CreateDirectory(Path.Combine(dir, "import", "trunk", "sub"));
            File.WriteAllText(Path.Combine(dir, "import", "trunk", "a.txt"), "one");
            File.WriteAllText(Path.Combine(dir, "import", "trunk", "sub", "b.txt"), "b");
            // The word import here is the local folder holding trunk, so r1 creates /trunk,
            // /trunk/a.txt ("one"), /trunk/sub and /trunk/sub/b.txt with message "initial".
            Svn("import -q -m initial import " + Root, dir);
            // A fixed r1 date lets the history test compare dates exactly and puts 2021-01-01
            // after r1 but before r2, which gets the real commit time.
            Svn("propset -q --revprop -r1 svn:date 2020-01-01T00:00:00.000000Z " + Root, dir);
            Wc = Path.Combine(dir, "wc");
            Svn("checkout -q " + Trunk + " wc", dir);
            // This commit makes r2 ("second"): a.txt becomes "two" while sub keeps r1 as its last
            // change.
            File.WriteAllText(Path.Combine(Wc, "a.txt"), "two");
            Svn("commit -q -m second wc", dir);
            Provider = new SvnProvider { LongServerName = Root, Username = string.Empty, Password = string.Empty };
        }

        /// <summary>
        /// Runs svn directly rather than through UtilExe, so the checks don't depend on the client
        /// under test.
        /// </summary>
        static string Svn(string args, string dir)
        {
            return TestUtil.Run("svn", args, dir);
        }

        [Fact]
        public void ClientVersion()
        {
            string error;
            // The client returns the command output in the "out" attribute of the document's root
            // element.
            var doc = Provider.Client.GetVersionClient(out error);
            Assert.Contains("svn, version", doc.DocumentElement.GetAttribute("out"));
        }

        [Fact]
        public void LogOfAPath()
        {
            string error;
            var doc = Provider.Client.log(Trunk + "/a.txt", out error);
            Assert.Equal(string.Empty, error);
            // Log entries come newest first: r2 "second", then r1 "initial".
            Assert.Equal(new[] { "second", "initial" }, doc.SelectNodes("/log/logentry/msg").Cast<XmlNode>().Select(n => n.InnerText).ToArray());
        }

        [Fact]
        public void CopyMakesABranch()
        {
            string error;
            // The error string is the assertion message; the quoted name checks that quotes in the
            // message reach svn intact.
            Assert.True(Provider.Client.copy(Trunk, Root + "/b1", "branch \"b1\"", out error), error);
            Assert.Contains("branch \"b1\"", Svn("log -l 1 " + Root + "/b1", Wc));
            // Copying a source that doesn't exist fails, and the error names the missing path.
            Assert.False(Provider.Client.copy(Trunk + "/missing", Root + "/b2", "x", out error));
            Assert.Contains("missing", error);
        }

        [Fact]
        public void StatusOfAWorkingCopy()
        {
            // The change stays uncommitted, so status reports a.txt as modified.
            File.WriteAllText(Path.Combine(Wc, "a.txt"), "three");
            string error;
            var doc = Provider.Client.status(Wc, out error);
            var entry = (XmlElement)doc.SelectSingleNode("/status/target/entry");
            Assert.EndsWith("a.txt", entry.GetAttribute("path"));
            Assert.Equal("modified", ((XmlElement)entry.SelectSingleNode("wc-status")).GetAttribute("item"));
        }

        [Fact]
        public void InfoOfAUrl()
        {
            string error;
            var doc = Provider.Client.info(Trunk + "/a.txt", out error);
            Assert.Equal(Root, doc.SelectSingleNode("/info/entry/repository/root").InnerText);
            // On failure info returns null and fills error.
            Assert.Null(Provider.Client.info(Trunk + "/missing.txt", out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void LockIsLockedAndUnLock()
        {
            string file = Path.Combine(Wc, "a.txt");
            string error;
            Assert.False(Provider.Client.IsLocked(file));
            Assert.True(Provider.Client.Lock(file, out error), error);
            Assert.True(Provider.Client.IsLocked(file));
            Assert.True(Provider.Client.UnLock(file, out error), error);
            Assert.False(Provider.Client.IsLocked(file));
        }

        [Fact]
        public void CheckOutRecursiveAndNot()
        {
            string dir = TestUtil.NewDir();
            string error;
            // Recursive checkout brings sub/b.txt; the non-recursive one gets top-level files but
            // no sub folder.
            Assert.True(Provider.Client.CheckOut(Trunk, Path.Combine(dir, "all"), true, out error), error);
            Assert.True(File.Exists(Path.Combine(dir, "all", "sub", "b.txt")));
            Assert.True(Provider.Client.CheckOut(Trunk, Path.Combine(dir, "top"), false, out error), error);
            Assert.True(File.Exists(Path.Combine(dir, "top", "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(dir, "top", "sub")));
        }

        [Fact]
        public void UndoCheckOutReverts()
        {
            string file = Path.Combine(Wc, "a.txt");
            File.WriteAllText(file, "three");
            string error;
            // Reverting restores the committed r2 content "two".
            Assert.True(Provider.Client.UndoCheckOut(file, out error), error);
            Assert.Equal("two", File.ReadAllText(file));
        }

        [Fact]
        public void CheckInKeepsTheWholeMessage()
        {
            File.WriteAllText(Path.Combine(Wc, "a.txt"), "three");
            // Double quotes and a trailing backslash are the characters that Windows argument
            // quoting can change, so the logged message must match exactly.
            const string message = "fix \"quoted\" C:\\dir\\";
            string error;
            Assert.True(Provider.Client.CheckIn(Wc, message, out error), error);
            var log = new XmlDocument();
            log.LoadXml(Svn("log --xml -l 1 " + Trunk, Wc));
            Assert.Equal(message, log.SelectSingleNode("/log/logentry/msg").InnerText);

            // A hook's refusal longer than the error pipe holds comes back whole.
            string hook = Path.Combine(Root.Substring("file://".Length), "hooks", "pre-commit");
            // The hook writes 2000 lines to stderr and exits 1, so the commit is refused with a
            // long message.
            File.WriteAllText(hook, "#!/bin/sh\nfor i in $(seq 1 2000); do echo \"line $i: the change breaks the policy\" >&2; done\nexit 1\n");
            TestUtil.Run("chmod", "+x \"" + hook + "\"", Wc);
            File.WriteAllText(Path.Combine(Wc, "a.txt"), "four");
            // Running on a task with a 60-second wait turns a blocked client into a failed
            // assertion instead of a hung test run.
            var commit = System.Threading.Tasks.Task.Run(() => Provider.Client.CheckIn(Wc, "refused", out error));
            Assert.True(commit.Wait(TimeSpan.FromSeconds(60)));
            Assert.False(commit.Result);
            // Only the last line of the message is checked, which shows the output wasn't cut
            // short.
            Assert.Contains("line 2000: the change breaks the policy", error);
        }

        [Fact]
        public void AddFileWithItsParentFolders()
        {
            // Neither new nor new/deep is versioned yet, so AddFile must add the parent folders
            // too.
            string file = Path.Combine(Wc, "new", "deep", "c.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "c");
            string error;
            Assert.True(Provider.Client.AddFile(file, out error), error);
            string status = Svn("status", Wc);
            // Matching "new" followed by a line end shows that the folder itself is added, not
            // only as the start of "new/deep".
            Assert.Contains("A       new" + Environment.NewLine, status.Replace("\n", Environment.NewLine));
            Assert.Contains("A       new/deep/c.txt", status);
        }

        [Fact]
        public void FilesListAtEachVersionFilter()
        {
            string error;
            // Paths are relative to Root and Version is the last changed revision: a.txt at 2, sub
            // at 1.
            var top = Provider.Client.GetFilesList(Trunk, VersionFilter.None, null, false, out error);
            Assert.Equal(new[] { "trunk/a.txt", "trunk/sub" }, top.Select(i => i.Path).ToArray());
            Assert.Equal(new[] { SCItemType.File, SCItemType.Folder }, top.Select(i => i.ItemType).ToArray());
            Assert.Equal(new[] { "2", "1" }, top.Select(i => i.Version).ToArray());

            // Recursive listing adds the nested trunk/sub/b.txt.
            var all = Provider.Client.GetFilesList(Trunk, VersionFilter.None, null, true, out error);
            Assert.Equal(new[] { "trunk/a.txt", "trunk/sub", "trunk/sub/b.txt" }, all.Select(i => i.Path).ToArray());

            // Filtering by revision 1 or by the 2021-01-01 date both give the r1 state, since r2's
            // date is later.
            Assert.Equal("1", Provider.Client.GetFilesList(Trunk, VersionFilter.Version, 1, false, out error)[0].Version);
            Assert.Equal("1", Provider.Client.GetFilesList(Trunk, VersionFilter.Date, new DateTime(2021, 1, 1), false, out error)[0].Version);

            // A file URL lists just that file.
            var single = Provider.Client.GetFilesList(Trunk + "/a.txt", VersionFilter.None, null, false, out error);
            Assert.Equal("trunk/a.txt", single.Single().Path);

            // A missing path gives null with an error; the Label filter isn't supported and
            // throws.
            Assert.Null(Provider.Client.GetFilesList(Trunk + "/missing", VersionFilter.None, null, false, out error));
            Assert.NotEmpty(error);
            Assert.Throws<NotImplementedException>(() => Provider.Client.GetFilesList(Trunk, VersionFilter.Label, "x", false, out error));
        }

        [Fact]
        public void HistoryOfAFileAndOfAFolder()
        {
            // This makes r3 ("third"), which deletes sub.
            Svn("rm -q sub", Wc);
            Svn("commit -q -m third", Wc);
            string error;
            var file = Provider.Client.GetHistory(Trunk + "/a.txt", out error);
            // Labels come from each revision's change action, newest first: r2 modified, r1 added.
            Assert.Equal(new[] { "modified", "added" }, file.Select(i => i.Label).ToArray());
            Assert.Equal(new[] { "2", "1" }, file.Select(i => i.Version).ToArray());
            Assert.Equal("trunk/a.txt", file[0].Path);
            Assert.Equal(SCItemType.FileVersion, file[0].ItemType);
            // r1's date is the fixed svn:date set in the constructor.
            Assert.Equal(new DateTime(2020, 1, 1), file[1].Date.ToUniversalTime());

            var folder = Provider.Client.GetHistory(Trunk, out error);
            // Folder history covers changes below trunk: r3 deleted sub, r2 modified a.txt, r1
            // added the tree.
            Assert.Equal(new[] { "deleted", "modified", "added" }, folder.Select(i => i.Label).ToArray());
            Assert.Equal(new[] { "third", "second", "initial" }, folder.Select(i => i.Comment).ToArray());

            // r4 both modifies a.txt and adds d.txt, so its label joins the two actions with a
            // comma.
            File.WriteAllText(Path.Combine(Wc, "a.txt"), "three");
            File.WriteAllText(Path.Combine(Wc, "d.txt"), "d");
            Svn("add -q d.txt", Wc);
            Svn("commit -q -m fourth", Wc);
            Assert.Equal("added, modified", Provider.Client.GetHistory(Trunk, out error)[0].Label);
        }

        [Fact]
        public void DownloadFolderAtAVersion()
        {
            string dir = TestUtil.NewDir();
            string error;
            // Revision 1 gives a.txt as "one" plus the sub tree; the unfiltered non-recursive
            // download gives head "two" and no sub.
            Assert.True(Provider.Client.DownloadFolder(Trunk, VersionFilter.Version, 1, Path.Combine(dir, "all"), true, out error), error);
            Assert.Equal("one", File.ReadAllText(Path.Combine(dir, "all", "a.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "all", "sub", "b.txt")));
            Assert.True(Provider.Client.DownloadFolder(Trunk, VersionFilter.None, null, Path.Combine(dir, "top"), false, out error), error);
            Assert.Equal("two", File.ReadAllText(Path.Combine(dir, "top", "a.txt")));
            Assert.False(Directory.Exists(Path.Combine(dir, "top", "sub")));
        }

        [Fact]
        public void DownloadFileAtAVersion()
        {
            // The out folder isn't created beforehand, so the download must work when the target
            // folder is missing.
            string dir = Path.Combine(TestUtil.NewDir(), "out");
            string error;
            Assert.True(Provider.Client.DownloadFile(Trunk + "/a.txt", VersionFilter.Version, 1, dir, out error), error);
            Assert.Equal("one", File.ReadAllText(Path.Combine(dir, "a.txt")));
            // The second download writes over the a.txt left by the first.
            Assert.True(Provider.Client.DownloadFile(Trunk + "/a.txt", VersionFilter.None, null, dir, out error), error);
            Assert.Equal("two", File.ReadAllText(Path.Combine(dir, "a.txt")));
            // A missing file fails with an error.
            Assert.False(Provider.Client.DownloadFile(Trunk + "/missing.txt", VersionFilter.None, null, dir, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DeleteInTheRepositoryAndInAWorkingCopy()
        {
            string error;
            // DeleteFileSC removes b.txt in the repository by URL, while DeleteFile only schedules
            // a.txt for deletion in the working copy.
            Assert.True(Provider.Client.DeleteFileSC(Trunk + "/sub/b.txt", out error), error);
            Assert.DoesNotContain("b.txt", Svn("list -R " + Trunk, Wc));
            Assert.True(Provider.Client.DeleteFile(Path.Combine(Wc, "a.txt"), out error), error);
            Assert.Equal("D       a.txt", Svn("status", Wc).Trim());
        }

        [Fact]
        public void LoginProxyAndEscapedPathsReachTheCommandLine()
        {
            string argsFile = Path.Combine(Wc, "..", "args.txt");
            // The recorder takes the place of svn and writes each argument it gets on its own line
            // to argsFile, which the asserts read back.
            SvnClient.UtilExe = TestUtil.ArgsRecorder(TestUtil.NewDir(), argsFile);
            Provider.Username = "user \"x\"";
            Provider.Password = "pw";
            Provider.LongServerName = "https://host/repo";
            // The two null arguments add no proxy option to the expected command line.
            Provider.SetProxy(true, "proxy.local", "3128", "pu", null, null);
            string error;
            // Each reserved character is percent-encoded, e.g. @ to %40 and % to %25, and the
            // quoted username stays one argument.
            Provider.Client.info("https://host/repo/a@b#c;d^e{f}g[h]%i", out error);
            Assert.Equal(new[]
            {
                "info", "https://host/repo/a%40b%23c%3Bd%5Ee%7Bf%7Dg%5Bh%5D%25i", "--xml", "--username", "user \"x\"", "--password", "pw",
                "--config-option", "servers:global:http-proxy-host=proxy.local", "--config-option", "servers:global:http-proxy-port=3128",
                "--config-option", "servers:global:http-proxy-username=pu"
            }, File.ReadAllLines(argsFile));

            Provider.LongServerName = "file:///srv/repo";
            Provider.Client.info("file:///srv/repo/a", out error);
            Assert.Equal(new[] { "info", "file:///srv/repo/a", "--xml", "--username", "user \"x\"", "--password", "pw" }, File.ReadAllLines(argsFile));
        }
    }
}
