namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using Torritix.Tuning.Common.Applications;
    using Torritix.Tuning.Common.Applications.DataModels;
    using Torritix.Tuning.Common.Applications.Interfaces;
    using Torritix.Tuning.Common.Business.Integration;
    using Torritix.Tuning.Common.Foundation.Utils;
    using Torritix.Tuning.SQLSvr.Applications.Common.DataModels;
    using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;
    using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
    using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services;
    using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
    using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
    using Torritix.Tuning.SQLSvr.Business.Common;
    using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
    using System.Waf.Applications;

    /// <summary>
    /// Controller to Home Page in Manage Plan Guide Application
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class HomeController : Controller
    {
        /// <summary>
        /// Const string for spliting string.
        /// </summary>
        private const string C_SplitPoint = @".";

        #region Private Instance Variables

        /// <summary>
        /// Instance of container to store the command module.
        /// </summary>
        private readonly CompositionContainer FContainer;

        /// <summary>
        /// Instance of homeViewModel.
        /// </summary>
        private readonly Lazy<HomeViewModel> FHomeViewModel;

        /// <summary>
        /// Instance of enable plan guide command.
        /// </summary>
        private readonly DelegateCommand FEnablePlanGuideCommand;

        /// <summary>
        /// Instance of disable plan guide command.
        /// </summary>
        private readonly DelegateCommand FDisablePlanGuideCommand;

        /// <summary>
        /// Instance of validate plan guide command.
        /// </summary>
        private readonly DelegateCommand FValidatePlanGuideCommand;

        /// <summary>
        /// Instance of drop plan guide command.
        /// </summary>
        private readonly DelegateCommand FDropPlanGuideCommand;

        /// <summary>
        /// Instance of refresh plan guide command.
        /// </summary>
        private readonly DelegateCommand FRefreshPlanGuideCommand;

        /// <summary>
        /// Instance of migrate plan guide command.
        /// </summary>
        private readonly DelegateCommand FMigratePlanGuideCommand;

        /// <summary>
        /// Instance of import plan guide command.
        /// </summary>
        private readonly DelegateCommand FImportPlanGuideCommand;

        /// <summary>
        /// Instance of export plan guide command.
        /// </summary>
        private readonly DelegateCommand FExportPlanGuideCommand;

        /// <summary>
        /// Instance of show filter command.
        /// </summary>
        private readonly DelegateCommand FShowFilterCommand;

        /// <summary>
        /// Instance of send sql to plan control command.
        /// </summary>
        private readonly DelegateCommand FSendSQLToPlanControlCommand;

        /// <summary>
        /// Instance of send sql to SQL Rewrite command.
        /// </summary>
        private readonly DelegateCommand FSendSQLToSQLRewriteCommand;

        /// <summary>
        /// Instance of show detail command.
        /// </summary>
        private readonly DelegateCommand FShowDetailCommand;

        /// <summary>
        /// Instance of tool bar command list for drawing.
        /// </summary>
        private readonly ObservableCollection<BaseUIDataModel> FCommandList;

        /// <summary>
        /// Service provider interface of message.
        /// </summary>
        private readonly Lazy<IShowMessageService> FShowMessageService;

        /// <summary>
        /// Shell service instance.
        /// </summary>
        private readonly Lazy<IShellService> FShellSvr;

        /// <summary>
        /// Instance of plan guide management service.
        /// </summary>
        [Import(typeof(IManagePlanGuideMainService))]
        private IManagePlanGuideMainService FMainService;

        /// <summary>
        /// Instance of SQLTextEditor tool bar list for drawing.
        /// </summary>
        private readonly ObservableCollection<BaseUIDataModel> FSendToOptimizeDataModel;

        /// <summary>
        /// Instance of SQLTextEditor shortcut menu list for drawing.
        /// </summary>
        private readonly ObservableCollection<BaseUIDataModel> FSendToOptimizePopupDataModel;

        /// <summary>
        /// Instance of data service.
        /// </summary>
        private readonly Lazy<IDataService> FDataService;

        #endregion Private Instance Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeController"/> class.
        /// Initializes a new instance of the HomeController class.
        /// </summary>
        /// <param name="aContainer">Instance of container to store the command module.</param>
        /// <param name="aHomeViewModel">Instance of homeViewModel.</param>
        /// <param name="aDataService">Service provider interface of the data.</param>
        [ImportingConstructor]
        public HomeController(
            CompositionContainer aContainer,
            Lazy<HomeViewModel> aHomeViewModel,
            Lazy<IDataService> aDataService)
        {
            // The container is kept so that dialog controllers can be created and released on
            // demand.
            FContainer = aContainer;
            FHomeViewModel = aHomeViewModel;

            // plan guide management command list
            FCommandList = new ObservableCollection<BaseUIDataModel>();

            // SQLEditor related
            FSendToOptimizeDataModel = new ObservableCollection<BaseUIDataModel>();
            FSendToOptimizePopupDataModel = new ObservableCollection<BaseUIDataModel>();

            // MessageService
            FShowMessageService = aContainer.GetExport<IShowMessageService>();

            // Shell service
            FShellSvr = FContainer.GetExport<IShellService>();

            // DelegateCommand
            FEnablePlanGuideCommand = new DelegateCommand(this.EnablePlanGuideCommand, this.CanEnableSelectedPlanGuide);
            FDisablePlanGuideCommand = new DelegateCommand(this.DisablePlanGuideCommand, this.CanDisableSelectedPlanGuide);
            FValidatePlanGuideCommand = new DelegateCommand(this.ValidatePlanGuideCommand, this.CanValidateSelectedPlanGuide);
            // Each action command is paired with a predicate that combines the concurrency check
            // and, where the action works on a selection, a non-empty selection.
            FDropPlanGuideCommand = new DelegateCommand(this.DropPlanGuideCommand, this.CanDropSelectedPlanGuide);
            FRefreshPlanGuideCommand = new DelegateCommand(this.RefreshPlanGuideCommand, this.CanRefreshPlanGuide);
            FMigratePlanGuideCommand = new DelegateCommand(this.MigratePlanGuideCommand, this.CanMigrateSelectedPlanGuide);
            FImportPlanGuideCommand = new DelegateCommand(this.ImportPlanGuideCommand, this.CanImportPlanGuide);
            FExportPlanGuideCommand = new DelegateCommand(this.ExportPlanGuideCommand, this.CanExportSelectedPlanGuide);
            // Without a predicate, the filter command is always executable, and ShowFilterCommand
            // must cope with any view state.
            FShowFilterCommand = new DelegateCommand(this.ShowFilterCommand);

            // send SQL command
            FSendSQLToPlanControlCommand = new DelegateCommand(this.SendSQLToPlanControlCommand);
            FSendSQLToSQLRewriteCommand = new DelegateCommand(this.SendSQLToSQLRewriteCommand);

            // show detail command
            FShowDetailCommand = new DelegateCommand(this.ShowDetailCommand);

            FDataService = aDataService;
            // Weak listeners let the data service and main service raise events without keeping
            // this controller alive; the matching removal happens in DataService_PropertyChanged.
            this.AddWeakEventListener(FDataService.Value, this.DataService_PropertyChanged);
            this.AddWeakEventListener(FContainer.GetExportedValue<ManagePlanGuideMainService>(), this.MainService_PropertyChanged);
        }

        #endregion Constructors

        #region Private Instance Methods

        /// <summary>
        /// Initialize SQLEditor related.
        /// </summary>
        private void InitSQLTextEditor()
        {
            // The toolbar and the popup menu are built from the same two send commands, so both
            // invoke the same handlers.
            SendToOptimizeToolBarDataModel sendToolBar = new SendToOptimizeToolBarDataModel(FSendSQLToSQLRewriteCommand, FSendSQLToPlanControlCommand);
            FSendToOptimizeDataModel.Add(sendToolBar);

            SendToOptimzePopupMenuDataModel sendPopupMenu = new SendToOptimzePopupMenuDataModel(FSendSQLToSQLRewriteCommand, FSendSQLToPlanControlCommand);
            FSendToOptimizePopupDataModel.Add(sendPopupMenu);

            // The view model receives the same collections the controller fills, so later
            // additions here would reach the view.
            FHomeViewModel.Value.SendToOptimizeDataModel = FSendToOptimizeDataModel;
            FHomeViewModel.Value.SendToOptimizePopupDataModel = FSendToOptimizePopupDataModel;
        }

        /// <summary>
        /// Concurrent info changed event handler.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">Event arguments. </param>
        private void MainService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the concurrent action re-query the commands; other property changes
            // on the main service are ignored here.
            if (e.PropertyName == "CurrentConcurrentAction")
            {
                this.UpdateAction();
            }
        }

        /// <summary>
        /// Check whether can export the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform export plan guide operation.</returns>
        /// <remarks>
        /// Following two condtions should be met:
        /// 1. export action should not be blocked
        /// 2. Selected plan guides should be not null and row number is more than 0.
        /// </remarks>
        private bool CanExportSelectedPlanGuide()
        {
            // Export needs at least one selected row as well as an unblocked action. A null
            // selection index counts as no selection. The result is only re-read when UpdateAction
            // raises CanExecuteChanged.
            return this.CheckConcurrent(ManagePlanGuideCommand.Export) && FDataService.Value.SelectedPlanGuidesIndex != null
                && FDataService.Value.SelectedPlanGuidesIndex.Count > 0;
        }

        /// <summary>
        /// Check whether can import the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform import plan guide operation.</returns>
        /// <remarks>Import action should not be blocked.</remarks>
        private bool CanImportPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Import);
        }

        /// <summary>
        /// Check whether can migrate the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform migrate plan guide operation.</returns>
        /// <remarks>Following two condtions should be met:
        /// 1. migrate action should not be blocked
        /// 2. Selected plan guides should be not null and row number is more than 0.
        /// </remarks>
        private bool CanMigrateSelectedPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Migrate) && FDataService.Value.SelectedPlanGuidesIndex != null
                && FDataService.Value.SelectedPlanGuidesIndex.Count > 0;
        }

        /// <summary>
        /// Check whether can refresh the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform refresh plan guide operation.</returns>
        /// <remarks>Refresh action should not be blocked.</remarks>
        private bool CanRefreshPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Reflush);
        }

        /// <summary>
        /// Check whether can drop the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform drop plan guide operation.</returns>
        /// <remarks>Following two condtions should be met:
        /// 1. drop action should not be blocked
        /// 2. Selected plan guides should be not null and row number is more than 0.
        /// </remarks>
        private bool CanDropSelectedPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Drop) && FDataService.Value.SelectedPlanGuidesIndex != null
                && FDataService.Value.SelectedPlanGuidesIndex.Count > 0;
        }

        /// <summary>
        /// Check whether can validate the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform validate plan guide operation.</returns>
        /// <remarks>Following two condtions should be met:
        /// 1. validate action should not be blocked
        /// 2. Selected plan guides should be not null and row number is more than 0.
        /// </remarks>
        private bool CanValidateSelectedPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Validate) && FDataService.Value.SelectedPlanGuidesIndex != null
                && FDataService.Value.SelectedPlanGuidesIndex.Count > 0;
        }

        /// <summary>
        /// Check whether can disable the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform disable plan guide operation.</returns>
        /// <remarks>Following two condtions should be met:
        /// 1. disable action should not be blocked
        /// 2. Selected plan guides should be not null and row number is more than 0.
        /// </remarks>
        private bool CanDisableSelectedPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Disable) && FDataService.Value.SelectedPlanGuidesIndex != null
                && FDataService.Value.SelectedPlanGuidesIndex.Count > 0;
        }

        /// <summary>
        /// Check whether can enable the plan guide.
        /// </summary>
        /// <returns>A value indicating whether can perform enable plan guide operation.</returns>
        /// <remarks>Following two condtions should be met:
        /// 1. enable action should not be blocked
        /// 2. Selected plan guides should be not null and row number is more than 0.
        /// </remarks>
        private bool CanEnableSelectedPlanGuide()
        {
            return this.CheckConcurrent(ManagePlanGuideCommand.Enable) && FDataService.Value.SelectedPlanGuidesIndex != null
                && FDataService.Value.SelectedPlanGuidesIndex.Count > 0;
        }

        /// <summary>
        /// To invoke the canexecutechanged method registered to each command.
        /// </summary>
        private void UpdateAction()
        {
            // This lists every command that has a CanExecute predicate. Filter, send and detail
            // commands have none and are always enabled, so they are left out.
            FEnablePlanGuideCommand.RaiseCanExecuteChanged();
            FDisablePlanGuideCommand.RaiseCanExecuteChanged();
            FValidatePlanGuideCommand.RaiseCanExecuteChanged();
            FDropPlanGuideCommand.RaiseCanExecuteChanged();
            FRefreshPlanGuideCommand.RaiseCanExecuteChanged();
            FImportPlanGuideCommand.RaiseCanExecuteChanged();
            FMigratePlanGuideCommand.RaiseCanExecuteChanged();
            FExportPlanGuideCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Check whether the command is allowed.
        /// </summary>
        /// <param name="aCommand">Command id.</param>
        /// <returns>A value indicating whether the command is allowed. </returns>
        private bool CheckConcurrent(ManagePlanGuideCommand aCommand)
        {
            // With no session open, every concurrency check passes, so the concurrency state only
            // restricts commands after login.
            if (FDataService.Value.CurrentSession == null)
            {
                return true;
            }

            // The concurrency keys come from the command and the current session, so the same
            // command can be blocked in one session and allowed in another.
            ManagePlanGuideMainService mainService = FContainer.GetExportedValue<ManagePlanGuideMainService>();
            return mainService.IsActionAllowed(aCommand, ManagePlanGuideUtil.GetKeysToCheck(aCommand, FDataService.Value.CurrentSession));
        }

        /// <summary>
        /// Command to show detailed info.
        /// </summary>
        /// <param name="aData">Data to show in the editor.</param>
        private void ShowDetailCommand(object aData)
        {
            // The script controller is released in finally even if showing the detail throws.
            Lazy<ScopeObjectScriptController> lScopeObjectScriptController = FContainer.GetExport<ScopeObjectScriptController>();
            try
            {
                lScopeObjectScriptController.Value.Run(aData);
            }
            finally
            {
                FContainer.ReleaseExport<ScopeObjectScriptController>(lScopeObjectScriptController);
                lScopeObjectScriptController = null;
            }
        }

        /// <summary>
        /// Command to send the SQL text to SQL Rewrite application.
        /// </summary>
        private void SendSQLToSQLRewriteCommand()
        {
            // Sending needs a session and a selected guide; with either missing nothing is sent.
            if (FDataService.Value.CurrentSession != null && FDataService.Value.CurrentPlanGuide != null)
            {
                WFSSQLToLab lWorkflowSQLToLab = new WFSSQLToLab();
                lWorkflowSQLToLab.ConnectionProfile = FDataService.Value.CurrentSession.ConnectionProfile;
                lWorkflowSQLToLab.SetDatabase = FDataService.Value.CurrentSession.Database;
                // Only connection, database and query text are passed to SQL Rewrite; scope and
                // hints are not.
                lWorkflowSQLToLab.SQLText = FDataService.Value.CurrentPlanGuide.QueryText;

                IntegrationService.Instance.Integrate(WorkflowControllerCommandType.WorkFlowSendSQLToSQLText, lWorkflowSQLToLab);
            }
        }

        /// <summary>
        /// Command to send SQL to Plan Control application.
        /// </summary>
        private void SendSQLToPlanControlCommand()
        {
            if (FDataService.Value.CurrentSession != null && FDataService.Value.CurrentPlanGuide != null)
            {
                WFSSQLTOPlanControl lWorkflowToPlanControl = new WFSSQLTOPlanControl();
                lWorkflowToPlanControl.ConnectionProfile = FDataService.Value.CurrentSession.ConnectionProfile;
                lWorkflowToPlanControl.SetDatabase = FDataService.Value.CurrentSession.Database;

                switch (FDataService.Value.CurrentPlanGuide.ScopeType)
                {
                    case TScopeType.OBJECT:
                        {
                            lWorkflowToPlanControl.DatabaseObjectName = FDataService.Value.CurrentPlanGuide.ScopeObjectName;
                            lWorkflowToPlanControl.DatabaseSchemaName = FDataService.Value.CurrentPlanGuide.ScopeSchema;
                            // The object name is the schema and object joined by C_SplitPoint, for
                            // example "dbo" and "Orders" give "dbo.Orders".
                            lWorkflowToPlanControl.ObjectName = FDataService.Value.CurrentPlanGuide.ScopeSchema + C_SplitPoint + FDataService.Value.CurrentPlanGuide.ScopeObjectName;
                        }

                        break;

                    case TScopeType.BATCH:
                    case TScopeType.SQL:
                    case TScopeType.TEMPLATE:
                        // A null or empty batch is not sent, so BatchScript keeps whatever the
                        // workflow object starts with.
                        if (!string.IsNullOrEmpty(FDataService.Value.CurrentPlanGuide.ScopeBatch))
                        {
                            lWorkflowToPlanControl.BatchScript = FDataService.Value.CurrentPlanGuide.ScopeBatch;
                        }

                        break;
                }

                // Hints and query text are sent for every scope type, after the scope-specific
                // fields.
                lWorkflowToPlanControl.PGHints = FDataService.Value.CurrentPlanGuide.Hints;

                lWorkflowToPlanControl.SQLText = FDataService.Value.CurrentPlanGuide.QueryText;

                IntegrationService.Instance.Integrate(WorkflowControllerCommandType.WorkFlowSendSQLToPlanControl, lWorkflowToPlanControl);
            }
        }

        /// <summary>
        /// Event Handler , when data service changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments. </param>
        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Login order: subscribe to the new session, show the view, then load every guide. A
            // database switch afterwards reloads through CurrentSession_PropertyChanged.
            if (e.PropertyName == "CurrentSession")
            {
                // current session changed
                if (FDataService.Value.CurrentSession != null)
                {
                    // add session database property changed event handler
                    this.AddWeakEventListener(FDataService.Value.CurrentSession, this.CurrentSession_PropertyChanged);

                    // The view is placed in the content area before the refresh starts, so results
                    // have somewhere to show.
                    this.Run();

                    // after login, automatically query all plan guide information.
                    FDataService.Value.RefreshPlanGuide(FContainer.GetExport<IDataService>().Value.CurrentSession);
                }
            }
            else if (e.PropertyName == "PreviousSession")
            {
                // previous session changed.
                if (FDataService.Value.PreviousSession != null)
                {
                    // remove session database property changed event handler
                    this.RemoveWeakEventListener(FDataService.Value.PreviousSession, this.CurrentSession_PropertyChanged);
                }
            }
            else if (e.PropertyName == "CurrentPlanGuide")
            {
                // current plan guide we selected changed.
                this.ClearDisplayPlanGuideData();

                if (FDataService.Value.CurrentPlanGuide != null)
                {
                    // add seleced plan guide property changed event handler
                    this.AddWeakEventListener(FDataService.Value.CurrentPlanGuide, this.CurrentPlanGuide_PropertyChanged);

                    // show query text and plan guide detail.
                    FHomeViewModel.Value.QueryTextCaption = rcString.C_QueryText + @" - " + FDataService.Value.CurrentPlanGuide.Name;
                    FHomeViewModel.Value.PlanGuideDetailCaption = rcString.C_PlangGuideDetail + @" - " + FDataService.Value.CurrentPlanGuide.Name;
                    this.UpdatePlanGuideInfoValue(FDataService.Value.CurrentPlanGuide);
                    // Selection change is one of the points where the command enabled states are
                    // re-evaluated.
                    this.UpdateAction();
                }
            }
            else if (e.PropertyName == "PreviousPlanGuide")
            {
                // selected plan guide changed.
                if (FDataService.Value.PreviousPlanGuide != null)
                {
                    // remove selected plan guide property changed event handler
                    this.RemoveWeakEventListener(FDataService.Value.PreviousPlanGuide, this.CurrentPlanGuide_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Event Handler , when session info changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments. </param>
        private void CurrentSession_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A database change inside the same session reloads the whole list for the new
            // database.
            if (e.PropertyName == "Database")
            {
                // login to another database,re-fresh plan guide information.
                FDataService.Value.RefreshPlanGuide(FContainer.GetExport<IDataService>().Value.CurrentSession);
            }
        }

        /// <summary>
        /// Event Handler, when selected plan guide changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments. </param>
        private void CurrentPlanGuide_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These handlers find rows by their ColumnName text. The strings must match the ones
            // set in InitPlanGuideDetail exactly, or the update silently does nothing.
            if (e.PropertyName == "Enable")
            {
                // update UI for enable refresh.
                foreach (PlanGuideInfoDataModel lItem in FHomeViewModel.Value.PlanGuideInfoList)
                {
                    if (lItem.ColumnName == "Enabled")
                    {
                        // Only the Enabled row is rewritten; other rows keep the values shown when
                        // the guide was selected.
                        lItem.Value = FDataService.Value.CurrentPlanGuide.Enable.ToString();
                        break;
                    }
                }
            }
            else if (e.PropertyName == "IsValid")
            {
                // update UI for validate refresh.
                foreach (PlanGuideInfoDataModel lItem in FHomeViewModel.Value.PlanGuideInfoList)
                {
                    if (lItem.ColumnName == "Valid/Invalid")
                    {
                        // The same Valid/Invalid/Unknown label as the row gets when the guide is
                        // selected.
                        lItem.Value = FDataService.Value.CurrentPlanGuide.IsValid == TPGBoolStatus.YES ? "Valid" : FDataService.Value.CurrentPlanGuide.IsValid == TPGBoolStatus.NO ? "Invalid" : "Unknown";
                        break;
                    }
                }
            }
            else if (e.PropertyName == "Message")
            {
                // update UI for message refresh.
                foreach (PlanGuideInfoDataModel lItem in FHomeViewModel.Value.PlanGuideInfoList)
                {
                    if (lItem.ColumnName == "Message")
                    {
                        lItem.Message = ManagePlanGuideUtil.TransForm(FDataService.Value.CurrentPlanGuide.Message);
                        lItem.MessageList = FDataService.Value.CurrentPlanGuide.MessageList;
                        // Message style applies only when the transformed message has visible
                        // text.
                        lItem.IsMessageStyle = !string.IsNullOrWhiteSpace(lItem.Message) && CollectionUtils.HasElement(lItem.Message);
                        lItem.Status = FDataService.Value.CurrentPlanGuide.Status;
                        // The row's Value mirrors the transformed message, so the grid and message
                        // style show the same text.
                        lItem.Value = lItem.Message;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Empty the displayed plan guide information.
        /// </summary>
        private void ClearDisplayPlanGuideData()
        {
            // This resets every row's icon and style flags and empties its value, but leaves
            // Message, MessageList and Status as they are.
            foreach (PlanGuideInfoDataModel lItem in FHomeViewModel.Value.PlanGuideInfoList)
            {
                lItem.IsShowDetailIcon = false;
                lItem.IsMessageStyle = false;
                lItem.Value = string.Empty;
            }

            FHomeViewModel.Value.QueryTextCaption = rcString.C_QueryText;
            FHomeViewModel.Value.PlanGuideDetailCaption = rcString.C_PlangGuideDetail;
        }

        /// <summary>
        /// Show the plan guide filter panel.
        /// </summary>
        private void ShowFilterCommand()
        {
            IHomeView lView = FHomeViewModel.Value.View as IHomeView;
            BaseUIDataModel lButtonDataModel = null;

            // The filter button is found by its Name, "btnFilter", set in InitializeToolBar.
            // Initialize must have run first, or lButtonDataModel stays null.
            foreach (BaseUIDataModel lItem in FCommandList)
            {
                if (lItem.Name == "btnFilter")
                {
                    lButtonDataModel = lItem;
                    break;
                }
            }

            // hide filter panel
            if (lView.ActualShowFilterPanel && lButtonDataModel.DisplayName == "Hide Filter Panel")
            {
                lView.HideFilterPanel();
                lButtonDataModel.DisplayName = "Show Filter Panel";
                lButtonDataModel.Hints = "Show the Filter Panel";
                lButtonDataModel.Glyph = ToolBarGlyphType.Find;
                lButtonDataModel.LargeGlyph = ToolBarGlyphType.Find;
            }
            else
            {
                // show filter panel
                lView.ShowFilterPanel();
                lButtonDataModel.DisplayName = "Hide Filter Panel";
                lButtonDataModel.Hints = "Hide the Filter Panel";
                lButtonDataModel.Glyph = ToolBarGlyphType.FindAndReplace;
                lButtonDataModel.LargeGlyph = ToolBarGlyphType.FindAndReplace;
            }
        }

        #endregion Private Instance Methods

        /// <summary>
        /// Public method, show the search panel,
        /// </summary>
        /// <param name="aSearchString">Name of plan guide.</param>
        public void ShowSearchPanel(string aSearchString)
        {
            // Opening the panel from outside also switches the button to its "Hide" state, so the
            // next click of the filter button closes the panel.
            IHomeView lView = FHomeViewModel.Value.View as IHomeView;
            lView.ShowFilterPanel();

            foreach (BaseUIDataModel lItem in FCommandList)
            {
                if (lItem.Name == "btnFilter")
                {
                    lItem.DisplayName = "Hide Filter Panel";
                    lItem.Hints = "Hide the Filter Panel";
                    lItem.Glyph = ToolBarGlyphType.FindAndReplace;
                    lItem.LargeGlyph = ToolBarGlyphType.FindAndReplace;

                    break;
                }
            }
        }

        #region Private Instance Command Methods

        /// <summary>
        /// Export selected plan guide to data file.
        /// </summary>
        private void ExportPlanGuideCommand()
        {
            // The Count check repeats the CanExecute selection rule, because the command can still
            // be invoked directly.
            if (FDataService.Value.SelectedPlanGuides.Count > 0)
            {
                // Each dialog controller is taken from the container per use and released in
                // finally, so a new instance is built every time and dropped even if Run throws.
                Lazy<ExportController> lExportController = FContainer.GetExport<ExportController>();
                try
                {
                    string lExportTarget = lExportController.Value.Run();

                    // A null or empty target from the export dialog means the user cancelled, and
                    // nothing is exported.
                    if (!string.IsNullOrEmpty(lExportTarget))
                    {
                        // The session is cloned, so setting TargetFileName does not change the
                        // shared current session.
                        PGSession lSession = FDataService.Value.CurrentSession.Clone();
                        lSession.TargetFileName = lExportTarget;
                        FDataService.Value.ExportPlanGuide(lSession, FDataService.Value.SelectedPlanGuides);
                    }
                }
                finally
                {
                    FContainer.ReleaseExport<ExportController>(lExportController);
                    lExportController = null;
                }
            }
        }

        /// <summary>
        /// Import selected plan guide from data file.
        /// </summary>
        private void ImportPlanGuideCommand()
        {
            Lazy<PGImportController> lImportController = FContainer.GetExport<PGImportController>();

            try
            {
                // Initialize comes before Run on each new import controller instance.
                lImportController.Value.Initialize();
                lImportController.Value.Run();
            }
            finally
            {
                FContainer.ReleaseExport<PGImportController>(lImportController);
                lImportController = null;
            }
        }

        /// <summary>
        /// Migrate selected plan guide to another database.
        /// </summary>
        private void MigratePlanGuideCommand()
        {
            if (FDataService.Value.SelectedPlanGuides.Count > 0)
            {
                Lazy<PGMigrateController> lController = FContainer.GetExport<PGMigrateController>();
                try
                {
                    lController.Value.Initialize();
                    lController.Value.Run();
                }
                finally
                {
                    FContainer.ReleaseExport<PGMigrateController>(lController);
                    lController = null;
                }
            }
        }

        /// <summary>
        /// Refresh all plan guides from database.
        /// </summary>
        private void RefreshPlanGuideCommand()
        {
            // Refresh passes the current session from the container's IDataService export. If no
            // session exists, a null session is passed on.
            FDataService.Value.RefreshPlanGuide(FContainer.GetExport<IDataService>().Value.CurrentSession);
        }

        /// <summary>
        /// Drop selected plan guide.
        /// </summary>
        private void DropPlanGuideCommand()
        {
            if (FDataService.Value.SelectedPlanGuides.Count > 0)
            {
                Lazy<DeletePlanGuideController> lDeleteController = FContainer.GetExport<DeletePlanGuideController>();
                try
                {
                    string lDropScriptPath;
                    ObservableCollection<PlanGuide> lPlanGuideToBeDroped;
                    // The dialog returns its own list of guides to drop and a script path. The
                    // drop uses that returned list, not SelectedPlanGuides.
                    bool lIsNotCancel = lDeleteController.Value.Run(FDataService.Value.SelectedPlanGuides, out lDropScriptPath, out lPlanGuideToBeDroped);

                    // user do not cancel.
                    if (lIsNotCancel)
                    {
                        // A cloned session carries the drop script path, so the current session's
                        // TargetFileName is left unchanged.
                        PGSession lSession = FDataService.Value.CurrentSession.Clone();
                        lSession.TargetFileName = lDropScriptPath;
                        FDataService.Value.DeletePlanGuide(lSession, lPlanGuideToBeDroped);
                    }
                }
                finally
                {
                    FContainer.ReleaseExport<DeletePlanGuideController>(lDeleteController);
                    lDeleteController = null;
                }
            }
        }

        /// <summary>
        /// Validate selected plan guide.
        /// </summary>
        private void ValidatePlanGuideCommand()
        {
            if (FDataService.Value.SelectedPlanGuides.Count > 0)
            {
                // check whether support validate plan guide
                TDBAccessHelper lHelper = new TDBAccessHelper(FDataService.Value.CurrentSession.ConnectionProfile);
                // Guide validation is refused for these server versions. The user sees an error
                // and no validate request is sent.
                if (lHelper.SQLSvrVersion == Torritix.Tuning.SQLSvr.ConnectionPoolWrapper.DBVersions.SQL2000
                    || lHelper.SQLSvrVersion == Torritix.Tuning.SQLSvr.ConnectionPoolWrapper.DBVersions.Sphinx)
                {
                    FShowMessageService.Value.ShowError(FShellSvr.Value.ShellView as System.Waf.Applications.IView, "Error", rcString.PlanGuideNoSupportValidate);
                    return;
                }

                FDataService.Value.ValidatePlanGuide(FDataService.Value.CurrentSession, FDataService.Value.SelectedPlanGuides);
            }
        }

        /// <summary>
        /// Disable selected plan guide.
        /// </summary>
        private void DisablePlanGuideCommand()
        {
            if (FDataService.Value.SelectedPlanGuides.Count > 0)
            {
                // Disable and enable act on the whole selection with the live session, with no
                // dialog or clone.
                FDataService.Value.DisablePlanGuide(FDataService.Value.CurrentSession, FDataService.Value.SelectedPlanGuides);
            }
        }

        /// <summary>
        /// Enable selected plan guide.
        /// </summary>
        private void EnablePlanGuideCommand()
        {
            if (FDataService.Value.SelectedPlanGuides.Count > 0)
            {
                FDataService.Value.EnablePlanGuide(FDataService.Value.CurrentSession, FDataService.Value.SelectedPlanGuides);
            }
        }

        /// <summary>
        /// Public method for initial.
        /// </summary>
        public void Initialize()
        {
            // Toolbar, editor models and detail rows must all exist before any session or
            // selection event arrives, since the handlers look up rows and buttons by name.
            this.InitializeToolBar();

            this.InitSQLTextEditor();

            this.InitPlanGuideDetail();

            // init view model , show default caption
            FHomeViewModel.Value.QueryTextCaption = rcString.C_QueryText;
            // Default captions without a guide name; selecting a guide appends " - " and the guide
            // name.
            FHomeViewModel.Value.PlanGuideDetailCaption = rcString.C_PlangGuideDetail;
        }

        /// <summary>
        /// Command to initialize the toolbar of the home page.
        /// </summary>
        private void InitializeToolBar()
        {
            // drop button
            BarButtonDataModel lDropPlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnDrop",
                                                             Hints = "Drop selected plan guide.",
                                                             DisplayName = "Drop",
                                                             Glyph = ToolBarGlyphType.Delete,
                                                             LargeGlyph = ToolBarGlyphType.Delete,
                                                             CommandAction = FDropPlanGuideCommand
                                                         };

            // enable button
            BarButtonDataModel lEnablePlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnEnable",
                                                             Hints = "Enable selected plan guide.",
                                                             DisplayName = "Enable",
                                                             Glyph = ToolBarGlyphType.Enable,
                                                             LargeGlyph = ToolBarGlyphType.Enable,
                                                             CommandAction = FEnablePlanGuideCommand
                                                         };

            // Disable button
            BarButtonDataModel lDisablePlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnDisable",
                                                             Hints = "Disable selected plan guide.",
                                                             DisplayName = "Disable",
                                                             Glyph = ToolBarGlyphType.Disable,
                                                             LargeGlyph = ToolBarGlyphType.Disable,
                                                             CommandAction = FDisablePlanGuideCommand
                                                         };

            // Validate button
            BarButtonDataModel lValidatePlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnValidate",
                                                             Hints = "Validate selected plan guide.",
                                                             DisplayName = "Validate",
                                                             Glyph = ToolBarGlyphType.Validate,
                                                             LargeGlyph = ToolBarGlyphType.Validate,
                                                             CommandAction = FValidatePlanGuideCommand
                                                         };

            // Refresh button
            BarButtonDataModel lRefreshPlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnRefresh",
                                                             Hints = "Refresh all plan guides from database.",
                                                             DisplayName = "Refresh",
                                                             Glyph = ToolBarGlyphType.Refresh,
                                                             LargeGlyph = ToolBarGlyphType.Refresh,
                                                             CommandAction = FRefreshPlanGuideCommand
                                                         };

            // Migrate button
            BarButtonDataModel lMigratePlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnMigrate",
                                                             Hints = "Migrate selected plan guide to another database.",
                                                             DisplayName = "Migrate",
                                                             Glyph = ToolBarGlyphType.Migarte,
                                                             LargeGlyph = ToolBarGlyphType.Migarte,
                                                             CommandAction = FMigratePlanGuideCommand
                                                         };

            // Import button
            BarButtonDataModel lImportPlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnImport",
                                                             Hints = "Import plan guide to current database from data file.",
                                                             DisplayName = "Import",
                                                             Glyph = ToolBarGlyphType.Import,
                                                             LargeGlyph = ToolBarGlyphType.Import,
                                                             CommandAction = FImportPlanGuideCommand
                                                         };

            // Export button
            BarButtonDataModel lExportPlanGuideButton = new BarButtonDataModel
                                                         {
                                                             Name = "btnExport",
                                                             Hints = "Export selected plan guide to data file",
                                                             DisplayName = "Export",
                                                             Glyph = ToolBarGlyphType.Export,
                                                             LargeGlyph = ToolBarGlyphType.Export,
                                                             CommandAction = FExportPlanGuideCommand
                                                         };
            // filter button
            BarButtonDataModel lShowFilterPanel = new BarButtonDataModel
                                                         {
                                                             Name = "btnFilter",
                                                             Hints = "Show the Filter Panel",
                                                             DisplayName = "Show Filter Panel",
                                                             ShortCutKey = "F",
                                                             Glyph = ToolBarGlyphType.Find,
                                                             LargeGlyph = ToolBarGlyphType.Find,
                                                             CommandAction = FShowFilterCommand
                                                         };

            // init command pane
            FCommandList.Add(lEnablePlanGuideButton);
            FCommandList.Add(lDisablePlanGuideButton);
            FCommandList.Add(lValidatePlanGuideButton);
            FCommandList.Add(lDropPlanGuideButton);
            FCommandList.Add(new BarItemLinkSeparatorDataModel());
            FCommandList.Add(lRefreshPlanGuideButton);
            FCommandList.Add(lMigratePlanGuideButton);
            FCommandList.Add(lImportPlanGuideButton);
            FCommandList.Add(lExportPlanGuideButton);
            FCommandList.Add(new BarItemLinkSeparatorDataModel());
            FCommandList.Add(lShowFilterPanel);

            // Commands is the same collection that ShowFilterCommand searches and changes later.
            FHomeViewModel.Value.Commands = FCommandList;
        }

        /// <summary>
        /// Update the plan guide detail.
        /// </summary>
        /// <param name="aGuide">Plan guide to be shown.</param>
        private void UpdatePlanGuideInfoValue(Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide.PlanGuide aGuide)
        {
            foreach (PlanGuideInfoDataModel lItem in FHomeViewModel.Value.PlanGuideInfoList)
            {
                // The flags are reset on every row, so only the Scope Batch, Scope Object Name and
                // Message rows can turn them back on.
                lItem.IsShowDetailIcon = false;
                lItem.IsMessageStyle = false;

                if (lItem.ColumnName == "Name")
                {
                    lItem.Value = aGuide.Name;
                }
                else if (lItem.ColumnName == "ID")
                {
                    // The ID is assigned directly, without ToString, unlike the enum and date
                    // rows.
                    lItem.Value = aGuide.ID;
                }
                else if (lItem.ColumnName == "Scope Type")
                {
                    lItem.Value = aGuide.ScopeType.ToString();
                }
                else if (lItem.ColumnName == "Query Text")
                {
                    lItem.Value = aGuide.ShortQueryText;
                }
                else if (lItem.ColumnName == "Scope Batch")
                {
                    // The detail icon is offered only when there is batch text to open in the
                    // script view.
                    lItem.IsShowDetailIcon = !string.IsNullOrEmpty(aGuide.ShortScopeBatch);
                    lItem.Value = aGuide.ShortScopeBatch;
                }
                else if (lItem.ColumnName == "Scope Object Name")
                {
                    lItem.IsShowDetailIcon = !string.IsNullOrEmpty(aGuide.ScopeObjectName);
                    lItem.Value = aGuide.ScopeObjectName;
                }
                else if (lItem.ColumnName == "Parameters")
                {
                    lItem.Value = aGuide.Parameters;
                }
                else if (lItem.ColumnName == "Hints")
                {
                    lItem.Value = ManagePlanGuideUtil.TransForm(aGuide.Hints);
                }
                else if (lItem.ColumnName == "Enabled")
                {
                    lItem.Value = aGuide.Enable.ToString();
                }
                else if (lItem.ColumnName == "Valid/Invalid")
                {
                    // A value outside these three cases leaves the row with the empty value set by
                    // ClearDisplayPlanGuideData.
                    switch (aGuide.IsValid)
                    {
                        case TPGBoolStatus.YES:
                            lItem.Value = "Valid";
                            break;

                        case TPGBoolStatus.NO:
                            lItem.Value = "Invalid";
                            break;

                        case TPGBoolStatus.Unkonw:
                            lItem.Value = "Unknown";
                            break;
                    }
                }
                else if (lItem.ColumnName == "Message")
                {
                    lItem.Message = ManagePlanGuideUtil.TransForm(aGuide.Message);
                    lItem.MessageList = aGuide.MessageList;
                    // This applies the same message-style rule as the Message branch of
                    // CurrentPlanGuide_PropertyChanged, so the row looks the same either way.
                    lItem.IsMessageStyle = !string.IsNullOrWhiteSpace(lItem.Message) && CollectionUtils.HasElement(lItem.Message);
                    lItem.Status = aGuide.Status;

                    lItem.Value = lItem.Message;
                }
                else if (lItem.ColumnName == "Create Date")
                {
                    lItem.Value = aGuide.CreateDate.ToString();
                }
                else if (lItem.ColumnName == "Modify Data")
                {
                    // The row is matched by "Modify Data", the same text used in
                    // InitPlanGuideDetail.
                    lItem.Value = aGuide.ModfiyDate.ToString();
                }
            }
        }

        /// <summary>
        /// Initialize the plan guide detail part.
        /// </summary>
        private void InitPlanGuideDetail()
        {
            // left
            PlanGuideInfoDataModel lPGName = new PlanGuideInfoDataModel() { ColumnName = "Name", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            // Every row shares FShowDetailCommand. Whether its icon shows is decided by
            // IsShowDetailIcon in UpdatePlanGuideInfoValue.
            PlanGuideInfoDataModel lPGID = new PlanGuideInfoDataModel() { ColumnName = "ID", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lPGScopeType = new PlanGuideInfoDataModel() { ColumnName = "Scope Type", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lQueryText = new PlanGuideInfoDataModel() { ColumnName = "Query Text", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lScopeBatch = new PlanGuideInfoDataModel() { ColumnName = "Scope Batch", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lscopeObject = new PlanGuideInfoDataModel() { ColumnName = "Scope Object Name", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lparameters = new PlanGuideInfoDataModel() { ColumnName = "Parameters", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lHints = new PlanGuideInfoDataModel() { ColumnName = "Hints", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };

            // right
            PlanGuideInfoDataModel lEnable = new PlanGuideInfoDataModel() { ColumnName = "Enabled", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lIsValid = new PlanGuideInfoDataModel() { ColumnName = "Valid/Invalid", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lMessage = new PlanGuideInfoDataModel() { ColumnName = "Message", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            PlanGuideInfoDataModel lCreateDate = new PlanGuideInfoDataModel() { ColumnName = "Create Date", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };
            // The label "Modify Data" is also the key used in UpdatePlanGuideInfoValue; both must
            // change together.
            PlanGuideInfoDataModel lModifyDate = new PlanGuideInfoDataModel() { ColumnName = "Modify Data", Value = string.Empty, ShowDetailCommand = FShowDetailCommand };

            ObservableCollection<PlanGuideInfoDataModel> lList = new ObservableCollection<PlanGuideInfoDataModel>();

            // Rows are added in display order: the first eight are the left group and the last
            // five are the right group.
            lList.Add(lPGName);
            lList.Add(lPGID);
            lList.Add(lPGScopeType);
            lList.Add(lQueryText);
            lList.Add(lScopeBatch);
            lList.Add(lscopeObject);
            lList.Add(lparameters);
            lList.Add(lHints);
            lList.Add(lEnable);
            lList.Add(lIsValid);
            lList.Add(lMessage);
            lList.Add(lCreateDate);
            lList.Add(lModifyDate);

            // This replaces the whole list. Handlers iterate whatever list is current at the time.
            FHomeViewModel.Value.PlanGuideInfoList = lList;
        }

        #endregion Private Instance Command Methods

        /// <summary>
        /// Public method, show up the view.
        /// </summary>
        public void Run()
        {
            // Run only assigns the content view; it can be called again on each login without
            // creating anything new.
            FContainer.GetExport<ManagePlanGuideMainService>().Value.ContentView = FHomeViewModel.Value.View;
        }

        /// <summary>
        /// Public method called when program shut down
        /// </summary>
        public void Shutdown()
        {
            // Only the view model export is released here. Weak listeners need no removal.
            FContainer.ReleaseExport<HomeViewModel>(FHomeViewModel);
        }
    }
}
