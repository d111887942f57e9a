// Stand-in for the host program's SDK: the kinds of item a source-control part reports.
namespace JALMENIA.SourceControl
{
    public enum SCItemType
    {
        Project,
        Folder,
        File,
        FileVersion
    }
}
