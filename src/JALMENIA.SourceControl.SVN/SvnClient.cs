/*
 * Drives the svn command-line client as a child process and turns its output into XmlDocuments,
 * item lists or success flags. Each public operation builds an argument string, mostly by passing
 * a default template with %1-style placeholders and escaped values to Provider.GetCmdLine, then
 * calls Execute. Execute adds --xml, credentials, proxy and global options, runs the executable
 * named by the static UtilExe, and reports any standard-error text through the sError out
 * parameter. Callers judge success by that string being empty. Paths with svn-reserved characters
 * are percent-encoded by EscapePath or EscapeTarget before EscapeForQuotes prepares them for the
 * Windows command line.
 */
using System;
using System.Text;
using System.Diagnostics;

using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace JALMENIA.SourceControl.SVN
{
    public class SvnClient
    {
        /// <summary>
        /// Supplies the credentials, server name, proxy configuration and command templates that
        /// Execute and every command read on each call.
        /// </summary>
        private SvnProvider Provider;
        public SvnClient(SvnProvider provider)
        {
            Provider = provider;
        }

        /* http://svnbook.red-bean.com/en/1.4/svn-book.html#svn.ref.reposadmin */

        /* http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.cl.status */

        #region helpers

        /// <summary>
        /// Get the string with all data of the current SVN environment
        /// </summary>
        /// <returns></returns>
        public XmlDocument GetVersionClient(out string sError)
        {
            // Runs without --xml and without credentials, proxy or global options, so the plain
            // output comes back wrapped in a <text out="..."> element.
            return Execute(" --version", false, false, out sError);
        }

        /// <summary>
        /// The path handed to ProcessStartInfo, shared by every instance. While it is empty, Start
        /// fails, and Execute reports that as the "not found" message.
        /// </summary>
        public static string UtilExe = string.Empty;

        /// <summary>
        /// Execute and get the result like a XmlDoc
        /// </summary>
        /// <param name="sParams"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        private XmlDocument Execute(string sParams, out string sError)
        {
            // Shorthand for an XML-producing call that includes credentials, proxy and global
            // options.
            return Execute(sParams, true, true, out sError);
        }

        private XmlDocument Execute(string sParams, bool isXmlSupported, out string sError)
        {
            // Keeps the credentials, proxy and global options, and lets the caller choose whether
            // --xml is added.
            return Execute(sParams, isXmlSupported, true, out sError);
        }

        /// <summary>
        /// Execute and get the result like a XmlDoc
        /// </summary>
        /// <param name="sParams"></param>
        /// <param name="isXmlSupported"></param>
        /// <param name="needAuth"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        private XmlDocument Execute(string sParams, bool isXmlSupported, bool needAuth, out string sError)
        {
            // Cleared first so that every path out of the method, including success, leaves a
            // defined value in sError.
            sError = string.Empty;

            Process prs = new Process();
            if (isXmlSupported)
            {
                // Added after the command's own arguments and before credentials.
                sParams += " --xml ";
            }

            if (needAuth)
            {
                if (!string.IsNullOrEmpty(Provider.Username))
                {
                    // The password is sent only when a username is set. Both values go through
                    // QuoteArgument, so spaces or quotes in them stay inside one argument.
                    sParams += string.Format(" --username {0} --password {1}", QuoteArgument(Provider.Username), QuoteArgument(Provider.Password));
                }

                if (Provider.LongServerName.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (Provider.cfgProxy.EnableProxy)
                    {
                        sParams += Provider.cfgProxy.ToCmdLine();
                    }
                }

                // Global options from the provider are appended last, after credentials and proxy
                // options.
                sParams += Provider.GetCmdLine("Subversion\\Commands", "globaloptions", string.Empty);
            }
    
            

            ProcessStartInfo si = new ProcessStartInfo(UtilExe, sParams);
            si.RedirectStandardOutput = true;
            si.RedirectStandardError = true;
            // Redirecting the standard streams requires UseShellExecute to be false.
            si.UseShellExecute = false;
            si.CreateNoWindow = true;
            // we need utf-8 output rather the encoding specified on Windows, which doesn't support certain characters
            si.StandardOutputEncoding = Encoding.UTF8;

            prs.StartInfo = si;
            try
            {
                prs.Start();
                // Standard error is read in the background while standard output is read to the
                // end before WaitForExit, so the child never waits on a full pipe.
                var errorReader = prs.StandardError.ReadToEndAsync();
                // Reading standard output to the end blocks until the child closes it. This also
                // makes WaitForExit return promptly.
                string result = prs.StandardOutput.ReadToEnd();
                prs.WaitForExit();
                sError = errorReader.Result;
                prs.Close();

                // Any text on standard error counts as failure, even when the exit was normal or
                // output was produced. The caller gets null and the text in sError.
                if (!string.IsNullOrEmpty(sError))
                {
                    return null;
                }

                XmlDocument xdoc = new XmlDocument();

                // In the XML Error there isn`t a FirstNode to add new content
                if (isXmlSupported)
                {
                    // Empty or malformed output makes LoadXml throw. The general catch below then
                    // turns that into sError.
                    xdoc.LoadXml(result);
                }
                else
                {
                    // Non-XML output is kept whole as an attribute value, so callers can read it
                    // as text while the return type stays XmlDocument.
                    XmlElement xres = xdoc.CreateElement("text");
                    xres.SetAttribute("out", result);
                    xdoc.AppendChild(xres);
                }
                return xdoc;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Start throws Win32Exception when the executable cannot be launched, for example
                // when UtilExe is empty or wrong.
                sError = "The executable file svn.exe was not found. Please specify the correct path in the Tools -> Options -> Source Control Providers.";
                return null;
            }
            catch (Exception e)
            {
                // Any other failure, including an XML parse error, is reported only through its
                // message.
                sError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Wraps the escaped value in quotes: pa"ss becomes "pa\"ss".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + EscapeForQuotes(value) + "\"";
        }

        /// <summary>
        /// Follows the same backslash-and-quote rules as ConfigInfo.EscapeForQuotes. A run of n
        /// backslashes before a quote becomes 2n+1, and a trailing run is doubled. An empty or null
        /// value gives an empty string.
        /// </summary>
        private static string EscapeForQuotes(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        #endregion

        #region Source Control virtual methods

        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.sw.log
        /// <summary>
        /// This subcommand displays commit log messages for one or more paths.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public XmlDocument log(string sourcePath, out string sError)
        {   
            // Percent-encoding is applied only when a reserved character is present, and then to
            // the whole string, whether it is a URL or a local path.
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;
            // -v makes svn list the changed paths of each revision, which GetHistoryItemsFromXml
            // needs to find actions.
            string sParams = Provider.GetCmdLine("Subversion\\Commands","log", " log \"%1\" -v ", EscapeForQuotes(sourcePath));
            return Execute(sParams, out sError);
        }

        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.sw.copy
        // http://svnbook.red-bean.com/en/1.4/svn-book.html#svn.ref.svn.c.copy
        /// <summary>
        /// Copies a file or folder.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        public bool copy(string sourcePath, string destPath, string Comment, out string sError)
        {
            // Both ends are encoded independently. The comment is only quote-escaped, and a null
            // comment becomes an empty message.
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;
            destPath = NeedEscapePath(destPath) ? EscapePath(destPath) : destPath;

            string sParams = Provider.GetCmdLine("Subversion\\Commands", "copy", " copy \"%1\" \"%2\" -m \"%3\" ", EscapeForQuotes(sourcePath), EscapeForQuotes(destPath), EscapeForQuotes(Comment)); 
            // The text output is discarded; success depends only on standard error being empty.
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.sw.status
        /// <summary>
        /// Print the status of working copy files and directories.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public XmlDocument status(string sourcePath, out string sError)
        {
            // Uses EscapeTarget, so a local path containing '@' gets a trailing '@' instead of
            // percent-encoding.
            sourcePath = EscapeTarget(sourcePath);
            string sParams = Provider.GetCmdLine("Subversion\\Commands","status", " status \"%1\" ", EscapeForQuotes(sourcePath));
            return Execute(sParams, out sError);
        }

        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.sw.info
        /// <summary>
        /// Print information about a working copy path, or about a URL.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public XmlDocument info(string sourcePath, out string sError)
        {
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;

            // http://svnbook.red-bean.com/en/1.4/svn-book.html#svn.ref.svn.c.info
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "info", " info \"%1\" ", EscapeForQuotes(sourcePath));
            return Execute(sParams, out sError);
        }


        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.c.lock
        /// <summary>
        /// Check the lock the status. Verify who LOCKED
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        public bool IsLocked(string sourceFile)
        {
            string sError;
            // Any svn error, including an unversioned path, makes this report false.
            XmlDocument xdoc = status(sourceFile, out sError);
            if (!string.IsNullOrEmpty(sError))
            {
                return false;
            }

            // Look for a lock entry.
            XmlNode lockNode = xdoc.SelectSingleNode("/status/target/entry/wc-status/lock");
            // Looks for a lock element under wc-status of the first matching entry. svn places it
            // there when the item carries a lock.
            if (lockNode != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.c.lock
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        public bool Lock(string sourceFile, out string sError)
        {
            // Same target handling as status: URLs get percent-encoding and local paths with '@'
            // get a trailing '@'.
            sourceFile = EscapeTarget(sourceFile);
            string sParams = Provider.GetCmdLine("Subversion\\Commands","lock"," lock \"%1\" ", EscapeForQuotes(sourceFile));
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.c.unlock
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        public bool UnLock(string sourceFile, out string sError)
        {
            sourceFile = EscapeTarget(sourceFile);
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "unlock", " unlock \"%1\" ", EscapeForQuotes(sourceFile));
            // svn unlock is given no --force, so svn decides what it may unlock for the current
            // user.
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.c.checkout
        /// For depth you can see http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.advanced.sparsedirs
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="localFolder"></param>
        /// <returns></returns>
        public bool CheckOut(string sourceFolder, string localFolder, bool bIncludeSubFolders, out string sError)
        {
            // Only the repository side is percent-encoded; the local folder is only trimmed and
            // quote-escaped.
            sourceFolder = NeedEscapePath(sourceFolder) ? EscapePath(sourceFolder) : sourceFolder;

            // Trailing backslashes are stripped from the local folder: C:\wc\ becomes C:\wc.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "checkout"," checkout \"%1\" \"%2\" ", EscapeForQuotes(sourceFolder), EscapeForQuotes(localFolder.TrimEnd('\\')));
            if (!bIncludeSubFolders)
            {
                // -N keeps the checkout to the top folder without descending into subfolders.
                sParams += " -N ";
            }
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }


        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.c.revert
        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.opt.recursive
        /// <summary>
        /// Reverts local changes.
        /// </summary>
        /// <param name="localPath"></param>
        public bool UndoCheckOut(string localPath, out string sError)
        {
            // No recursion flag is passed, so svn reverts only the given path, not the contents of
            // a folder.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "revert", " revert \"%1\" ", EscapeForQuotes(localPath.TrimEnd('\\')));
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.c.commit
        /// </summary>
        /// <param name="localFolder">Must be the root folder</param>
        /// <param name="sComment">Comment no required</param>
        public bool CheckIn(string localFolder, string sComment, out string sError)
        {            
            // The target and the message are both quote-escaped. An empty comment commits with an
            // empty message rather than opening an editor.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "commit", " commit \"%1\" -m \"%2\" ", EscapeForQuotes(localFolder.TrimEnd('\\')), EscapeForQuotes(sComment));
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// Strips the server name from a full path
        /// </summary>
        private string GetShortPath(string FullPath)
        {
            if (FullPath.StartsWith(Provider.LongServerName))
            {
                return FullPath.Substring(Provider.LongServerName.Length).TrimStart('/');
            }

            return FullPath;
        }


        private char[] NeedEscapePathChars
        {
            // Returns a new array on each access. EscapePath replaces these characters in this
            // order, after '%'.
            get { return new char[] { '@', '#', ';', '^', '{', '}', '[', ']' }; }
        }

        private bool NeedEscapePath(string file)
        {
            // True when any of the reserved characters appears anywhere in the string.
            return file.IndexOfAny(NeedEscapePathChars) != -1;
        }

        private string EscapeTarget(string sourcePath)
        {
            // A case-insensitive prefix test for http, svn and file. A local name that starts with
            // one of these letters, such as svnroot\a.txt, is therefore treated as a URL.
            if (sourcePath.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) ||
                sourcePath.StartsWith("svn", StringComparison.InvariantCultureIgnoreCase) ||
                sourcePath.StartsWith("file", StringComparison.InvariantCultureIgnoreCase))
            {
                // URL targets are percent-encoded only when they contain a reserved character.
                return NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;
            }
            // A last '@' makes svn read any other '@' as part of the name, not as a peg revision.
            return sourcePath.Contains("@") ? sourcePath + "@" : sourcePath;
        }

        private string EscapePath(string file)
        {
            if (file.Contains("%"))
            {
                file = file.Replace("%", "%25");
            }

            foreach (char ch in NeedEscapePathChars)
            {
                if (file.IndexOf(ch) != -1)
                {
                    string c = ch.ToString();
                    // Upper-case hex of the character code, so ';' becomes %3B and '^' becomes
                    // %5E.
                    string e = string.Format("%{0:X}", (int)ch);

                    file = file.Replace(c, e);
                }
            }

            return file;
        }

        #region GetFilesList

        /// <summary>
        /// Get the file list (files and folders) in a path
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public List<SCItemVersion> GetFilesList(string sPath, VersionFilter filterType, object filterObject, bool bIncludeSubFolder, out string sError)
        {
            // The encoded copy goes to svn, while the original sPath is used below to build item
            // names.
            string path = NeedEscapePath(sPath) ? EscapePath(sPath) : sPath;
            // %2 takes the revision filter text and %3 takes -R for a recursive listing, or stays
            // empty.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "list", " list \"%1\" %2 %3 ", EscapeForQuotes(path), GetParamVersionFilter(filterType, filterObject),
                                        bIncludeSubFolder ? "-R" : string.Empty);

            XmlDocument xdoc = Execute(sParams, true, out sError);
            if (!string.IsNullOrEmpty(sError))
            {
                return null;
            }

            List<SCItemVersion> arrFiles = new List<SCItemVersion>();
            // Each list element has one entry per file or folder, with names relative to the
            // listed path.
            XmlNodeList FileNodes = xdoc.SelectNodes("/lists/list/entry");
            foreach (XmlNode list in FileNodes)
            {
                try
                {
                    string sKind = list.Attributes["kind"].InnerText;
                    string sName = list.SelectSingleNode("name").InnerText;

                    // When the listed path already ends in /name, as when listing one file, the
                    // item is that path itself. Otherwise the name is appended: trunk plus a.cs
                    // gives trunk/a.cs.
                    if (!sPath.EndsWith("/" + sName))
                    {
                        sName = sPath + "/" + sName;
                    }
                    else
                    {
                        sName = sPath;
                    }

                    SCItemType fileType;
                    // A case-insensitive comparison; any kind other than dir, including a missing
                    // or unknown one, is treated as a file.
                    if (string.Compare(sKind, "dir", true) == 0)
                    {
                        fileType = SCItemType.Folder;
                    }
                    else
                    {
                        fileType = SCItemType.File;
                    }


                    XmlNode commitNode = list.SelectSingleNode("commit");
                    // A missing commit node or revision attribute throws here and aborts the whole
                    // list.
                    int rev = int.Parse(commitNode.Attributes["revision"].InnerText);

                    XmlNode authorNode = commitNode.SelectSingleNode("author");
                    string author = (authorNode != null) ? authorNode.InnerText : string.Empty;

                    sName = GetShortPath(sName);
                    // The date is the current time and the comment is empty, because only name,
                    // kind, revision and author are read from the listing.
                    SCItemVersion itemVersion = new SCItemVersion(sName, fileType, rev.ToString(), author, DateTime.Now, string.Empty);

                    arrFiles.Add(itemVersion);                    
                }
                catch (Exception ex)
                {
                    // Rethrowing discards the original exception type but keeps its full text,
                    // stack trace included, in the message.
                    throw new Exception(ex.ToString());
                }
            }

            return arrFiles;
        }

        #endregion

        /// <summary>
        /// Get the history of a source file
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public List<SCItemVersion> GetHistory(string sPath, out string sError)
        {
            // A failed log returns null together with the error, instead of an empty history.
            XmlDocument xdoc = log(sPath, out sError);
            if (!string.IsNullOrEmpty(sError))
            {
                return null;
            }

            // Passes the unescaped path, so matching against changed paths uses the caller's
            // spelling.
            return GetHistoryItemsFromXml(sPath, xdoc, Provider.LongServerName);
        }

        /// <summary>
        /// Builds one FileVersion item per log entry. For a file path, entries whose changed paths
        /// do not include that file are skipped; for a folder path, every entry is kept. Static, so
        /// it can parse log XML obtained elsewhere.
        /// </summary>
        public static List<SCItemVersion> GetHistoryItemsFromXml(string path, XmlDocument xdoc, string serverLongName)
        {
            List<SCItemVersion> History = new List<SCItemVersion>();

            XmlNodeList FileNodes = xdoc.SelectNodes("/log/logentry");

            foreach (XmlNode file in FileNodes)
            {
                try
                {
                    XmlNodeList FileActionNodes = file.SelectNodes("paths/path");

                    string actionText;
                    // File or folder is decided only by whether the path has an extension, so a
                    // folder like v1.0 takes the file branch.
                    if (IsFile(path))
                    {
                        actionText = string.Empty;
                        bool found = false;
                        foreach (XmlNode fileActionNode in FileActionNodes)
                        {
                            // Case-insensitive suffix match against the repository-relative
                            // changed path: .../trunk/a.cs matches /trunk/a.cs. Only the first
                            // match supplies the action.
                            if (path.EndsWith(fileActionNode.InnerText, StringComparison.InvariantCultureIgnoreCase))
                            {
                                actionText = ParseXmlAction(fileActionNode);
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            // Skips revisions that changed other paths only, so a file's history
                            // lists just the revisions that touched it.
                            continue;
                        }
                    }
                    else
                    {
                        List<string> actions = ParseXmlActions(FileActionNodes);
                        // For example, an entry that added one file and modified two gives "added,
                        // modified".
                        actionText = string.Join(", ", actions.ToArray());
                    }

                    // The revision attribute must parse as an int, or the whole history fails
                    // through the catch below.
                    int version = int.Parse(file.Attributes["revision"].InnerText);
                    XmlNode authorNode = file.SelectSingleNode("author");

                    string author = (authorNode != null) ? authorNode.InnerText : string.Empty;
                    DateTime fileDate;
                    // An unparsable date falls back to the current time. A missing date node
                    // throws and aborts the history.
                    if (!DateTime.TryParse(file.SelectSingleNode("date").InnerText, out fileDate))
                    {
                        fileDate = DateTime.Now;
                    }
                    // A missing msg node throws here; an empty one gives an empty comment.
                    string comment = file.SelectSingleNode("msg").InnerText;

                    // The item gets the path without the server name; path itself stays whole for
                    // the suffix match of the later entries.
                    string itemPath = path;
                    // Uses the same culture-sensitive prefix test as GetShortPath.
                    if (path.StartsWith(serverLongName))
                    {
                        itemPath = path.Substring(serverLongName.Length).TrimStart('/');
                    }

                    SCItemVersion itemVersion = new SCItemVersion(itemPath, SCItemType.FileVersion, version.ToString(),
                                                                  author, fileDate, actionText, comment);
                    History.Add(itemVersion);
                }
                catch (Exception ex)
                {
                    // Wraps any parse failure of a single entry, so one bad entry fails the whole
                    // history.
                    throw new Exception(ex.ToString());
                }
            }

            return History;
        }

        /// <summary>
        /// Collects distinct, non-empty action words and sorts them alphabetically, so "modified,
        /// added" comes out as "added, modified".
        /// </summary>
        private static List<string> ParseXmlActions(XmlNodeList nodes)
        {
            List<string> actions = new List<string>();

            foreach (XmlNode node in nodes)
            {
                string action = ParseXmlAction(node);
                // Unknown letters map to an empty string and are dropped here; duplicates are
                // added only once.
                if (!string.IsNullOrEmpty(action) && !actions.Contains(action))
                {
                    actions.Add(action);
                }
            }

            actions.Sort();
            return actions;
        }

        private static string ParseXmlAction(XmlNode node)
        {
            // http://svnbook.red-bean.com/en/1.5/svn.ref.svn.c.log.html#svn.ref.svn.c.log.notes
            string xmlAction = node.Attributes["action"].InnerText;
            // Matches the letter case-insensitively; a missing action attribute throws through the
            // indexer.
            if (string.Compare(xmlAction, "A", true) == 0)
            {
                return "added";
            }
            else if (string.Compare(xmlAction, "D", true) == 0)
            {
                return "deleted";
            }
            else if (string.Compare(xmlAction, "M", true) == 0)
            {
                return "modified";
            }
            else if (string.Compare(xmlAction, "R", true) == 0)
            {
                return "replaced";
            }
            
            // Letters other than A, D, M and R, and empty values, give an empty action.
            return string.Empty;   
        }

        private static bool IsFile(string path)
        {
            // Any extension counts, even on a folder name. A file without an extension is treated
            // as a folder.
            string ext = Path.GetExtension(path);
            return !string.IsNullOrEmpty(ext);
        }

        #region DownloadFolder

        /// <summary>
        /// Turns the filter into svn revision text. None gives an empty string. Date needs a
        /// DateTime in filterObject, or the cast throws. Version uses filterObject.ToString() and
        /// throws on null.
        /// </summary>
        private string GetParamVersionFilter(VersionFilter filterType, object filterObject)
        {
            switch (filterType)
            {
                case VersionFilter.None:
                    {
                        return string.Empty;
                    }
                case VersionFilter.Date:
                    {
                        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.opt.revision
                        DateTime dt = (DateTime)filterObject;
                        // Minute precision in local time: 9:05 on a given day is written as that
                        // day's yyyy-MM-dd followed by 09:05.
                        string sDate = dt.ToString(@"yyyy'-'MM'-'dd' 'HH':'mm");
                        return " -r {\"" + sDate + "\"}";
                    }
                // For example, a value of 1234 gives " -r1234".
                case VersionFilter.Version:
                    {
                        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.opt.revision
                        return string.Format(" -r{0}", filterObject.ToString());
                    }
                default:
                    {
                        // Enum values not handled above fail loudly with both the numeric value
                        // and the name.
                        throw new NotImplementedException(string.Format("LoadVersion: Filter = {0} - {1}.", ((int)filterType).ToString(), filterType.ToString()));
                    }
            }
        }

        /// <summary>
        /// Get all the folder files and subfolders in the specified version
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="localFolder"></param>
        /// <returns></returns>
        public bool DownloadFolder(string sourceFolder, VersionFilter filterType, object filterObject, string localFolder, bool includeSubFolder, out string sError)
        {
            sourceFolder = NeedEscapePath(sourceFolder) ? EscapePath(sourceFolder) : sourceFolder;
            // The checkout template is built first, so the revision filter and -N appended below
            // follow both paths.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "checkout", " checkout \"%1\" \"%2\" ", EscapeForQuotes(sourceFolder), EscapeForQuotes(localFolder.TrimEnd('\\')));
            // The local folder is created before svn runs. A creation failure returns at once with
            // the exception message.
            if (!CreateLocalFolder(localFolder, out sError))
                return false;
            sParams += GetParamVersionFilter(filterType, filterObject);
            if (!includeSubFolder)
            {
                sParams += " -N";
            }
            // As with the other commands, any standard-error text makes this fail, even if the
            // checkout completed.
            Execute(sParams, false, out sError);
            if (!string.IsNullOrEmpty(sError))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Exports one file at the specified version into the local folder
        /// </summary>
        public bool DownloadFile(string sourceFile, VersionFilter filterType, object filterData, string localFolder, out string sError)
        {
            sourceFile = NeedEscapePath(sourceFile) ? EscapePath(sourceFile) : sourceFile;
            // --force lets export overwrite files that already exist in the local folder.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "export", " export --force \"%1\" \"%2\" ", EscapeForQuotes(sourceFile), EscapeForQuotes(localFolder.TrimEnd('\\')));
            if (!CreateLocalFolder(localFolder, out sError))
                return false;
            sParams += GetParamVersionFilter(filterType, filterData);
            Execute(sParams, false, out sError);

            // Success means only that svn wrote nothing to standard error.
            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// Creates the local folder if it is missing; a failure to create it is returned as the
        /// error.
        /// </summary>
        static bool CreateLocalFolder(string localFolder, out string sError)
        {
            sError = string.Empty;
            try
            {
                if (!System.IO.Directory.Exists(localFolder))
                    System.IO.Directory.CreateDirectory(localFolder);
            }
            catch (Exception e)
            {
                sError = e.Message;
                return false;
            }
            return true;
        }

        /// <param name="sFileName"></param>
        public bool AddFile(string sFileName, out string sError)
        {
            // --parents also schedules any unversioned parent folders for addition. The path is
            // quote-escaped but not percent-encoded.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "add", " add \"%1\" --parents ", EscapeForQuotes(sFileName));
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        #endregion


        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.sw.delete
        // http://svnbook.red-bean.com/en/1.5/svn-book.html#svn.ref.svn.sw.commit
        /// <param name="sFileName"></param>
        public bool DeleteFileSC(string sFileName, out string sError)
        {
            sFileName = NeedEscapePath(sFileName) ? EscapePath(sFileName) : sFileName;
            // Built with string.Format instead of Provider.GetCmdLine, so no configured template
            // applies. The empty -m message is used when svn commits a delete on a URL at once.
            string sParams = string.Format(" delete \"{0}\" -m \"\" ", EscapeForQuotes(sFileName));
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        public bool DeleteFile(string localFile, out string sError)
        {
            // --force lets svn delete locally modified or unversioned items. The path is not
            // percent-encoded.
            string sParams = Provider.GetCmdLine("Subversion\\Commands", "delete", " delete --force \"%1\" ", EscapeForQuotes(localFile));
            Execute(sParams, false, out sError);

            return string.IsNullOrEmpty(sError);
        }

        #endregion

    }
}
