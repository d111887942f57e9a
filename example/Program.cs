// Does the host program's part for one source-control part: loads the provider with its
// settings, shows its settings control, and prints the repository's files and history.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using JALMENIA.SourceControl.Git;
using JALMENIA.SourceControl.SVN;
using JALMENIA.SourceControl.TFS;

namespace JALMENIA.SourceControl.Example
{
    /// <summary>
    /// Each subcommand returns the process exit code: 2 for a usage error, 1 when the settings
    /// cannot be loaded or TFS cannot connect, and 0 otherwise, including when the settings dialog
    /// is cancelled.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The settings dialogs and message boxes are Windows Forms windows, which need a
        /// single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // The subcommand is matched case-insensitively, and with no arguments it is empty, so
            // it falls through to the usage text.
            string part = args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty;
            if (part == "git" && args.Length == 2)
                return Git(args[1]);
            if (part == "tfs" && args.Length == 2)
                return Tfs(args[1]);
            // Subversion takes a URL and an optional login, so "svn <url>" passes empty user and
            // password, while three arguments fall through to usage.
            if (part == "svn" && (args.Length == 2 || args.Length == 4))
                return Svn(args[1], args.Length == 4 ? args[2] : string.Empty, args.Length == 4 ? args[3] : string.Empty);
            Console.Error.WriteLine("usage: JALMENIA.SourceControl.Example.exe git settings.xml | tfs settings.xml | svn <url> [user password]");
            return 2;
        }

        static int Git(string settingsFile)
        {
            var provider = new GitProvider();
            // The settings are loaded before the control is created, because CreateSettingsControl
            // fills the control from Data.
            if (!Load(settingsFile, provider.Data.LoadFromXmlNode))
                return 1;
            // The git path is set before the dialog, since the control's branch and folder
            // handlers go through the client.
            GitClient.UtilExe = FindOnPath("git");
            using (GitConnectionSettingsControl control = provider.CreateSettingsControl())
            {
                string error;
                // The lambda turns Validate's out error into check's contract: empty when valid,
                // the message otherwise. Cancelling returns before Save, so the file keeps its old
                // settings.
                if (!ShowSettings(control, () => control.Validate(out error) ? string.Empty : error))
                    return 0;
            }
            // The file is written only after OK, under a "connection" root element that Load reads
            // back.
            Save(settingsFile, writer => provider.Data.SaveToXmlNode(writer, "Git"));

            string listError, historyError;
            Print("Files:", provider.Client.GetFilesList(string.Empty, VersionFilter.Latest, null, true, true, out listError), listError);
            Print("History:", provider.Client.GetHistory(string.Empty, false, false, out historyError), historyError);
            return 0;
        }

        static int Tfs(string settingsFile)
        {
            var provider = new TfsProvider();
            if (!Load(settingsFile, provider.Settings.LoadFromXmlNode))
                return 1;
            using (SettingsPanel panel = provider.CreateSettingsPanel())
            {
                // A failed validation keeps the dialog open, and the settings are saved only after
                // OK.
                if (!ShowSettings(panel, () => provider.ValidateSettingsPanel(panel)))
                    return 0;
            }
            Save(settingsFile, writer => provider.Settings.SaveToXmlNode(writer, "TFS"));

            // Connect wraps a failure in an exception with the message, so this catch turns any
            // connection failure into exit code 1.
            try
            {
                provider.Connect();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                return 1;
            }
            string listError, historyError;
            // The path "$/" makes GetFilesList list the team projects instead of items.
            Print("Files:", provider.GetFilesList("$/", VersionFilter.Latest, null, true, out listError), listError);
            Print("History:", provider.GetHistory("$/", false, out historyError), historyError);
            // Disconnect also deletes a temporary workspace, if the provider made one.
            provider.Disconnect();
            return 0;
        }

        /// <summary>
        /// Subversion has no settings file or dialog; the URL is both the repository root and the
        /// path that is listed.
        /// </summary>
        static int Svn(string url, string user, string password)
        {
            SvnClient.UtilExe = FindOnPath("svn");
            var provider = new SvnProvider { LongServerName = url, Username = user, Password = password };
            string listError, historyError;
            Print("Files:", provider.Client.GetFilesList(url, VersionFilter.None, null, true, out listError), listError);
            Print("History:", provider.Client.GetHistory(url, out historyError), historyError);
            return 0;
        }

        /// <summary>
        /// A custom delegate is needed because Func cannot declare an out parameter, and the
        /// providers' LoadFromXmlNode methods give their error through one.
        /// </summary>
        delegate bool LoadSettings(XmlNode node, out string error);

        /// <summary>Reads the settings from the file's root element; without the file they stay new.</summary>
        static bool Load(string settingsFile, LoadSettings load)
        {
            if (!File.Exists(settingsFile))
                return true;
            var doc = new XmlDocument();
            // A file that is not well-formed XML makes this throw, and the exception is not caught
            // here.
            doc.Load(settingsFile);
            string error;
            // The root element is passed whatever its name, so the "connection" element written by
            // Save is what the provider reads.
            if (load(doc.DocumentElement, out error))
                return true;
            Console.WriteLine("error: " + error);
            return false;
        }

        static void Save(string settingsFile, Action<XmlWriter> save)
        {
            // XmlWriter.Create replaces any existing file, and disposing the writer flushes it.
            using (XmlWriter writer = XmlWriter.Create(settingsFile, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("connection");
                save(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>Shows the settings control in a dialog; OK keeps it open while check gives a message.</summary>
        static bool ShowSettings(Control control, Func<string> check)
        {
            // The client area is 40 pixels taller than the control to leave a strip for the
            // buttons. For a 400×300 control it is 400×340, with OK at x 230 and Cancel at x 312,
            // both at y 308.
            using (var form = new Form { Text = "Connection settings", ClientSize = new System.Drawing.Size(control.Width, control.Height + 40) })
            {
                var ok = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                // Only Cancel closes the dialog by itself. OK has no DialogResult, so its click
                // handler decides whether the dialog closes.
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                ok.Location = new System.Drawing.Point(form.ClientSize.Width - 170, form.ClientSize.Height - 32);
                cancel.Location = new System.Drawing.Point(form.ClientSize.Width - 88, form.ClientSize.Height - 32);
                control.Dock = DockStyle.Top;
                ok.Click += (sender, e) =>
                {
                    string message = check();
                    if (string.IsNullOrEmpty(message))
                        form.DialogResult = DialogResult.OK;
                    else
                        MessageBox.Show(message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                };
                form.Controls.AddRange(new Control[] { control, ok, cancel });
                // With OK as the AcceptButton, pressing Enter also runs the check instead of
                // closing without it.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        static void Print(string heading, List<SCItemVersion> items, string error)
        {
            Console.WriteLine(heading);
            // A null list means the operation failed, and then only its error text is printed.
            if (items == null)
            {
                Console.WriteLine("error: " + error);
                return;
            }
            foreach (SCItemVersion item in items)
                Console.WriteLine(string.Join("\t", item.Path, item.ItemType, item.Version, item.Author, item.Date.ToString("s"), item.Label, item.Comment));
        }

        static string FindOnPath(string name)
        {
            // Each PATH directory is tried in order, first for the bare name and then for
            // name.exe. If PATH is "C:\a;C:\b" and only C:\b\git.exe exists, that path is
            // returned.
            string found = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
                .SelectMany(dir => new[] { Path.Combine(dir, name), Path.Combine(dir, name + ".exe") })
                .FirstOrDefault(File.Exists);
            // If nothing is found, the bare name is returned.
            return found ?? name;
        }
    }
}
