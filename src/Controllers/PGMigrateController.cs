/*
 * Two MEF-exported, non-shared controllers run modal plan-guide dialogs. PGMigrateController
 * copies the current session's selected plan guides to another connection and database. The
 * dialog's Migrate command calls MigrateProc, which validates the target, builds a cloned session
 * and passes it to the engine service. Engine callbacks are moved to the UI thread and collected
 * into one result model, and Run copies those results back into the session after the dialog
 * closes. The AnyJobInProcess flag blocks re-entry and closing while a job runs.
 * ScopeObjectScriptController shows the scope batch or scope-object DDL of the current plan guide
 * in a dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Collections.ObjectModel;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Business;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.Common.Applications.Services;
using Torritix.Tuning.Common.Applications;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Torritix.Tuning.SQLSvr.Applications.Common.DataModels;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using System.IO;
using Torritix.Tuning.Preferences;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    /// <summary>
    /// NonShared means every import gets a new controller, so the result model and job flag start
    /// fresh for each migrate dialog.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class PGMigrateController : PGBaseOperationController
    {
        
        #region ..Constructor..

        /// <summary>
        /// Stores the lazy dependencies, creates the result model and command, and hooks dialog
        /// closing. Reading FPGMigrateViewModel.Value here forces the view model and its view to be
        /// created at construction time.
        /// </summary>
        [ImportingConstructor]
        public PGMigrateController(CompositionContainer aContainer,
            Lazy<PGMigrateViewModel> aPGMigrateViewModel,
            Lazy<SelectConnectionAndDBViewModel> aSelectConnDBViewModel,
            Lazy<IShellService> aShellSvr,
            Lazy<IDataService> aDataSvr,
            IEngineControllerService aEngineService,
			Lazy<ISynchronizationService> aSynchronizationService,
			Lazy<IManagePlanGuideMainService> aMainService):
            base(aContainer)
        {
            FPGMigrateViewModel = aPGMigrateViewModel;
            FSelectConnDBViewModel = aSelectConnDBViewModel;
            FShellSvr = aShellSvr;
            FDataSvr = aDataSvr;
            FEngineService = aEngineService;
            FSynchronizationService = aSynchronizationService;
            FMainService = aMainService;

            // This one result model is handed to the result view in Initialize and collects every
            // engine result of the job.
            FCurrentOperationResult = new PGOparetionResultDataModel();
            // CanExecute is not polled; the command re-checks CanMigrateProc only when
            // RaiseCanExecuteChanged is called from the property handlers below or from the
            // AnyJobInProcess setter.
            FMigrateCommand = new DelegateCommand(MigrateProc, CanMigrateProc);
            
            FPGMigrateViewModel.Value.OpenCloseDataModel.RequestClosing += OpenCloseDataModel_RequestClosing;
            ((IPGMigrateView)FPGMigrateViewModel.Value.View).Closing += new System.ComponentModel.CancelEventHandler(PGMigrateController_Closing);
        }
        /// <summary>
        /// Forwards the window's own Closing event into the data model's RequestClosing, so a
        /// cancel set by OpenCloseDataModel_RequestClosing also keeps the window open.
        /// </summary>
        void PGMigrateController_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            FPGMigrateViewModel.Value.OpenCloseDataModel.OnCoreRaiseRequestClosing(e);
        }
        void OpenCloseDataModel_RequestClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While a migration runs, closing is refused with a warning and e.Cancel is set, so
            // the dialog cannot be closed before the engine reports it has finished.
            if (FAnyJobInProcess)
            {
                IShellService tShellSvr = FContainer.GetExportedValue<IShellService>();
                IShowMessageService tMessageSvr = FContainer.GetExportedValue<IShowMessageService>();

                tMessageSvr.ShowWarning(tShellSvr.ShellView, "Failed to process request", string.Format(rcString.Warning_Message, "Migrate"));
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// The command is enabled only when a profile is chosen, a backup path is filled in
        /// whenever backup is on, and no job is running. An empty database is allowed because
        /// MigrateProc falls back to the connection's current database.
        /// </summary>
        private bool CanMigrateProc()
        {
            if (string.IsNullOrWhiteSpace(FSelectConnDBViewModel.Value.SelectedProfile))
                return false;

            if (FPGTargetDBOperationViewModel.Value.IsBackupPG && string.IsNullOrWhiteSpace(FPGTargetDBOperationViewModel.Value.BackupPath))
                return false;

            if (FAnyJobInProcess)
                return false;

            return true;
            
        }
                
        /// <summary>
        /// Passed to the engine as the GetXML delegate. A session collection is serialized with
        /// ManagePlanGuideXML.Write, and any other data is turned into text with ToString. Either
        /// way the text is wrapped with the command by AttachtoXMLCommand.
        /// </summary>
        private string GetXMLHandle(ManagePlanGuideCommand aCommand, object aCommandData)
        {
            string data = string.Empty;
            if (aCommandData is ObservableCollection<PGSession>)
            {
                data = ManagePlanGuideXML.Write((ObservableCollection<PGSession>)aCommandData);
            }
            else
            {
                data = aCommandData.ToString();
            }
                        
            return ManagePlanGuideUtil.AttachtoXMLCommand(aCommand, data);
        }
        
        /// <summary>
        /// Handles one engine callback on the UI thread. If HasError reports an error for the
        /// returned messages, only that error is shown. Otherwise each message is handled by its
        /// type: mtStart starts the progress, mtResult merges results, and mtFinish ends the job.
        /// Commands other than PGMigrate fall through the switch and are ignored.
        /// </summary>
        private void DoEngineRequestHandle(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType)
        {
            string errorMsg = string.Empty;
            if (!ManagePlanGuideUtil.HasError(aCommandData.Command, aReturnMessage, out errorMsg))
            {
                // The start and finish branches do not read the message text, so they run once for
                // each message in the array.
                for (int i = 0; i < aReturnMessage.Length; i++)
                {
                    ObservableCollection<PGSession> pgSessions = null;
                    PGSession pgSession = null;
                    switch (aCommandData.Command)
                    {
                        case ManagePlanGuideCommand.PGMigrate:
                            if (aType == TMessageType.mtStart)
                            {
                                aCommandData.CommandProgress.SendStartProgress(ProgressConstants.GetOperationMessage_Working(aCommandData.Command));
                            }
                            else if (aType == TMessageType.mtResult)
                            {
                                // Each result message is read as a session collection, and only
                                // its first session is used; an unreadable message is skipped.
                                Domain.ManagePlanGuide.ManagePlanGuideXML.Read(aReturnMessage[i], out pgSessions);
                                // A message that Read could not turn into sessions leaves
                                // pgSessions null and is skipped. The loop then moves on to the
                                // next message.
                                if (pgSessions == null)
                                {
                                    continue;
                                }
                                pgSession = pgSessions[0];
                                
                                // A failed session shows its error and returns, so any later
                                // messages in this batch are not handled. The job flag stays set
                                // until an mtFinish callback arrives.
                                if (pgSession.Status == TSessionStatus.Failed)
                                {
                                    IShellService tShellSvr = FContainer.GetExportedValue<IShellService>();
                                    IShowMessageService tMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                                    tMessageSvr.ShowError(tShellSvr.ShellView, pgSession.ErrorMessage);
                                    return;
                                }

                                // Records that at least one successful result arrived.
                                FPGMigrateViewModel.Value.IsMigrated = true;

                                // The result view reports skipped actions unless the user chose
                                // OverWrite for existing plan guides.
                                FPGOperationResultViewModel.Value.IsActionSkiped = !(FPGTargetDBOperationViewModel.Value.SelectedActionOnExistPG == (int)TActionForExistPGS.OverWrite);
                                FPGOperationResultViewModel.Value.IsBackUpTextVisible = FPGTargetDBOperationViewModel.Value.IsBackupPG;

                                // The backup count is stored only when backup was requested and
                                // the engine reports a positive number. Otherwise the previous
                                // value is kept.
                                if (FPGOperationResultViewModel.Value.IsBackUpTextVisible && pgSession.Backup > 0)
                                    FCurrentOperationResult.Backup = pgSession.Backup;

                                // A result with no plan guides carries only the total count, for
                                // example TotalPlanGuides = 5. Later results that do carry plan
                                // guides are merged into PlanGuideList by AddOrMergePlanGuides,
                                // and then the counts are refreshed with UpdatePlanGuideResult.
                                if (pgSession.PlanGuides.Count == 0)
                                {
                                    FCurrentOperationResult.TotalWorking = pgSession.TotalPlanGuides;
                                }
                                else if (pgSession.PlanGuides.Count > 0)
                                {
                                    foreach (PlanGuide pg in pgSession.PlanGuides)
                                    {
                                        ManagePlanGuideUtil.AddOrMergePlanGuides(FCurrentOperationResult.PlanGuideList, pg);
                                    }
                                    FCurrentOperationResult.UpdatePlanGuideResult(pgSession.PlanGuides);
                                    
                                }
                            }
                            else if (aType == TMessageType.mtFinish)
                            {
                                // Clearing the flag through the property re-enables the Migrate
                                // command and allows the dialog to close again.
                                AnyJobInProcess = false;
                                aCommandData.CommandProgress.SendCompletedProgress(ProgressConstants.GetOperationMessage_Completed(aCommandData.Command, FDataSvr.Value.CurrentSession));
                            }
                            break;
                    }
                }
            }
            else
            {
                IShellService tShellSvr = FContainer.GetExportedValue<IShellService>();
                IShowMessageService tMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                tMessageSvr.ShowError(tShellSvr.ShellView, errorMsg);
            }
        }
        /// <summary>
        /// Passed to the engine as the EngineRequest callback, which may run on another thread.
        /// When CheckAccess shows the caller is already on the UI thread, the work runs directly.
        /// Otherwise it is handed to the synchronization service's Invoke so the view models are
        /// only touched on the UI thread.
        /// </summary>
        private void EngineRequestHandle(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType)
        {
            if (FSynchronizationService.Value.CheckAccess())
            {
                DoEngineRequestHandle(aCommandData, aReturnMessage, aType);
            }
            else
            {
                FSynchronizationService.Value.Invoke((Action)(() => DoEngineRequestHandle(aCommandData, aReturnMessage, aType)));
            }
            return;
        }

        /// <summary>
        /// Runs the migration: guard against re-entry, validate, build the target session, then
        /// hand the command to the engine. Every early exit below resets AnyJobInProcess, because
        /// only the mtFinish callback clears it otherwise.
        /// </summary>
        private void MigrateProc()
        {
            if (FAnyJobInProcess)
                return;

            // The flag is set before validation so the command is disabled while the connection
            // check and path check run.
            AnyJobInProcess = true;

            if (!ValidateConnectionProfile()
                || !ValidateBackUpPath())
            {
                AnyJobInProcess = false;
                return;
            }
            
            if (FDataSvr.Value.CurrentSession != null)
            {
                ObservableCollection<PGSession> tPGSessions = new ObservableCollection<PGSession>();
                // The request is built on a Clone of the current session with its plan guides
                // cleared, so only the plan guides selected below are sent.
                PGSession nPGSession = FDataSvr.Value.CurrentSession.Clone();
                nPGSession.PlanGuides.Clear();

                nPGSession.TargetConnectionProfile = FSelectConnDBViewModel.Value.SelectedProfile;
                // With no database chosen, the target database is the connection's current
                // database, read through a TDBAccessHelper that the using block disposes.
                if (string.IsNullOrWhiteSpace(FSelectConnDBViewModel.Value.SelectedDatabase))
                {
                    using (TDBAccessHelper tDBAccessHelper = new TDBAccessHelper(nPGSession.TargetConnectionProfile))
                    {
                        nPGSession.TargetDatabase = tDBAccessHelper.CurrentDatabase;
                    }
                }
                else
                {
                    nPGSession.TargetDatabase = FSelectConnDBViewModel.Value.SelectedDatabase;
                }

                // A target with the same profile and database as the source is rejected. The
                // comparison is exact string equality on both values.
                if (FDataSvr.Value.CurrentSession.ConnectionProfile == nPGSession.TargetConnectionProfile
                    && FDataSvr.Value.CurrentSession.Database == nPGSession.TargetDatabase)
                {
                    IShellService tShellSvr = FContainer.GetExportedValue<IShellService>();
                    IShowMessageService tMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                    tMessageSvr.ShowError(tShellSvr.ShellView, "Error", rcString.Migrate_SameDatabaseError);
                    AnyJobInProcess = false;
                    return;
                }
                // The selected action index is cast directly to TActionForExistPGS, so the view's
                // item order must match the enum values.
                nPGSession.ActionForExistingPG = (TActionForExistPGS)FPGTargetDBOperationViewModel.Value.SelectedActionOnExistPG;
                
                if (FPGTargetDBOperationViewModel.Value.IsBackupPG)
                {
                    nPGSession.BackupExistingPGsForTarget = FPGTargetDBOperationViewModel.Value.BackupPath;

                    // Saves the backup file's directory as the Path_PlanGuide parameter. For
                    // example, a BackupPath of C:\bk\pg.xml stores C:\bk.
                    TConnectionManager.SetParameterValue(TParaBase.SSParameterKey.Path_PlanGuide, Path.GetDirectoryName(FPGTargetDBOperationViewModel.Value.BackupPath));
                }
                else
                {
                    nPGSession.BackupExistingPGsForTarget = string.Empty;
                }
                // Each selected plan guide is added to the request as its Clone() result, not as
                // the instance held in the session.
                foreach (PlanGuide lPG in FDataSvr.Value.SelectedPlanGuides)
                {
                    PlanGuide tPG = lPG.Clone();
                    nPGSession.PlanGuides.Add(tPG);
                }

                tPGSessions.Add(nPGSession);

                // IsDispatcher, GetXML and EngineRequest tell the engine how to serialize the
                // request and where to send start, result and finish callbacks. The marquee
                // progress is keyed by the new session's ID.
                ManagePlanGuideCommandStructure tCommandStru = new ManagePlanGuideCommandStructure()
                {
                    Command = ManagePlanGuideCommand.PGMigrate,
                    CommandData = tPGSessions,
                    IsDispatcher = true,
                    GetXML = GetXMLHandle,
                    CommandProgress = FMainService.Value.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(nPGSession.ID)),
                    EngineRequest = EngineRequestHandle
                };

                // With no ExecuteCommand handler, the job is dropped without any message and the
                // flag is cleared.
                if (FEngineService.ExecuteCommand != null)
                {
                    FEngineService.ExecuteCommand(tCommandStru);
                }
                else
                {
                    AnyJobInProcess = false;
                }
            }
            else
            {
                // With no current session there is nothing to migrate, so the flag is simply
                // cleared.
                AnyJobInProcess = false;
            }
        }

        /// <summary>
        /// Must be called before Run. It wires the sub-views, the command and the shared result
        /// model into the dialog's view model. The weak listeners re-evaluate the command when the
        /// profile or backup settings change, without keeping this controller alive.
        /// </summary>
        public void Initialize()
        {
            AddWeakEventListener(FSelectConnDBViewModel.Value, FSelectConnDBViewModel_PropChanged);
            AddWeakEventListener(FPGTargetDBOperationViewModel.Value, FPGTargetDBOperationViewModel_PropChanged);

            FPGTargetDBOperationViewModel.Value.BackupMessage = rcString.BackupMessage_Migrate;
            
            FPGMigrateViewModel.Value.IsMigrated = false;
            FPGMigrateViewModel.Value.SelectConnAndDBView = FSelectConnDBViewModel.Value.View;
            FPGMigrateViewModel.Value.TargetDBView = FPGTargetDBOperationViewModel.Value.View;
            FPGMigrateViewModel.Value.MigrateCommand = FMigrateCommand;

            FPGOperationResultViewModel.Value.ActionType = rcString.Action_Migrated;
            FPGMigrateViewModel.Value.ResultView = FPGOperationResultViewModel.Value.View;
            FPGOperationResultViewModel.Value.Result = FCurrentOperationResult;
        }
        /// <summary>
        /// The cursor service is resolved from the container on each call rather than cached.
        /// </summary>
        private void ShowWaitCursor()
        {
            ISynchroniseCursorService tSyncCursorSvr = FContainer.GetExportedValue<ISynchroniseCursorService>();
            tSyncCursorSvr.ShowWaitCursor(true);
        }
        private void HideWaitCursor()
        {
            ISynchroniseCursorService tSyncCursorSvr = FContainer.GetExportedValue<ISynchroniseCursorService>();
            tSyncCursorSvr.HideWaitCursor();
        }
       
        /// <summary>
        /// Opens a connection with the selected profile and returns false after showing an error
        /// when it cannot connect or when the server version is in the Azure category. The finally
        /// block hides the wait cursor on every path, including exceptions.
        /// </summary>
        private bool ValidateConnectionProfile()
        {
            try
            {
                ShowWaitCursor();
                string tMessage = null;
                IShellService tShellSvr = FContainer.GetExportedValue<IShellService>();
                TDBAccessHelper tDBAccessHelper = new TDBAccessHelper(FSelectConnDBViewModel.Value.SelectedProfile);
                PathValidateResult tMessageType = PathValidateResult.Success;
                if (tDBAccessHelper.CheckConnection())
                {
                    // For Azure servers, a version that also matches SelectDBVersionCategory gets
                    // the general PlanGuide_NoSupport message. Any other Azure version gets the
                    // Azure-specific message, and both are treated as errors.
                    if (ConnectionProfile.MatchVersionCategory(tDBAccessHelper.SQLSvrVersion, DBVersionCategories.IsAzure))
                    {
                        if (ConnectionProfile.MatchVersionCategory(tDBAccessHelper.SQLSvrVersion, DBVersionCategories.SelectDBVersionCategory))
                        {
                            tMessage = rcString.PlanGuide_NoSupport;
                        }
                        else
                        {
                            tMessage = rcString.SQLAzureNotSupportPlanGuide;
                        }

                        tMessageType = PathValidateResult.Error;
                    }
                }
                else
                {
                    tMessage = rcString.ConnectionValid;
                    tMessageType = PathValidateResult.Error;
                }
                // The helper is disposed before any message box is shown, so the connection is not
                // held open while the user reads the error.
                tDBAccessHelper.Dispose();

                if (tMessageType == PathValidateResult.Fail)
                {
                    HideWaitCursor();
                    return false;
                }

                if (tMessageType != PathValidateResult.Success)
                {
                    switch (tMessageType)
                    {
                        case PathValidateResult.Error:
                            {
                                IShowMessageService lMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                                lMessageSvr.ShowError(tShellSvr.ShellView, "Error", tMessage);
                                break;
                            }
                        case PathValidateResult.Warning:
                            {
                                IShowMessageService lMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                                lMessageSvr.ShowWarning(tShellSvr.ShellView, "Warning", tMessage);
                                break;
                            }
                    }
                    HideWaitCursor();
                    return false;
                }
            }
            finally
            {
                HideWaitCursor();
            }
            return true;
        }
        /// <summary>
        /// Returns true at once when backup is off. Otherwise IFileHelper checks the backup
        /// directory and file name. A Fail result returns false with no message from this method,
        /// and an Error or Warning result shows its message and returns false, so a warning also
        /// blocks the migration.
        /// </summary>
        private bool ValidateBackUpPath()
        {
            if (!FPGTargetDBOperationViewModel.Value.IsBackupPG)
                return true;
            
            try
            {
                string tMessage = null;
                
                ShowWaitCursor();
                IShellService tShellSvr = FContainer.GetExportedValue<IShellService>();
                PathValidateResult tMessageType = FContainer.GetExportedValue<IFileHelper>()
                    .CheckDirectoryAndFileNameInvalid(FPGTargetDBOperationViewModel.Value.BackupPath
                    , CheckDirectory.Error
                    , tShellSvr.ShellView
                    , out tMessage);
                if (tMessageType == PathValidateResult.Fail)
                {
                    return false;
                }

                if (tMessageType != PathValidateResult.Success)
                {
                    switch (tMessageType)
                    {
                        case PathValidateResult.Error:
                            {
                                IShowMessageService lMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                                lMessageSvr.ShowError(tShellSvr.ShellView, "Error", tMessage);
                                break;
                            }
                        case PathValidateResult.Warning:
                            {
                                IShowMessageService lMessageSvr = FContainer.GetExportedValue<IShowMessageService>();
                                lMessageSvr.ShowWarning(tShellSvr.ShellView, "Warning", tMessage);
                                break;
                            }
                    }
                    return false;
                }
            }
            finally
            {
                HideWaitCursor();
            }
            return true;
        }

        /// <summary>
        /// Property names are matched as string literals. Renaming BackupPath or IsBackupPG on the
        /// view model would silently stop the command from refreshing.
        /// </summary>
        private void FPGTargetDBOperationViewModel_PropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BackupPath" || e.PropertyName == "IsBackupPG")
            {
                FMigrateCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Only a profile change matters here, because CanMigrateProc does not look at the selected
        /// database.
        /// </summary>
        private void FSelectConnDBViewModel_PropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedProfile")
            {
                FMigrateCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region ..Public Methods..
        /// <summary>
        /// ShowDialog blocks until the migrate dialog closes. Afterwards, each plan guide in the
        /// result list is matched into the current session with IndexOf, and a result with no match
        /// (index -1) is skipped. Matched guides get the result's Message and Status. A
        /// PlanGuideMessage is also inserted at index 0, so the newest entry comes first in
        /// MessageList.
        /// </summary>
        public void Run()
        {
            Lazy<IDialogService> dialogService = FContainer.GetExport<IDialogService>();
            dialogService.Value.ShowDialog(FShellSvr.Value.ShellView as IView, FPGMigrateViewModel.Value);

            if (FPGOperationResultViewModel.Value.Result.PlanGuideList.Count > 0)
            {
                ObservableCollection<PlanGuide> planguides = FPGOperationResultViewModel.Value.Result.PlanGuideList;
                foreach (PlanGuide planguide in planguides)
                {
                    int resultIndex = FDataSvr.Value.CurrentSession.PlanGuides.IndexOf(planguide);
                    if (resultIndex >= 0)
                    {
                        PlanGuideMessage tPlanGuideMessage = new PlanGuideMessage();
                        FDataSvr.Value.CurrentSession.PlanGuides[resultIndex].Message = planguide.Message;
                        FDataSvr.Value.CurrentSession.PlanGuides[resultIndex].Status = planguide.Status;
                        tPlanGuideMessage.Message = planguide.Message;
                        tPlanGuideMessage.Status = planguide.Status;
                        FDataSvr.Value.CurrentSession.PlanGuides[resultIndex].MessageList.Insert(0, tPlanGuideMessage);
                    }
                }
            }
        }
        /// <summary>
        /// Releases the dialog's view model export back to the container and drops the reference,
        /// so Run and the event handlers cannot be used after Shutdown.
        /// </summary>
        public override void Shutdown()
        {
            FContainer.ReleaseExport<PGMigrateViewModel>(FPGMigrateViewModel);
            FPGMigrateViewModel = null;

            base.Shutdown();
        }
        #endregion

        #region ..Properties..
        private Lazy<PGMigrateViewModel> FPGMigrateViewModel;
        private Lazy<SelectConnectionAndDBViewModel> FSelectConnDBViewModel;
        private Lazy<IShellService> FShellSvr;
        
        private Lazy<IDataService> FDataSvr;
        private readonly IEngineControllerService FEngineService;
        private readonly Lazy<ISynchronizationService> FSynchronizationService;
        private readonly Lazy<IManagePlanGuideMainService> FMainService;

        /// <summary>
        /// The guards read this field directly. Writes go through AnyJobInProcess so the Migrate
        /// command's enabled state is refreshed.
        /// </summary>
        private bool FAnyJobInProcess;
        /// <summary>
        /// if there is any job in the process.
        /// </summary>
        public bool AnyJobInProcess
        {
            get
            {
                return FAnyJobInProcess;
            }
            set
            {
                // CanExecuteChanged is raised only on a real change, so setting the same value
                // twice does not notify the view.
                if (FAnyJobInProcess != value)
                {
                    FAnyJobInProcess = value;
                    if (FMigrateCommand != null) FMigrateCommand.RaiseCanExecuteChanged();
                }
            }
        }
        
        /// <summary>
        /// Shared with the result view model in Initialize and read back by Run after the dialog
        /// closes.
        /// </summary>
        private PGOparetionResultDataModel FCurrentOperationResult;
        //---------------------------------------------------
        private readonly DelegateCommand FMigrateCommand;
        #endregion
    }

    /// <summary>
    /// Each instance supports one Run call, because Run's outer finally releases the view model
    /// export and sets the field to null.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class ScopeObjectScriptController 
    {
        private readonly CompositionContainer FContainer;

        [ImportingConstructor]
        public ScopeObjectScriptController(CompositionContainer aContainer,
            Lazy<ScopeObjectScriptViewModel> aScopeViewModel)
        {
            FScopeObjectScriptViewModel = aScopeViewModel;
            FContainer = aContainer;
            // The shell service is resolved once at construction and used as the dialog owner in
            // Run.
            FShellSvr = FContainer.GetExport<IShellService>();
        }
        
        /// <summary>
        /// Show the plan guide scope etc.
        /// </summary>
        public void Run(object aData)
        {
            try
            {
                // The current plan guide is read before aData is checked. When aData is not a
                // PlanGuideInfoDataModel, nothing is shown, but the view model is still released.
                PlanGuide planguide = FContainer.GetExport<IDataService>().Value.CurrentPlanGuide;
                PlanGuideInfoDataModel tInfoModel = aData as PlanGuideInfoDataModel;
                if (tInfoModel != null)
                {
                    try
                    {
                        ISynchroniseCursorService tSyncCursor = FContainer.GetExportedValue<ISynchroniseCursorService>();
                        tSyncCursor.ShowWaitCursor(true);
                        // The highlight colour for the query text comes from the
                        // ManagePlanGuide_SelectRGB parameter.
                        FScopeObjectScriptViewModel.Value.HighlightRGB = TConnectionManager.GetStrParameterValue(TParaBase.SSParameterKey.ManagePlanGuide_SelectRGB);
                        
                        // Column names are matched as literal strings. Any other column leaves
                        // caption and text unset, but the dialog below is still shown.
                        if (tInfoModel.ColumnName == "Scope Batch")
                        {
                            FScopeObjectScriptViewModel.Value.CaptionString = "Scope Batch";
                            FScopeObjectScriptViewModel.Value.HeaderText = string.Format(rcString.HighlighMessage, planguide.Name);
                            FScopeObjectScriptViewModel.Value.SQLText = planguide.ScopeBatch;
                            FScopeObjectScriptViewModel.Value.HighlighSQLText = planguide.QueryText;
                        }
                        else if (tInfoModel.ColumnName == "Scope Object Name")
                        {
                            FScopeObjectScriptViewModel.Value.CaptionString = "DLL Script - " + planguide.ScopeObjectName;
                            FScopeObjectScriptViewModel.Value.HeaderText = string.Format(rcString.HighlighMessage, planguide.Name);
                            // The DDL of the scope object is fetched through the data service for
                            // the current session and plan guide, and only its ScopeObjectScript
                            // text is shown.
                            FScopeObjectScriptViewModel.Value.SQLText = FContainer.GetExport<IDataService>().Value.GetPlanGuideScopeObjDDLScript(FContainer.GetExport<IDataService>().Value.CurrentSession, planguide).ScopeObjectScript;
                            FScopeObjectScriptViewModel.Value.HighlighSQLText = planguide.QueryText;
                        }
                    }
                    finally
                    {
                        // The wait cursor is hidden before the modal dialog opens, even if filling
                        // the view model threw.
                        ISynchroniseCursorService tSyncCursor = FContainer.GetExportedValue<ISynchroniseCursorService>();
                        tSyncCursor.HideWaitCursor();
                    }
                    Lazy<IDialogService> dialogService = FContainer.GetExport<IDialogService>();
                    dialogService.Value.ShowDialog(FShellSvr.Value.ShellView as IView, FScopeObjectScriptViewModel.Value);
                }
            }
            finally
            {
                // Releasing the export and nulling the field ends this controller's use of the
                // view model, whether or not a dialog was shown.
                FContainer.ReleaseExport<ScopeObjectScriptViewModel>(FScopeObjectScriptViewModel);
                FScopeObjectScriptViewModel = null;
            }

        }
        #region ..Fields..
        private Lazy<ScopeObjectScriptViewModel> FScopeObjectScriptViewModel;
        private readonly Lazy<IShellService> FShellSvr;
        #endregion
    }
}
