// Stand-in for Microsoft's TFS client library Microsoft.TeamFoundation.VersionControl.Client: the
// versions an item can be asked at: the latest, a changeset, a date or a label.
using System;
using System.Globalization;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public abstract class VersionSpec
    {
        public static VersionSpec Latest
        {
            get { return new LatestVersionSpec(); }
        }

        /// <summary>Reads T, C&lt;changeset&gt; (or a plain number), D&lt;date&gt; or L&lt;label&gt;.</summary>
        public static VersionSpec ParseSingleSpec(string versionSpec, string user)
        {
            string spec = (versionSpec ?? string.Empty).Trim();
            string rest = spec.Length > 0 ? spec.Substring(1) : string.Empty;
            int changeset;
            if (int.TryParse(spec, NumberStyles.None, CultureInfo.InvariantCulture, out changeset))
                return new ChangesetVersionSpec(changeset);
            switch (spec.Length > 0 ? char.ToUpperInvariant(spec[0]) : ' ')
            {
                case 'T':
                    return new LatestVersionSpec();
                case 'C':
                    if (int.TryParse(rest, NumberStyles.None, CultureInfo.InvariantCulture, out changeset))
                        return new ChangesetVersionSpec(changeset);
                    break;
                case 'D':
                    DateTime date;
                    if (DateTime.TryParse(rest, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                        return new DateVersionSpec(date);
                    break;
                case 'L':
                    if (rest.Length > 0)
                        return new LabelVersionSpec(rest.Split('@')[0]);
                    break;
            }
            throw new ArgumentException("The version " + versionSpec + " is not valid.");
        }
    }

    public class LatestVersionSpec : VersionSpec
    {
    }

    public class ChangesetVersionSpec : VersionSpec
    {
        public ChangesetVersionSpec(int changeset)
        {
            ChangesetId = changeset;
        }

        public int ChangesetId { get; private set; }
    }

    public class DateVersionSpec : VersionSpec
    {
        public DateVersionSpec(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; private set; }
    }

    public class LabelVersionSpec : VersionSpec
    {
        public LabelVersionSpec(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }
}
