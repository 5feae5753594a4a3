// Stand-in for what the WPF shell window draws: its content area, the module's main view (tab header
// and content), the status bar and message boxes, written as text when they change.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Waf.Applications;
using Torritix.Tuning.Common.Applications.Tab;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;

namespace TextShell
{
    public partial class TTextShell
    {
        #region Fields

        private object FContentView;
        private IStatusBarNotificationService FStatusBar;
        private string FStatusLine;
        private ManagePlanGuideMainViewModel FWatchedMainViewModel;
        private IManagePlanGuideMainService FWatchedMainService;
        private TabHeaderViewModel FWatchedTabHeader;
        private ITabHeaderService FWatchedTabService;

        #endregion

        #region Properties

        /// <summary>
        /// The view in the shell's content area (a module's main view).
        /// </summary>
        public object ContentView
        {
            get { return FContentView; }
            set
            {
                if (FContentView == value)
                {
                    return;
                }
                FContentView = value;
                WriteLine("shell content: " + TitleOf(value));
                WatchMainViewModel((value as IView) == null ? null : ((IView)value).DataContext as ManagePlanGuideMainViewModel);
            }
        }

        /// <summary>
        /// The status bar the shell shows (activated by the module).
        /// </summary>
        public IStatusBarNotificationService StatusBar
        {
            get { return FStatusBar; }
        }

