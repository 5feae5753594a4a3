// Stand-in for the shell's status bar notification service: a small working status bar model
// (progress text, total and selected texts) a text shell can print.
using System.Collections.Generic;
using System.Waf.Foundation;

namespace Torritix.Tuning.Common.Business.StatusBar
{
    /// <summary>
    /// A status bar: ProgressText, TotalText and SelectedText, each raising PropertyChanged when it
    /// changes. Progress of keys other than the resumed one is kept but not shown.
    /// </summary>
    public class TStatusBarNotificationService : Model, IStatusBarNotificationService
    {
        #region Nested types

        /// <summary>
        /// One progress entry.
        /// </summary>
        private sealed class TProgress : IProgressNotification
        {
            private readonly TStatusBarNotificationService FOwner;
            private readonly ProgressKey FKey;

            public TProgress(TStatusBarNotificationService aOwner, ProgressKey aKey)
            {
                FOwner = aOwner;
                FKey = aKey;
            }

            public void SendStartProgress(string aMessage)
            {
                FOwner.Report(FKey, aMessage);
            }

            public void SendCompletedProgress(string aMessage)
            {
                FOwner.Report(FKey, aMessage);
            }
        }

        /// <summary>
        /// The data texts channel.
        /// </summary>
        private sealed class TDataInformation : IDataInformationNotification
        {
            private readonly TStatusBarNotificationService FOwner;

            public TDataInformation(TStatusBarNotificationService aOwner)
            {
                FOwner = aOwner;
            }

            public void SendSelectedDataInformation(string aText)
            {
                FOwner.SelectedText = aText ?? string.Empty;
            }

            public void SendTotalDataInformation(string aText)
            {
                FOwner.TotalText = aText ?? string.Empty;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Last text of each key, in the order they were last reported.
        /// </summary>
        private readonly List<KeyValuePair<ProgressKey, string>> FReports = new List<KeyValuePair<ProgressKey, string>>();
        private ProgressKey FResumedKey;
        private bool FSuspended;
        private string FProgressText = string.Empty;
        private string FTotalText = string.Empty;
        private string FSelectedText = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// The progress text shown.
        /// </summary>
        public string ProgressText
        {
            get { return FProgressText; }
            private set
            {
                if (FProgressText != value)
                {
                    FProgressText = value;
                    RaisePropertyChanged("ProgressText");
                }
            }
        }

        /// <summary>
        /// The total-rows text shown.
        /// </summary>
        public string TotalText
        {
            get { return FTotalText; }
            private set
            {
                if (FTotalText != value)
                {
                    FTotalText = value;
                    RaisePropertyChanged("TotalText");
                }
            }
        }

        /// <summary>
        /// The selected-rows text shown.
        /// </summary>
        public string SelectedText
        {
            get { return FSelectedText; }
            private set
            {
                if (FSelectedText != value)
                {
                    FSelectedText = value;
                    RaisePropertyChanged("SelectedText");
                }
            }
        }

        #endregion

        #region IStatusBarNotificationService

        public IProgressNotification RequestMarqueeProgress(ProgressKey aKey)
        {
            return new TProgress(this, aKey ?? ProgressKey.Parse(null));
        }

        public IDataInformationNotification RequestCurrentDataInformation()
        {
            return new TDataInformation(this);
        }

        public void ResumeProgress(ProgressKey aKey)
        {
            FSuspended = false;
            FResumedKey = aKey;
            string lText = string.Empty;
            foreach (KeyValuePair<ProgressKey, string> lReport in FReports)
            {
                if (IsShown(lReport.Key))
                {
                    lText = lReport.Value;
                }
            }
            ProgressText = lText;
        }

        public void SuspendAllAndClearMessage()
        {
            FSuspended = true;
            ProgressText = string.Empty;
        }

        #endregion

        #region Methods

        private bool IsShown(ProgressKey aKey)
        {
            return !FSuspended && (FResumedKey == null || aKey.StartsWith(FResumedKey));
        }

        private void Report(ProgressKey aKey, string aMessage)
        {
            FReports.RemoveAll(r => r.Key.Equals(aKey));
            FReports.Add(new KeyValuePair<ProgressKey, string>(aKey, aMessage ?? string.Empty));
            if (IsShown(aKey))
            {
                ProgressText = aMessage ?? string.Empty;
            }
        }

        #endregion
    }
}
