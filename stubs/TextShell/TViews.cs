// Stand-in for the module's WPF views (XAML windows and user controls) and the framework's connection
// picker views: one plain view class per view interface, holding its DataContext (the view model),
// its title, the home view's filter panel state and the dialogs' Closing events.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.Common.Views;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace TextShell
{
    /// <summary>
    /// Base of the text views: the DataContext a view model sets, the title a person sees and
    /// the lines the view draws beyond its bound properties.
    /// </summary>
    public abstract class TTextView : IView
    {
        #region Properties

        private object FDataContext;

        /// <summary>
        /// The view model (set by ViewModel&lt;TView&gt;).
        /// </summary>
        public object DataContext
        {
            get { return FDataContext; }
            set
            {
                if (FDataContext != value)
                {
                    FDataContext = value;
                    OnDataContextChanged();
                }
            }
        }

        /// <summary>
        /// What a person sees as the view's title.
        /// </summary>
        public abstract string Title { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the DataContext changed (a view binding to its view model).
        /// </summary>
        protected virtual void OnDataContextChanged()
        {
        }

        /// <summary>
        /// Lines the view draws beyond its view model's properties (none by default).
        /// </summary>
        public virtual IEnumerable<string> Render()
        {
            return new string[0];
        }

        #endregion
    }

    /// <summary>
    /// Base of the dialog views whose window raises Closing (cancel keeps it open).
    /// </summary>
    public abstract class TClosingView : TTextView
    {
        /// <summary>
        /// Raised when the window is about to close.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Raises Closing; true when a handler cancelled it.
        /// </summary>
        public bool RaiseClosing()
        {
            CancelEventArgs lArgs = new CancelEventArgs();
            CancelEventHandler lHandler = Closing;
            if (lHandler != null)
            {
                lHandler(this, lArgs);
            }
            return lArgs.Cancel;
        }
    }

    /// <summary>
    /// The module's main view: the tab header above the content view.
    /// </summary>
    [Export(typeof(IManagePlanGuideMainView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TManagePlanGuideMainView : TTextView, IManagePlanGuideMainView
    {
        public override string Title
        {
            get { return "Manage Plan Guides"; }
        }
    }

    /// <summary>
    /// The description page shown while no session is open.
    /// </summary>
    [Export(typeof(IDescView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TDescView : TTextView, IDescView
    {
        public override string Title
        {
            get { return "description"; }
        }

        public override IEnumerable<string> Render()
        {
            return new[]
            {
                "Manage Plan Guides: list, enable, disable, validate, drop, export, import and migrate",
                "the plan guides of a SQL Server database. [New Session] connects to a database (gesture: new)."
            };
        }
    }

    /// <summary>
    /// The plan guide list: toolbar, grid, query text, detail rows and the filter panel. Like the
    /// WPF grid, it drops its selection when its rows are replaced or removed (another session, a
    /// new list, dropped guides) and tells the data service so (no rows selected, no current one).
    /// </summary>
    [Export(typeof(IHomeView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class THomeView : TTextView, IHomeView
    {
        #region Fields

        [Import]
        private TTextShell FShell;

        private bool FFilterPanelShown;
        private HomeViewModel FViewModel;
        private IDataService FDataService;
        private PGSession FSession;
        private INotifyCollectionChanged FRows;

        #endregion

        public override string Title
        {
            get { return "plan guide list"; }
        }

        /// <summary>
        /// Whether the filter panel is shown.
        /// </summary>
        public bool ActualShowFilterPanel
        {
            get { return FFilterPanelShown; }
        }

        public void ShowFilterPanel()
        {
            FFilterPanelShown = true;
            FShell.WriteLine("filter panel: shown");
        }

        public void HideFilterPanel()
        {
            FFilterPanelShown = false;
            FShell.WriteLine("filter panel: hidden");
        }

        #region Grid Binding

        protected override void OnDataContextChanged()
        {
            if (FViewModel != null)
            {
                FViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            FViewModel = DataContext as HomeViewModel;
            if (FViewModel != null)
            {
                FViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            WatchDataService(FViewModel == null ? null : FViewModel.DataService);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DataService")
            {
                WatchDataService(FViewModel.DataService);
            }
        }

        private void WatchDataService(IDataService aDataService)
        {
            if (FDataService == aDataService)
            {
                return;
            }
            if (FDataService != null)
            {
                FDataService.PropertyChanged -= DataService_PropertyChanged;
            }
            FDataService = aDataService;
            if (FDataService != null)
            {
                FDataService.PropertyChanged += DataService_PropertyChanged;
            }
            WatchSession(FDataService == null ? null : FDataService.CurrentSession);
        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSession")
            {
                WatchSession(FDataService.CurrentSession);
                ClearSelection();
            }
        }

        private void WatchSession(PGSession aSession)
        {
            if (FSession != null)
            {
                FSession.PropertyChanged -= Session_PropertyChanged;
            }
            FSession = aSession;
            if (FSession != null)
            {
                FSession.PropertyChanged += Session_PropertyChanged;
            }
            WatchRows(FSession == null ? null : FSession.PlanGuides);
        }

        private void Session_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PlanGuides")
            {
                WatchRows(FSession.PlanGuides);
                ClearSelection();
            }
        }

        private void WatchRows(INotifyCollectionChanged aRows)
        {
            if (FRows != null)
            {
                FRows.CollectionChanged -= Rows_CollectionChanged;
            }
            FRows = aRows;
            if (FRows != null)
            {
                FRows.CollectionChanged += Rows_CollectionChanged;
            }
        }

        private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// The grid's selection is gone: no rows selected, no current row.
        /// </summary>
        private void ClearSelection()
        {
            if (FDataService == null)
            {
                return;
            }
            if (FDataService.SelectedPlanGuidesIndex != null && FDataService.SelectedPlanGuidesIndex.Count > 0)
            {
                FDataService.SelectedPlanGuidesIndex = new List<int>();
            }
            if (FDataService.CurrentPlanGuide != null)
            {
                FDataService.CurrentPlanGuide = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// The session tab strip with the New Session button and the database list.
    /// </summary>
    [Export(typeof(ITabHeaderView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TTabHeaderView : TTextView, ITabHeaderView
    {
        public override string Title
        {
            get { return "session tabs"; }
        }
    }

    /// <summary>
    /// The drop dialog.
    /// </summary>
    [Export(typeof(IDeletePlanGuideView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TDeletePlanGuideView : TTextView, IDeletePlanGuideView
    {
        public override string Title
        {
            get { return "Drop Plan Guides"; }
        }
    }

    /// <summary>
    /// The export dialog.
    /// </summary>
    [Export(typeof(IExportView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TExportView : TTextView, IExportView
    {
        public override string Title
        {
            get { return "Export Plan Guides"; }
        }
    }

    /// <summary>
    /// The import dialog (its window raises Closing).
    /// </summary>
    [Export(typeof(IPGImportView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TPGImportView : TClosingView, IPGImportView
    {
        public override string Title
        {
            get { return "Import Plan Guides"; }
        }
    }

    /// <summary>
    /// The migrate dialog (its window raises Closing).
    /// </summary>
    [Export(typeof(IPGMigrateView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TPGMigrateView : TClosingView, IPGMigrateView
    {
        public override string Title
        {
            get { return "Migrate Plan Guides"; }
        }
    }

    /// <summary>
    /// The result part of the import and migrate dialogs.
    /// </summary>
    [Export(typeof(IPGOperationResultView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TPGOperationResultView : TTextView, IPGOperationResultView
    {
        public override string Title
        {
            get { return "result"; }
        }
    }

    /// <summary>
    /// The target part of the import and migrate dialogs.
    /// </summary>
    [Export(typeof(IPGTargetDBOperationView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TPGTargetDBOperationView : TTextView, IPGTargetDBOperationView
    {
        public override string Title
        {
            get { return "existing plan guides: 0 = skip, 1 = overwrite; backup"; }
        }
    }

    /// <summary>
    /// The script dialog: the scope batch or object script, the query text highlighted.
    /// </summary>
    [Export(typeof(IScopeObjectScriptView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TScopeObjectScriptView : TTextView, IScopeObjectScriptView
    {
        public override string Title
        {
            get
            {
                ScopeObjectScriptViewModel lViewModel = DataContext as ScopeObjectScriptViewModel;
                return lViewModel != null && !string.IsNullOrEmpty(lViewModel.CaptionString) ? lViewModel.CaptionString : "Script";
            }
        }

        /// <summary>
        /// The script as the editor shows it, the highlighted query text between [[ and ]].
        /// </summary>
        public override IEnumerable<string> Render()
        {
            ScopeObjectScriptViewModel lViewModel = DataContext as ScopeObjectScriptViewModel;
            List<string> lLines = new List<string>();
            if (lViewModel == null || string.IsNullOrEmpty(lViewModel.SQLText))
            {
                return lLines;
            }
            string lText = lViewModel.SQLText;
            string lHighlight = lViewModel.HighlighSQLText;
            int lAt = string.IsNullOrEmpty(lHighlight) ? -1 : lText.IndexOf(lHighlight, System.StringComparison.OrdinalIgnoreCase);
            if (lAt >= 0)
            {
                lText = lText.Substring(0, lAt) + "[[" + lText.Substring(lAt, lHighlight.Length) + "]]" + lText.Substring(lAt + lHighlight.Length);
                lLines.Add("editor (query highlighted):");
            }
            else
            {
                lLines.Add("editor (query not found, nothing highlighted):");
            }
            foreach (string lLine in lText.Replace("\r\n", "\n").Split('\n'))
            {
                lLines.Add("  | " + lLine);
            }
            return lLines;
        }
    }

    /// <summary>
    /// The target connection picker inside the migrate dialog.
    /// </summary>
    [Export(typeof(ISelectConnectionAndDBView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TSelectConnectionAndDBView : TTextView, ISelectConnectionAndDBView
    {
        public override string Title
        {
            get { return "target connection and database"; }
        }
    }
}
