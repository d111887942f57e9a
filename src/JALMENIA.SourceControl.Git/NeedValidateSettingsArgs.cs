using System.ComponentModel;

namespace JALMENIA.SourceControl.Git
{
    /// <summary>
    /// Asks the provider to check the settings the control has just taken; setting Cancel makes
    /// the control keep the old local repository path.
    /// </summary>
    public class NeedValidateSettingsArgs : CancelEventArgs
    {
    }
}
