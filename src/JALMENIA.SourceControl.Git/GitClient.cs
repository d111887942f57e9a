/*
 * Wraps the git command-line tool so that a source-control provider can read history, list files,
 * check out versions, commit, tag and push. Every public operation builds an argument string
 * through the provider's GetCmdLine and runs git once or more through Execute, in the local
 * repository folder and with git's output captured. Success is judged mostly by whether git wrote
 * anything to standard error, not by the exit code. Version filters (latest, date, label,
 * changeset) are first resolved to a branch name or commit hash and then passed to checkout or
 * ls-tree. Log output is wrapped in marker strings and cut back into SCItemVersion records.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JALMENIA.SourceControl;

namespace JALMENIA.SourceControl.Git
{
    public class GitClient
    {
        /// <summary>
        /// Log fields are wrapped in these marker strings so that the text between them can be cut
        /// out with IndexOf. Authors, messages and decorations may hold spaces, commas or newlines,
        /// but are unlikely to hold these sequences.
        /// </summary>
        private const string LOG_AUTHOR = "<-<-<-<_Author;>->->->";
        private const string LOG_DATE = "<-<-<-<_Date;>->->->";
        private const string LOG_MSG = "<-<-<-<_Message;>->->->";
        private const string LOG_HASH = "<-<-<-<_Hash;>->->->";
        private const string LOG_END = "<-<-<-<_End;>->->->";
        private const string LOG_TAGS = "<-<-<-<_Tags;>->->->";

        /// <summary>
        /// Provides the repository settings (local path, server name, branch, credentials), the
        /// proxy settings and the command templates that every method reads when it builds a git
        /// call.
        /// </summary>
        private GitProvider Provider;

        public GitClient(GitProvider provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// Runs "git --version" without authentication. It returns git's text, or null together
        /// with an error message when git cannot be started.
        /// </summary>
        public string GetVersionClient(out string sError)
        {
            int iExitCode;
            return Execute(" --version", false, out sError, out iExitCode);
        }

        /// <summary>
        /// Shorthand for a call that needs no proxy or global options and whose exit code the
        /// caller ignores.
        /// </summary>
        private string Execute(string sParams, out string sError)
        {
            int iExitCode;
            return Execute(sParams, false, out sError, out iExitCode);
        }

        /// <summary>
        /// Starts git with the given arguments and returns its standard output. It returns null
        /// only when git exits non-zero and also writes to standard error, or when the process
        /// cannot be started. A non-zero exit with an empty standard error still returns the
        /// output. Any standard error text is passed back in sError even on success, so callers
        /// that test sError treat warnings as failures.
        /// </summary>
        private string Execute(string sParams, bool needAuth, out string sError, out int iExitCode)
        {
            sError = String.Empty;
 
            var pProcess = new Process();
            iExitCode = 0;
            if (needAuth)
            {
                // Proxy options are added only for http(s) servers when a proxy is enabled. The
                // global options are added for every authenticated call. git reads both only
                // before the subcommand, so they go in front of it.
                if (Provider.Data.LongServerName.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) && Provider.cfgProxy.EnableProxy)
                {
                    sParams = Provider.cfgProxy.ToCmdLine() + sParams;
                }
                sParams =  Provider.GetCmdLine( "Git\\Commands", "globaloptions", String.Empty ) + sParams;
            }

            // UtilExe holds the path to the git executable and is empty until it is set from
            // outside.
            ProcessStartInfo pStart = new ProcessStartInfo( UtilExe, sParams);

            pStart.RedirectStandardOutput = true;
            pStart.RedirectStandardError = true;
            pStart.UseShellExecute = false;
            pStart.CreateNoWindow = true;
            // Only standard output is decoded as UTF-8, so non-ASCII file names and messages
            // survive. Standard error uses the default encoding.
            pStart.StandardOutputEncoding = System.Text.Encoding.UTF8;

            pStart.WorkingDirectory = Provider.Data.LocalRepositoryPath;
            // The password reaches git in the environment, which other users cannot read, through a
            // credential helper that prints it; the list of helpers is emptied before, so none of
            // the configured ones is asked or stores it.
            if (!string.IsNullOrEmpty(Provider.Data.Password))
            {
                pStart.EnvironmentVariables["GIT_CONFIG_COUNT"] = "2";
                pStart.EnvironmentVariables["GIT_CONFIG_KEY_0"] = "credential.helper";
                pStart.EnvironmentVariables["GIT_CONFIG_VALUE_0"] = string.Empty;
                pStart.EnvironmentVariables["GIT_CONFIG_KEY_1"] = "credential.helper";
                pStart.EnvironmentVariables["GIT_CONFIG_VALUE_1"] = "!f() { printf 'password=%s\\n' \"$JALMENIA_GIT_PASSWORD\"; }; f";
                pStart.EnvironmentVariables["JALMENIA_GIT_PASSWORD"] = Provider.Data.Password;
            }

            pProcess.StartInfo = pStart;
            try
            {
                pProcess.Start();
                // Standard error is read in the background while standard output is read to the
                // end before waiting for exit, so neither full pipe can block the child process.
                var errorReader = pProcess.StandardError.ReadToEndAsync();
                var sRet = pProcess.StandardOutput.ReadToEnd();
                pProcess.WaitForExit();
                sError = errorReader.Result;
                iExitCode = pProcess.ExitCode;
                pProcess.Close();
                // With exit code 0, the output is returned even if standard error holds text, for
                // example the progress messages git prints there.
                if (iExitCode != 0 && !string.IsNullOrEmpty(sError))
                {
                    return null;
                }
                return sRet;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // A Win32Exception from Start is taken to mean that the executable could not be
                // found at the UtilExe path.
                sError = "The executable file git.exe was not found. Please specify the correct path in the Tools -> Options -> Source Control Providers.";
                return null;
            }
            catch (System.Exception ex)
            {
                sError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Quotes text for placement inside a double-quoted argument, following the Windows
        /// command-line parsing rules. Null or empty input comes back unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Each double quote becomes backslash-quote, and the backslashes in front of it are
            // doubled. For example, a"b becomes a\"b, and a\"b becomes a\\\"b, so the quote stays
            // part of the text.
            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so that they cannot escape the closing quote that
            // the template adds. For example, dir\ becomes dir\\.
            return Regex.Replace(value, @"(\\+)$", "$1$1");
        }

        /// <summary>
        /// Removes the path recursively from both the index and the working tree. The path is first
        /// made relative with "./" and then percent-escaped if it holds ;, ^, { or }.
        /// </summary>
        public bool Delete(string sourcePath, out string sError)
        {
            sourcePath = ConvertPath( sourcePath, false);
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;
            // In each GetCmdLine call, the numbered placeholders %1, %2 and so on in the default
            // template match the arguments that follow, in order.
            string sParams = Provider.GetCmdLine( "Git\\Commands", "rm", " rm -r \"%1\"", sourcePath);
            Execute(sParams, out sError);
            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// Возвращает журнал комитов.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="onlyTags"></param>
        /// <param name="forCurrentPathOnly"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public string Log(string sourcePath, bool onlyTags, bool forCurrentPathOnly, out string sError)
        {
            // The escaping step runs before ConvertPath here, while GetFilesList runs it after.
            // Both steps touch only different characters, except that EscapePath leaves a leading
            // "./" untouched.
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;
            sourcePath = ConvertPath(sourcePath, false);

            // The default form logs the whole current branch (%8). Each commit is printed as hash,
            // author, committer date in ISO format, subject and body, and short decorations, each
            // after its marker, with LOG_END closing the record for GetHistoryItemsFromString.
            string sParams = Provider.GetCmdLine( "Git\\Commands", "log", " log --format=\"%1%h%2%an%3%cd%4%s %b%5%d%6\" --decorate=short --date=iso %8", 
                LOG_HASH, LOG_AUTHOR, LOG_DATE, LOG_MSG, LOG_TAGS, LOG_END, sourcePath, Provider.Data.CurrentBranch);

            // This adds the quoted path (%7) so that only commits touching it are listed.
            if (forCurrentPathOnly)
            {
                sParams = Provider.GetCmdLine( "Git\\Commands", "log", " log --format=\"%1%h%2%an%3%cd%4%s %b%5%d%6\" --decorate=short --date=iso %8 \"%7\"", 
                    LOG_HASH, LOG_AUTHOR, LOG_DATE, LOG_MSG, LOG_TAGS, LOG_END, sourcePath, Provider.Data.CurrentBranch);
            }

            // This form overrides both forms above. --tags --no-walk lists one entry for each
            // tagged commit, without walking its ancestors.
            if (onlyTags)
            {
                sParams = Provider.GetCmdLine( "Git\\Commands", "log", " log --tags --no-walk --format=\"%1%h%2%an%3%cd%4%s %b%5%d%6\" --decorate=short --date=iso --all %8", 
                    LOG_HASH, LOG_AUTHOR, LOG_DATE, LOG_MSG, LOG_TAGS, LOG_END, sourcePath, Provider.Data.CurrentBranch);
            }

            return Execute(sParams, out sError);
        }
        /// <summary>
        /// Return filter param in GIT 
        /// </summary>
        /// <param name="filterType"></param>
        /// <param name="filterObject"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        private string GetParamVersionFilter(string sourcePath, VersionFilter filterType, object filterObject, out string sError)
        {
            // The error is cleared here because the Latest and ChangeSet cases never set it, while
            // the Date and Label cases may.
            sError = string.Empty;

            switch (filterType)
            {
                // For the latest version the branch name is used, so git resolves it to the branch
                // tip.
                case VersionFilter.Latest:
                    return Provider.Data.CurrentBranch;

                case VersionFilter.Date:
                    return GetVersionByDate(sourcePath, filterObject, out sError);

                case VersionFilter.Label:
                    return GetVersionByTag(sourcePath, (string)filterObject, out sError);

                // The changeset object's text is used directly as the revision.
                case VersionFilter.ChangeSet:
                    return String.Format(filterObject.ToString());

                default:
                    throw new NotImplementedException(String.Format("LoadVersion: Filter = {0} - {1}.", ((int)filterType).ToString(), filterType.ToString()));
            }
        }

        /// <summary>
        /// Finds the newest commit on the current branch made before the given moment and returns
        /// its hash. It returns an empty string, together with an error, when there is none.
        /// </summary>
        private string GetVersionByDate(string sourcePath, object filterObject, out string sError)
        {
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;

            var dt = (DateTime)filterObject;
            // The separators are quoted literals, so the current culture cannot replace them in
            // the --before value.
            string sDate = dt.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss");
            if( !string.IsNullOrEmpty(sourcePath))
            {
                sourcePath = "\"" + sourcePath +"\"";
            }

            // Only the date (%1) and the branch (%3) are placed in the default template.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", 
                    "rev-list", 
                    " rev-list %3 -n 1 --before=\"%1\" ", 
                    sDate, sourcePath, Provider.Data.CurrentBranch);

            var str = Execute(sCmdExecute, out sError);
            if (!string.IsNullOrEmpty(str))
            {
                // rev-list ends its output with a newline, which is removed so the hash can be
                // inserted into another command line.
                return str.Replace("\n", "");
            }
            if (string.IsNullOrEmpty(sError))
            {
                // No commit is that old: with no revision, checkout would silently give the current files.
                sError = "There is no version before " + sDate + ".";
            }
            return string.Empty;
        }

        /// <summary>
        /// Resolves a tag to the commit it points to, using rev-list -n 1. It returns an empty
        /// string when git prints nothing, in which case sError carries git's message if any.
        /// </summary>
        private string GetVersionByTag(string sourcePath, string sTag, out string sError)
        {
            sourcePath = NeedEscapePath(sourcePath) ? EscapePath(sourcePath) : sourcePath;

            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "rev-list", " rev-list %1 -n 1", sTag, sourcePath);
            var str = Execute(sCmdExecute, out sError);
            if (!string.IsNullOrEmpty(str))
            {
                return str.Replace("\n", "");
            }
            return string.Empty;
        }

        /// <summary>
        /// This only checks that "git status" runs without writing to standard error. The porcelain
        /// output itself is thrown away.
        /// </summary>
        public bool Status(out string sError)
        {
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "status", " status --porcelain");
            Execute(sCmdExecute, out sError);
            return string.IsNullOrEmpty(sError);
        }
        /// <summary>
        /// Return true if there remote repository (valid info)
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="sError"></param>
        /// <returns></returns>        
        public bool Info(string serverName, out string sError)
        {
            // The local branch list is used later to spot a repository without commits. Its error
            // is overwritten by the push below.
            var lLocalBranches = this.GetLocalBranches(out sError);

            // The user name is embedded in the URL only for the command line. Below, the URL is
            // swapped back to the plain one in error text.
            string sServerName = AddLoginPassword(serverName);
            // A dry-run push with the user name in the URL tests whether the remote can be reached
            // and accepts the branch, without sending anything.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "push", " push --quiet --dry-run --porcelain %1 %2", sServerName, Provider.Data.CurrentBranch);
            Execute(sCmdExecute, out sError);
            if (!string.IsNullOrEmpty(sError))
            {
                // The swap reverses AddLoginPassword, so the user name does not show in the
                // message. "hint:" prefixes are dropped from git's advice lines.
                sError = sError.Replace(sServerName, serverName).Replace("hint:", "");
            }

            // "error: src refspec master does not match any." - new empty repository
            if (lLocalBranches.Count == 0 && sError.Contains("not match"))
            {
                sError = String.Empty;
            }

            return string.IsNullOrEmpty(sError);
        }


        /// <summary>
        /// Git has no file locks here, so every file is reported as unlocked.
        /// </summary>
        public bool IsLocked(string sourceFile)
        {
            return false;
        }

        /// <summary>
        /// "git reset &lt;path&gt;" only unstages the path. Changes in the working tree are kept.
        /// </summary>
        public bool UndoCheckOut(string localPath, out string sError)
        {
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "reset", " reset \"%1\" ", localPath);
            Execute(sCmdExecute, out sError);
            return string.IsNullOrEmpty(sError);
        }

        public bool CheckIn(string sourceFolder, string sComment, out string sError)
        {
            // Commits only what is staged under sourceFolder. --allow-empty-message lets an empty
            // comment through, and EscapeArgument keeps any quotes inside the comment.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "commit", " commit \"%1\" --allow-empty-message -m \"%2\" ", sourceFolder, EscapeArgument(sComment));
            Execute(sCmdExecute, out sError);
            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// Removes LongServerName from the front of the path, along with any slashes that follow
        /// it. Other paths are returned unchanged.
        /// </summary>
        private string GetShortPath(string FullPath)
        {
            if (FullPath.StartsWith(Provider.Data.LongServerName))
            {
                var path = FullPath.Substring(Provider.Data.LongServerName.Length);
                return path.TrimStart('/');
            }

            return FullPath;
        }

        /// <summary>
        /// A new array is built on each read. EscapePath replaces these characters with their %XX
        /// codes.
        /// </summary>
        private char[] NeedEscapePathChars
        {//GIT use \" for \", but not understand ';'
            get { return new char[] { ';', '^', '{', '}' }; }
        }

        private bool NeedEscapePath(string file)
        {
            return file.IndexOfAny(NeedEscapePathChars) != -1;
        }

        /// <summary>
        /// Percent-escapes the path. % itself goes first, as %25, so the %3B, %5E, %7B and %7D
        /// codes added for ;, ^, { and } are not escaped a second time.
        /// </summary>
        private string EscapePath(string file)
        {
            if (file.Contains("%")) //Escape symbol
            {
                file = file.Replace("%", "%25");
            }

            foreach (char c in NeedEscapePathChars)
            {                
                if (file.IndexOf(c) != -1)
                {
                    string replacableChar = c.ToString();
                    // The character code is formatted as two hex digits. For example, ';' has code
                    // 59 and becomes "%3B".
                    string substitutionChar = string.Format("%{0:X}", (int)c);
                    file = file.Replace(replacableChar, substitutionChar);
                }
            }
            return file;
        }

        /// <summary>
        /// Returns the short name of the checked-out branch. It returns an empty string when no
        /// local repository path is set or git prints nothing.
        /// </summary>
        public string GetCurrentBranch(out string sError)
        {
            sError = string.Empty;

            string str = string.Empty;
            if (!string.IsNullOrEmpty(Provider.Data.LocalRepositoryPath))
            {
                // --abbrev-ref HEAD prints the branch name, or the word HEAD when no branch is
                // checked out.
                var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "rev-parse", " rev-parse --abbrev-ref HEAD");
                str = Execute(sCmdExecute, out sError);
            }
            if (!string.IsNullOrEmpty(str))
            {
                return str.Replace("\n", "");
            }
            return string.Empty;
        }

        /// <summary>
        /// Return first 7 sign ID last commit
        /// </summary>
        /// <param name="sError"></param>
        /// <returns></returns>
        public string GetLastRevision(out string sError)
        {
            sError = string.Empty;

            string str = string.Empty;
            if (!string.IsNullOrEmpty(Provider.Data.LocalRepositoryPath))
            {
                // Returns the abbreviated hash of HEAD, without the newline, or an empty string
                // when there is no local path or no output.
                var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "rev-parse", " rev-parse --short HEAD");
                str = Execute(sCmdExecute, out sError);
            }
            if (!string.IsNullOrEmpty(str))
            {
                return str.Replace("\n", "");
            }
            return string.Empty;
        }

        /// <summary>
        /// Return top-level folder of the working tree
        /// </summary>
        /// <param name="sError"></param>
        /// <returns></returns>
        public string GetRootFolder(out string sError)
        {
            sError = string.Empty;

            string str = string.Empty;
            if (!string.IsNullOrEmpty(Provider.Data.LocalRepositoryPath))
            {
                // Returns the top folder of the working tree as git prints it, without the
                // trailing newline.
                var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "rev-parse", " rev-parse --show-toplevel");
                str = Execute(sCmdExecute, out sError);
            }
            if (!string.IsNullOrEmpty(str))
            {
                return str.Replace("\n", "");
            }
            return string.Empty;
        }

        /// <summary>
        /// Возвращает список локальных веток
        /// </summary>
        public List<string> GetLocalBranches(out string sError)
        {
            sError = string.Empty;

            // show-ref --heads lists only local branches. A repository without commits has none.
            var sCmdExecute =  Provider.GetCmdLine( "Git\\Commands", "show-ref", " show-ref --heads");
            var sRet = Execute(sCmdExecute, out sError);
            // On any standard error output an empty list is returned. Callers read an empty list
            // as a repository with no commits.
            if (!string.IsNullOrEmpty(sError))
            {
                return new List<string>();
            }

            var lRetBranches = new List<string>();
            int lastIndx;
            // Each show-ref line reads "<hash> refs/heads/<name>". The whole name after
            // "refs/heads/" is kept, so a branch named a/b is listed as a/b.
            foreach (var str in sRet.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    // Any parse exception is rethrown below as a plain Exception carrying the full
                    // text of the original.
                    lastIndx = str.IndexOf( "refs/heads/");
                    lRetBranches.Add(str.Substring(lastIndx + "refs/heads/".Length));
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.ToString());
                }
            }
            return lRetBranches;
        }

        /// <summary>
        /// Возвращает true, если такая локальная ветка существует
        /// </summary>
        public bool IsBranch(string sBranchName, out string sError)
        {
            // The match is exact and case-sensitive, against the full names returned by
            // GetLocalBranches.
            return GetLocalBranches(out sError).Contains(sBranchName);
        }

        /// <summary>
        /// For http and https addresses, the user name is inserted right after "://" with
        /// Uri.EscapeDataString, so an @ or : in the name becomes %40 or %3A and cannot split the
        /// URL. A null user name gives an empty name followed by "@".
        /// </summary>
        private string AddLoginPassword(string serverName)
        {
            string sServerName = serverName;
            if (serverName.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                int indx = serverName.IndexOf("://") + 3;
                // Only the user name goes into the URL; Execute hands git the password.
                sServerName = serverName.Substring(0, indx) + Uri.EscapeDataString(Provider.Data.Username ?? string.Empty) + "@" + serverName.Substring(indx);
            }
            // Trailing slashes are trimmed for every address, including non-http ones.
            return sServerName.TrimEnd('/');
        }
        /// <summary>
        /// Отправить текущие изменения на центральный сервер
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public bool Push(string serverName, out string sError)
        {
            int iExitCode;
            string sServerName = AddLoginPassword(serverName);
            // This pushes the current branch to the given server with the user name added to the
            // URL. needAuth is true, so the proxy and global options are added.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "push", " push %1 %2", sServerName, Provider.Data.CurrentBranch);
            Execute(sCmdExecute, true, out sError, out iExitCode);
            // git push writes progress to standard error even when it succeeds. Exit code 0
            // therefore clears the error, and only a failed push keeps its message.
            if (iExitCode == 0)
            {
                sError = string.Empty;
            }

            if (!string.IsNullOrEmpty(sError))
            {
                sError = sError.Replace(sServerName, serverName).Replace( "hint:", "");
            }
            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// Возвращает список файлов.
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="filterType"></param>
        /// <param name="filterObject"></param>
        /// <param name="bIncludeSubFolder"></param>
        /// <param name="isFolder"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public List<SCItemVersion> GetFilesList(string sPath, VersionFilter filterType, object filterObject, bool bIncludeSubFolder, bool isFolder, out string sError)
        {
            sError = String.Empty;

            // Done first so that a repository without commits can be recognised after ls-tree. Its
            // error is overwritten next.
            var lLocalBranches = this.GetLocalBranches(out sError);
            // The path is escaped, then made relative with "./", and for folders gets a trailing
            // "/".
            string sourcePath = NeedEscapePath(sPath) ? EscapePath(sPath) : sPath;

            sourcePath = ConvertPath(sourcePath, isFolder);
            
            string sFilterParam = string.Empty;          
            // A date or label that cannot be resolved stops the listing with a null result and
            // git's error, or the "no version before" message.
            sFilterParam = GetParamVersionFilter(sourcePath, filterType, filterObject, out sError);
            if (!String.IsNullOrEmpty(sError))
            {
                return null;
            }

            // --full-tree prints paths from the repository root, whatever the working folder. -r
            // descends into subfolders. %1 is the branch or commit resolved above.
            var sCmdExecute =  Provider.GetCmdLine( "Git\\Commands",
                                            "ls-tree",
                                            " ls-tree --full-tree %1 %2 \"%3\"",
                                            sFilterParam,
                                            bIncludeSubFolder ? "-r" : String.Empty,
                                            sourcePath);
            // For the latest version, the command has already been built with the branch name. The
            // version stored in each item is replaced by the hash of the newest commit before now.
            if (filterType == VersionFilter.Latest)
            {
                sFilterParam = GetParamVersionFilter(sourcePath, VersionFilter.Date, DateTime.Now, out sError);
            }

            string sRet = Execute(sCmdExecute, out sError);
            // In a repository with no commits, an error naming master is treated as an empty
            // listing rather than a failure.
            if (lLocalBranches.Count == 0 && sError.Contains("name master"))
            {
                sError = String.Empty;
                return new List<SCItemVersion>();
            }

            if (!String.IsNullOrEmpty(sError) )
            {
                return null;
            }

            var lRetFiles = new List<SCItemVersion>();
            int i;
            string sPart;
            SCItemType eType;
            string sLabel;
            SCItemVersion pItem;
            foreach (var str in sRet.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    // Each ls-tree line is "<mode> <type> <hash>", then a tab, then the path. The
                    // type is read from the part before the tab, and the path from the part after
                    // it.
                    i = str.IndexOf("\t");
                    sPart = str.Substring(i + 1);
                    sPart = "/" + sPart;
                    eType = SCItemType.Project;
                    // tree gives a folder and blob gives a file. Any other type, such as commit
                    // for a submodule, stays Project.
                    if (str.Substring(0, i).Contains("tree"))
                    {
                        eType = SCItemType.Folder;
                    }
                    else if (str.Substring(0, i).Contains("blob"))
                    {
                        eType = SCItemType.File;
                    }

                    sLabel = String.Empty;
      
                    sPart = GetShortPath(sPart);

                    // Each item gets the resolved revision, an empty label and the current time as
                    // its date, not the commit's date.
                    pItem = new SCItemVersion(sPart, eType, sFilterParam, sLabel, DateTime.Now, String.Empty);
                    lRetFiles.Add(pItem);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.ToString());
                }
            }
            return lRetFiles;
        }

        /// <summary>
        /// Runs Log and parses its output. It returns null when git wrote any error text.
        /// </summary>
        public List<SCItemVersion> GetHistory(string sPath, bool onlyTags, bool forCurrentPathOnly, out string sError)
        {
            var sLog = this.Log(sPath, onlyTags, forCurrentPathOnly, out sError);
            if (!String.IsNullOrEmpty(sError))
            {
                return null;
            }

            return GitClient.GetHistoryItemsFromString(sPath, onlyTags, sLog, Provider.Data.LongServerName);
        }

        /// <summary>
        /// Turns marked-up log text into one SCItemVersion per tag of each commit. Untagged commits
        /// get one item with an empty tag, unless onlyTags is set. Every item carries the same
        /// path.
        /// </summary>
        public static List<SCItemVersion> GetHistoryItemsFromString(string path, bool onlyTags, string sLog, string serverLongName)
        {
            var lRetFiles = new List<SCItemVersion>();
            string hash, author;
            DateTime commitDate;
            // Records are split on the end marker plus newline, so newlines inside a commit body
            // stay in the message. Empty pieces are dropped.
            foreach (var str in sLog.Split(new[] { LOG_END + "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    int pos = 0;
                    int lastPos = 0;
                    
                    //HASH
                    pos = str.IndexOf(LOG_HASH) + LOG_HASH.Length;
                    // Each field is cut from just after its own marker up to the next marker. If a
                    // marker is missing, Substring throws, and the error is rethrown below with
                    // its full text.
                    lastPos = str.IndexOf(LOG_AUTHOR);
                    hash = str.Substring(pos, (lastPos - pos));

                    //Author
                    pos = lastPos + LOG_AUTHOR.Length;
                    lastPos = str.IndexOf(LOG_DATE);
                    author = str.Substring(pos, (lastPos - pos));

                    //Date
                    pos = lastPos + LOG_DATE.Length;
                    lastPos = str.IndexOf(LOG_MSG);
                    var sDate = str.Substring(pos, (lastPos - pos));
                    // The ISO date from git is parsed with the current culture. An empty field
                    // gives DateTime's default value.
                    commitDate = !string.IsNullOrEmpty(sDate) ? Convert.ToDateTime(sDate) : default(DateTime);

                    //Msg
                    pos = lastPos + LOG_MSG.Length;
                    lastPos = str.IndexOf(LOG_TAGS);
                    string sMsg = str.Substring(pos, (lastPos - pos));

                    //Tag
                    pos = lastPos + LOG_TAGS.Length;
                    // The decoration text runs from after the tags marker to the end of the
                    // record.
                    var tags = ParseTags(str.Substring(pos));
                    if (tags != null && tags.Count > 0)
                    {
                        foreach (string tag in tags)
                        {
                            lRetFiles.Add(new SCItemVersion(path, SCItemType.Project, hash, author, commitDate, tag, sMsg));                                                            
                        }
                    }
                    else
                    {
                        // In tag-only mode, tagged commits are the only ones wanted, so a commit
                        // without tags is skipped.
                        if (!onlyTags)
                        {
                            lRetFiles.Add(new SCItemVersion(path, SCItemType.Project, hash, author, commitDate, String.Empty, sMsg));                            
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.ToString());
                }
            }
            return lRetFiles;
        }

        /// <summary>
        /// Pulls tag names out of a short decoration string. It returns null for empty input and an
        /// empty list when there are no tags.
        /// </summary>
        private static ArrayList ParseTags(string sRefs)
        {
            if (string.IsNullOrEmpty(sRefs))
            {
                return null;
            }
            
            ArrayList lTags = new ArrayList();
            int i = 0;
            int from = 0;
            
            // A tag may come first, right after the parenthesis, or follow other refs after ", ".
            // The prefix length (6 or 7) records how much text to skip.
            i = sRefs.IndexOf("(tag: ");
            int length = 6;
            if (i == -1)
            {
                i = sRefs.IndexOf(", tag: ");
                length = 7;
            }
            // Trace for " (HEAD -> main, tag: v1, tag: v2)": ", tag: " is found, and the rest
            // becomes "v1, tag: v2)". The next ", tag: " at index 2 gives "v1". The rest becomes
            // "v2)", no marker, comma or tag is left, so ")" at index 2 gives "v2".
            while (i > -1)
            {
                sRefs = sRefs.Substring(i + length);                
                from = sRefs.IndexOf("(tag: ");
                length = 6;
                if (from == -1) { from = sRefs.IndexOf(", tag: "); length = 7; }
                i = from;
                // When no further tag follows, the current name ends at the next comma (another
                // ref) or at the closing parenthesis.
                if (from == -1) from = sRefs.IndexOf(",");
                if (from == -1) from = sRefs.IndexOf(")");
                string sTag = sRefs.Substring(0, from);
                lTags.Add(sTag);
            }
            return lTags;
        }

        /// <summary>
        /// Creates the folder if it is missing. Argument, access, I/O and not-supported errors
        /// become message text, and any other exception propagates. An empty path does nothing.
        /// </summary>
        private void CreateFolder(string path, out string error )
        {
            error = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(path) && !System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (System.ArgumentException ex)
            {
                error = ex.Message;
            }
            catch (System.UnauthorizedAccessException ex)
            {
                error = ex.Message;
            }
            catch (System.IO.IOException ex)
            {
                error = ex.Message;
            }
            catch (System.NotSupportedException ex)
            {
                error = ex.Message;
            }
        }
        /// <summary>
        /// Скачивает файл с сервера.
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="localPath"></param>
        /// <param name="filterType"></param>
        /// <param name="filterObject"></param>
        /// <param name="isFile"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public bool Download(string sourcePath, string localPath, VersionFilter filterType, object filterObject, bool isFile, out string sError)
        {
            // The target folder must exist before git writes files into it.
            CreateFolder(localPath, out sError);
            if( !string.IsNullOrEmpty( sError))
            {
                return false;
            }

            var lLocalBranches = this.GetLocalBranches(out sError);
            // --work-tree sends the checked-out files to localPath instead of the repository's
            // working tree. --force overwrites files already there. The version is resolved while
            // the arguments are built, so its error is in sError by the next check.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands",
                                            "checkout",
                                            " --work-tree=\"%3\" checkout --quiet --force %1 \"%2\" ",
                                            GetParamVersionFilter(sourcePath, filterType, filterObject, out sError),
                                            sourcePath,
                                            localPath);
            // A version that does not resolve stops here, so checkout never runs without one.
            if (!string.IsNullOrEmpty(sError))
            {
                return false;
            }

            Execute(sCmdExecute, out sError);
            // In a repository with no commits, a pathspec that does not match is not counted as a
            // failure.
            if (lLocalBranches.Count == 0 && sError.Contains("not match"))
            {
                sError = string.Empty;
            }

            if (!string.IsNullOrEmpty(sError))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Makes a path relative to the repository folder. For example, "" becomes "./" and "src/a"
        /// becomes "./src/a", and with isFolder, "src" becomes "./src/".
        /// </summary>
        public string ConvertPath(string sPath, bool isFolder)
        {
            int len = sPath.Length;
            if (len == 0)
            {
                return "./";
            }
            
            // Paths that already start with '.' are left without the "./" prefix.
            if (sPath.Substring(0, 1) != ".")
            {
                sPath = "./" + sPath;
                len++;                
            }
            // len was increased with the prefix, so this checks the real last character of the
            // path.
            if (isFolder && sPath.Substring(len - 1) != "/")
            {
                sPath += "/";
            }
            return sPath;
        }

        /// <summary>
        /// Переключает рабочую копию на указанную версию.
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="filterType"></param>
        /// <param name="filterObject"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public bool Checkout(string sourceFolder, VersionFilter filterType, object filterObject, out string sError)
        {
            // Switches the working copy's HEAD to the resolved branch or commit. A failed resolve
            // stops it before git runs.
            var lLocalBranches = this.GetLocalBranches(out sError);
            // Only the resolved version (%1) is placed in the default template.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands",
                                            "checkout",
                                            " checkout --quiet %1 ",
                                            GetParamVersionFilter(sourceFolder, filterType, filterObject, out sError), sourceFolder);
            if (!string.IsNullOrEmpty(sError))
            {
                return false;
            }
            // As in Download, a failure to match in a repository with no local branches is
            // cleared.
            Execute(sCmdExecute, out sError);
            if (lLocalBranches.Count == 0 && sError.Contains("not match"))
            {
                sError = string.Empty;
            }

            if (!string.IsNullOrEmpty(sError))
            {
                return false;
            }
            return true;
        }

        public bool AddFiles(string sourceFolder, out string sError)
        {
            // --all stages new, changed and deleted files under the folder.
            var sCmdExecute = Provider.GetCmdLine( "Git\\Commands", "add", " add --all \"%1\" ", sourceFolder);
            Execute(sCmdExecute, out sError);
            return string.IsNullOrEmpty(sError);
        }

        public bool Tag(string sTagName, string sMessage, out string sError)
        {
            string sCmdStr;
            // Without a message a lightweight tag is made. With one, -m makes an annotated tag,
            // and the message is escaped for the quotes.
            if (string.IsNullOrEmpty(sMessage))
            {
                sCmdStr = Provider.GetCmdLine( "Git\\Commands", "tag", " tag %1", sTagName);
            }
            else
            {
                sCmdStr = Provider.GetCmdLine( "Git\\Commands", "tag", " tag %1 -m \"%2\" ", sTagName, EscapeArgument(sMessage));
            }
            Execute(sCmdStr, out sError);
            return string.IsNullOrEmpty(sError);
        }

        /// <summary>
        /// Shared by all instances. Execute starts this executable, so it must hold the git path
        /// before any call.
        /// </summary>
        public static string UtilExe = String.Empty;
    }
}
