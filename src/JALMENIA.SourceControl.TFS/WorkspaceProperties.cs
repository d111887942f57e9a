namespace JALMENIA.SourceControl.TFS
{
    /*
    * The essential name/path/comment of a workspace.
    */
    internal class WorkspaceProperties
    {
        public string Name;
        /// <summary>
        /// Folders is a single string, not a list of folders.
        /// </summary>
        public string Folders;
        public string Comment;
    }


}
