// Stand-in for the host program's SDK: one item, or one version of an item, that a
// source-control part hands back to the host.
using System;

namespace JALMENIA.SourceControl
{
    public class SCItemVersion
    {
        public SCItemVersion(string path, SCItemType itemType, string version, string author, DateTime date, string comment)
            : this(path, itemType, version, author, date, string.Empty, comment)
        {
        }

        public SCItemVersion(string path, SCItemType itemType, string version, string author, DateTime date, string label, string comment)
        {
            Path = path;
            ItemType = itemType;
            Version = version;
            Author = author;
            Date = date;
            Label = label;
            Comment = comment;
        }

        public string Path { get; private set; }
        public SCItemType ItemType { get; private set; }
        public string Version { get; private set; }
        public string Author { get; private set; }
        public DateTime Date { get; private set; }
        public string Label { get; private set; }
        public string Comment { get; private set; }
    }
}
