// Stand-in for the host program's SDK: the base class the host gives its source-control
// providers. The host keeps its options in the registry; a part asks it for a command template.
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace JALMENIA.SourceControl
{
    public abstract class SourceControlProvider
    {
        public const string OptionsKey = @"Software\JALMENIA\SourceControl\";

        /// <summary>
        /// Returns the host's option <paramref name="name"/> under the section's registry key, or
        /// <paramref name="defaultValue"/> when it is not set, with %1 to %N replaced by the
        /// arguments in one pass: text an argument brings in is not replaced again.
        /// </summary>
        public string GetCmdLine(string section, string name, string defaultValue, params string[] args)
        {
            string template = null;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(OptionsKey + section))
            {
                if (key != null)
                {
                    template = key.GetValue(name) as string;
                }
            }
            if (template == null)
            {
                template = defaultValue;
            }

            return Regex.Replace(template, @"%(\d+)", m =>
            {
                int index = int.Parse(m.Groups[1].Value);
                return index >= 1 && index <= args.Length ? args[index - 1] : m.Value;
            });
        }
    }
}
