// Stand-in for the suite framework's status bar notification interfaces and progress keys. The shell
// provides the IStatusBarNotificationService (TStatusBarNotificationService is a ready one).
using System;

namespace Torritix.Tuning.Common.Business.StatusBar
{
    /// <summary>
    /// The status bar a module writes to (provided by the shell).
    /// </summary>
    public interface IStatusBarNotificationService
    {
        /// <summary>Returns a progress entry for aKey whose start/completed texts the status bar shows while aKey's progress is resumed.</summary>
        IProgressNotification RequestMarqueeProgress(ProgressKey aKey);

        /// <summary>Returns the channel for the "Total n Rows" / "Selected n Rows" texts (an empty text clears them).</summary>
        IDataInformationNotification RequestCurrentDataInformation();

        /// <summary>Shows again the progress of aKey (and of keys that begin with it) after SuspendAllAndClearMessage.</summary>
        void ResumeProgress(ProgressKey aKey);

        /// <summary>Hides every progress entry and clears the progress text until ResumeProgress.</summary>
        void SuspendAllAndClearMessage();
    }

    /// <summary>
    /// The status bar's data texts.
    /// </summary>
    public interface IDataInformationNotification
    {
        /// <summary>Shows aText as the selected-rows text (empty clears it).</summary>
        void SendSelectedDataInformation(string aText);

        /// <summary>Shows aText as the total-rows text (empty clears it).</summary>
        void SendTotalDataInformation(string aText);
    }

    /// <summary>
    /// Identifies a progress entry (e.g. a session's ID). Equal when the texts are equal.
    /// </summary>
    public sealed class ProgressKey
    {
        private readonly string FKey;

        private ProgressKey(string aKey)
        {
            FKey = aKey ?? string.Empty;
        }

        /// <summary>
        /// The key for aKey's text.
        /// </summary>
        public static ProgressKey Parse(string aKey)
        {
            return new ProgressKey(aKey);
        }

        /// <summary>
        /// True when this key is aPrefix or begins with it.
        /// </summary>
        public bool StartsWith(ProgressKey aPrefix)
        {
            return aPrefix != null && FKey.StartsWith(aPrefix.FKey, StringComparison.Ordinal);
        }

        public bool Equals(ProgressKey aOther)
        {
            return aOther != null && aOther.FKey == FKey;
        }
    }
}
