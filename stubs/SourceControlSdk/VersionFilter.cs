// Stand-in for the host program's SDK: how the host names the version of an item it asks for.
namespace JALMENIA.SourceControl
{
    public enum VersionFilter
    {
        None,
        Latest,
        Date,
        Label,
        ChangeSet,
        Version
    }
}