        /// <summary>
        /// The status bar as one line.
        /// </summary>
        public string StatusLine
        {
            get
            {
                TStatusBarService lStatusBar = FStatusBar as TStatusBarService;
                return lStatusBar != null ? lStatusBar.Line : "(none)";
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes aService the status bar shown; its texts are printed as they change.
        /// </summary>
        public void ActivateStatusBar(IStatusBarNotificationService aService)
        {
            if (FStatusBar == aService)
            {
                return;
            }
            if (FStatusBar is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)FStatusBar).PropertyChanged -= StatusBar_PropertyChanged;
            }
            FStatusBar = aService;
            if (FStatusBar is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)FStatusBar).PropertyChanged += StatusBar_PropertyChanged;
            }
            FStatusLine = StatusLine;
            WriteLine("status bar: attached, " + FStatusLine);
        }

        /// <summary>
        /// Shows a message box: "[Kind] caption: message".
        /// </summary>
        public void ShowMessageBox(string aKind, string aCaption, string aMessage)
        {
            string lText = (aMessage ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\n  ");
            WriteLine("[" + aKind + "] " + (string.IsNullOrEmpty(aCaption) ? string.Empty : aCaption + ": ") + lText);
        }

        /// <summary>
        /// Asks a yes/no question and reads the answer: "yes" (or "y") is yes; "no", any other line
        /// and the end of the input are no.
        /// </summary>
        public bool AskYesNo(string aCaption, string aMessage)
        {
            ShowMessageBox("Question", aCaption, aMessage + " (yes/no)");
            string lLine = ReadLine();
            if (lLine == null)
            {
                WriteLine("  no (end of input)");
                return false;
            }
            string lAnswer = lLine.Trim().ToLowerInvariant();
            if (lAnswer == "yes" || lAnswer == "y")
            {
                return true;
            }
            if (lAnswer != "no" && lAnswer != "n")
            {
                WriteLine("  taken as no (the answer is yes or no)");
            }
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The title a person sees for a view.
        /// </summary>
        private static string TitleOf(object aView)
        {
            if (aView == null)
            {
                return "(nothing)";
            }
            TTextView lView = aView as TTextView;
            return lView != null ? lView.Title : aView.GetType().Name;
        }

        /// <summary>
        /// Shows a view in the module's content area with what it draws.
        /// </summary>
        private void WriteContent(object aView)
        {
            WriteLine("content: " + TitleOf(aView));
            TTextView lView = aView as TTextView;
            if (lView != null)
            {
                foreach (string lLine in lView.Render())
                {
                    WriteLine("  " + lLine);
                }
            }
        }

        private void WatchMainViewModel(ManagePlanGuideMainViewModel aViewModel)
        {
            if (FWatchedMainViewModel == aViewModel)
            {
                return;
            }
            if (FWatchedMainViewModel != null)
            {
                FWatchedMainViewModel.PropertyChanged -= MainViewModel_PropertyChanged;
            }
            FWatchedMainViewModel = aViewModel;
            if (FWatchedMainViewModel != null)
            {
                FWatchedMainViewModel.PropertyChanged += MainViewModel_PropertyChanged;
            }
            WatchMainService(aViewModel == null ? null : aViewModel.MainService);
        }

        private void WatchMainService(IManagePlanGuideMainService aService)
        {
            if (FWatchedMainService == aService)
            {
                return;
            }
            if (FWatchedMainService is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)FWatchedMainService).PropertyChanged -= MainService_PropertyChanged;
            }
            FWatchedMainService = aService;
            if (FWatchedMainService is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)FWatchedMainService).PropertyChanged += MainService_PropertyChanged;
            }
            if (aService != null)
            {
                if (aService.TabView != null)
                {
                    WriteLine("tab header: shown");
                }
                WatchTabHeader(TabHeaderViewModel);
                if (aService.ContentView != null)
                {
                    WriteContent(aService.ContentView);
                }
            }
        }

        private void WatchTabHeader(TabHeaderViewModel aTabHeader)
        {
            if (FWatchedTabHeader == aTabHeader)
            {
                return;
            }
            if (FWatchedTabHeader != null)
            {
                FWatchedTabHeader.PropertyChanged -= TabHeader_PropertyChanged;
            }
            if (FWatchedTabService != null)
            {
                ((INotifyPropertyChanged)FWatchedTabService).PropertyChanged -= TabService_PropertyChanged;
                ((INotifyCollectionChanged)FWatchedTabService.TabItems).CollectionChanged -= TabItems_CollectionChanged;
            }
            FWatchedTabHeader = aTabHeader;
            FWatchedTabService = aTabHeader == null ? null : aTabHeader.TabService;
            if (FWatchedTabHeader != null)
            {
                FWatchedTabHeader.PropertyChanged += TabHeader_PropertyChanged;
            }
            if (FWatchedTabService != null)
            {
                ((INotifyPropertyChanged)FWatchedTabService).PropertyChanged += TabService_PropertyChanged;
                ((INotifyCollectionChanged)FWatchedTabService.TabItems).CollectionChanged += TabItems_CollectionChanged;
            }
        }

        /// <summary>
        /// The session tabs as one line: "1 [SRV1 (sa)]  2 SRV2 (sa)" (the selected one between brackets).
        /// </summary>
        private string SessionTabsLine()
        {
            ITabHeaderService lTabs = FWatchedTabService;
            if (lTabs == null || lTabs.TabItems.Count == 0)
            {
                return "(none)";
            }
            return string.Join("  ", lTabs.TabItems.Select((t, i) => (i + 1) + " " + (t == lTabs.SelectedTabItem ? "[" + t.Header + "]" : t.Header)));
        }

        #endregion

        #region Event Handlers

        private void StatusBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string lLine = StatusLine;
            if (lLine != FStatusLine)
            {
                FStatusLine = lLine;
                WriteLine("status: " + lLine);
            }
        }

        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainService")
            {
                WatchMainService(FWatchedMainViewModel.MainService);
            }
        }

        private void MainService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TabView")
            {
                WriteLine(FWatchedMainService.TabView != null ? "tab header: shown" : "tab header: hidden");
                WatchTabHeader(TabHeaderViewModel);
            }
            else if (e.PropertyName == "ContentView")
            {
                WriteContent(FWatchedMainService.ContentView);
            }
        }

        private void TabHeader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedDatabase")
            {
                string lDatabase = FWatchedTabHeader.SelectedDatabase;
                WriteLine("database: " + (string.IsNullOrEmpty(lDatabase) ? "(default)" : lDatabase));
            }
            else if (e.PropertyName == "DatabaseVisible")
            {
                WriteLine(FWatchedTabHeader.DatabaseVisible ? "database list: shown" : "database list: hidden");
            }
        }

        private void TabService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedTabItem")
            {
                WriteLine("session tabs: " + SessionTabsLine());
            }
        }

        private void TabItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset change, such as the one raised by Clear, carries neither NewItems nor
            // OldItems, so this stub prints nothing for it; a WPF ItemsControl bound to the same
            // collection rebuilds its whole list on Reset.
            if (e.NewItems != null)
            {
                foreach (ITabItem lItem in e.NewItems)
                {
                    WriteLine("session tabs: + " + lItem.Header);
                }
            }
            if (e.OldItems != null)
            {
                foreach (ITabItem lItem in e.OldItems)
                {
                    WriteLine("session tabs: - " + lItem.Header);
                }
            }
        }

        #endregion
    }
}
