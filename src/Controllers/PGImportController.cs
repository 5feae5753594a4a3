/*
 * Runs the Import Plan Guide dialog. The controller binds its commands into the import view model
 * and shows it modally. On Import it sends an ImportPlanGuide command to the engine service,
 * carrying a clone of the current session with the import file, the chosen action for existing
 * plan guides and an optional backup path. Engine replies come back through EngineRequestHandle,
 * which moves them onto the UI thread. DoEngineRequestHandle then reports progress and merges
 * returned plan guides into the result model shown in the embedded result view. The
 * AnyJobInProcess flag is shared state: ImportProc sets it, and failures or the engine's
 * EngineNotify clear it. While it is set, Import is disabled and the dialog cannot close.
 * Initialize must run before Run so the commands and subviews are bound, and Shutdown comes last.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Waf.Applications;
using System.Waf.Applications.Services;

using Torritix.Tuning.Common.Applications;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using Torritix.Tuning.Preferences;
using System.Collections.ObjectModel;
using Torritix.Tuning.Common.Applications.Services;
using Torritix.Tuning.Common.Business;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;


namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    /// <summary>
    /// A new controller is created for each composition request, so the result model and busy flag
    /// of one import do not carry into the next.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class PGImportController : PGBaseOperationController
    {
        // Fields

        private Lazy<PGImportViewModel> FPGImportViewModel;
        private Lazy<IShellService> FShellSvr;
        private Lazy<IDataService> FDataSvr;
        
        /// <summary>
        /// Enabled only while CanImportProc returns true.
        /// </summary>
        private readonly DelegateCommand FImportCommand;
        /// <summary>
        /// Browses for the import file. The base class's backup browse command is private, so this
        /// is a separate command.
        /// </summary>
        private readonly DelegateCommand FOpenFileCommand;

        /// <summary>
        /// Its ExecuteCommand delegate may be null; ImportProc then sends nothing and clears the
        /// busy flag.
        /// </summary>
        private readonly IEngineControllerService FEngineService;
        private readonly Lazy<ISynchronizationService> FSynchronizationService;
        private readonly Lazy<IManagePlanGuideMainService> FMainService;
        /// <summary>
        /// Collects results across all engine replies. The same instance is handed to the result
        /// view model in Initialize, so updates show up live.
        /// </summary>
        private PGOparetionResultDataModel FCurrentOperationResult;
        private IDataInformationNotification FStatusBarDataInfo;

        private bool FAnyJobInProcess;
        /// <summary>
        /// The setter raises CanExecuteChanged only on a real change, so the Import button
        /// re-evaluates CanImportProc whenever the job starts or ends.
        /// </summary>
        public bool AnyJobInProcess
        {
            get
            {
                return FAnyJobInProcess;

            }
            set
            {
                if(FAnyJobInProcess != value)
                {
                    FAnyJobInProcess = value;
                    if(FImportCommand != null)
                        FImportCommand.RaiseCanExecuteChanged();
                }
            }
        }

        // Constructors

        [ImportingConstructor]
        public PGImportController(CompositionContainer aContainer, Lazy<PGImportViewModel> aPGImportViewModel, Lazy<IShellService> aShellSvr, Lazy<IDataService> aDataSvr, 
                                    IEngineControllerService aEngineService,
                                    Lazy<ISynchronizationService> aSynchronizationService,
                                    Lazy<IManagePlanGuideMainService> aMainService)
            : base(aContainer)
        {
            // MEF supplies the dependencies. The base constructor has already created and
            // configured the target database and result view models.
            this.FPGImportViewModel = aPGImportViewModel;
            this.FShellSvr = aShellSvr;
            this.FDataSvr = aDataSvr;
            this.FImportCommand = new DelegateCommand(ImportProc, CanImportProc);
            this.FOpenFileCommand = new DelegateCommand(OpenFileProc);
            this.FEngineService = aEngineService;
            this.FSynchronizationService = aSynchronizationService;
            this.FMainService = aMainService;
            this.FCurrentOperationResult = new PGOparetionResultDataModel();
            // Closing is hooked in two places: the view model's RequestClosing and the window's
            // Closing event, which is forwarded to the same data model. Both paths end in one busy
            // check.
            FPGImportViewModel.Value.OpenCloseDataModel.RequestClosing += OpenCloseDataModel_RequestClosing;
            ((IPGImportView)FPGImportViewModel.Value.View).Closing += new System.ComponentModel.CancelEventHandler(PGImportController_Closing);

        }

        /// <summary>
        /// Passes the window's CancelEventArgs through, so setting Cancel in
        /// OpenCloseDataModel_RequestClosing keeps the window open.
        /// </summary>
        private void PGImportController_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            FPGImportViewModel.Value.OpenCloseDataModel.OnCoreRaiseRequestClosing(e);
        }

        // Handle the RequestClosing event on the view model (e.g when an open window is closed).
        private void OpenCloseDataModel_RequestClosing(object sender, CancelEventArgs e)
        {
            // While an import runs, the user gets a warning naming the Import operation, and the
            // close is cancelled.
            if (FAnyJobInProcess)
            {
                IShellService shellSvr = FContainer.GetExportedValue<IShellService>();
                IShowMessageService showMsgSvr = FContainer.GetExportedValue<IShowMessageService>();
                showMsgSvr.ShowWarning(shellSvr.ShellView, "Failed to process request", String.Format(rcString.Warning_Message, "Import"));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Import needs three things: a non-blank import path, a non-blank backup path when backup
        /// is on, and no running job. For example, with IsBackupPG true and BackupPath " ", it
        /// returns false until a path is entered.
        /// </summary>
        private bool CanImportProc()
        {
            if (string.IsNullOrWhiteSpace(FPGImportViewModel.Value.ImportPath))
                return false;

            if(FPGTargetDBOperationViewModel.Value.IsBackupPG && string.IsNullOrWhiteSpace(FPGTargetDBOperationViewModel.Value.BackupPath))
                return false;

            if (FAnyJobInProcess)
                return false;

            return true;
        }

        private void OpenFileProc()
        {
            string path = FPGImportViewModel.Value.ImportPath;

            if (OpenFileDialog(ref path))
            {
                FPGImportViewModel.Value.ImportPath = path;
            }
        }


        /// <summary>
        /// Given as GetXML on the command structure. A session collection is serialized to plan
        /// guide XML, and any other data uses ToString. The result is then wrapped for the given
        /// command.
        /// </summary>
        private string GetXMLHandle(ManagePlanGuideCommand aCommand, object aCommandData)
        {
            string aResultData = string.Empty;

            if (aCommandData is ObservableCollection<PGSession>)
            {
                aResultData = ManagePlanGuideXML.Write(aCommandData as ObservableCollection<PGSession>);
            }
            else
            {
                aResultData = aCommandData.ToString();
            }

            return ManagePlanGuideUtil.AttachtoXMLCommand(aCommand, aResultData);
        }

        /// <summary>
        /// Runs on the UI thread. HasError checks the whole reply batch first; if it fails, one
        /// error box shows the combined message and no reply is processed. Otherwise each message
        /// is handled under the same message type.
        /// </summary>
        private void DoEngineRequestHandle(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType)
        {
            string aErrorMessage = string.Empty;
            if (!ManagePlanGuideUtil.HasError(aCommandData.Command, aReturnMessage, out aErrorMessage))
            {
                for (int i = 0; i < aReturnMessage.Length; i++)
                {
                    ObservableCollection<PGSession> list = null;
                    PGSession aSession = null;
                    // Only ImportPlanGuide replies are acted on; other commands fall through.
                    switch (aCommandData.Command)
                    {
                        case ManagePlanGuideCommand.ImportPlanGuide:
                            {
                                #region ImportPlanGuide
                                // A Prompt starts the marquee progress once per message in the
                                // batch.
                                if (aType == TMessageType.Prompt)
                                {
                                    aCommandData.CommandProgress.SendStartProgress(ProgressConstants.GetOperationMessage_Working(aCommandData.Command));
                                }

                                if (aType == TMessageType.Return)
                                {
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out list);
                                    // An unreadable message is skipped. Only the first session of
                                    // each returned message is read; the engine is sent one
                                    // session per import.
                                    if (list == null)
                                    {
                                        continue;
                                    }
                                    aSession = list[0];

                                    // An error session shows its message and ends handling of the
                                    // whole batch. The busy flag stays set until EngineNotify
                                    // arrives.
                                    if (aSession.Status == TSessionStatus.Error)
                                    {
                                        IShellService shellSvr = FContainer.GetExportedValue<IShellService>();
                                        IShowMessageService showMsgSvr = FContainer.GetExportedValue<IShowMessageService>();
                                        showMsgSvr.ShowError(shellSvr.ShellView, "Error", aSession.ErrorMessage);
                                        return;
                                    }

                                    // Tells Run to refresh the plan guide list after the dialog
                                    // closes.
                                    FPGImportViewModel.Value.IsImported = true;
                                    // Skip is also the constructor default.
                                    FPGOperationResultViewModel.Value.IsActionSkiped = FPGTargetDBOperationViewModel.Value.SelectedActionOnExistPG == (int)TActionForExistPGS.Skip;
                                    FPGOperationResultViewModel.Value.IsBackUpTextVisible = FPGTargetDBOperationViewModel.Value.IsBackupPG;
                                    // The backup count is recorded only when backup was requested
                                    // and the engine reports a positive number.
                                    if (FPGOperationResultViewModel.Value.IsBackUpTextVisible && aSession.Backup > 0)
                                    {
                                        FCurrentOperationResult.Backup = aSession.Backup;
                                    }

                                    // A reply without plan guides sets the expected total, and
                                    // replies with plan guides are merged. For example, a first
                                    // reply with TotalPlanGuides 12 sets TotalWorking to 12, and
                                    // later replies merge their entries into PlanGuideList and
                                    // update the counts.
                                    if (aSession.PlanGuides.Count == 0)
                                    {
                                        FCurrentOperationResult.TotalWorking = aSession.TotalPlanGuides;
                                    }
                                    else if (aSession.PlanGuides.Count > 0)
                                    {
                                        foreach (var planGuide in aSession.PlanGuides)
                                        {
                                            ManagePlanGuideUtil.AddOrMergePlanGuides(FCurrentOperationResult.PlanGuideList, planGuide);
                                        }

                                        FCurrentOperationResult.UpdatePlanGuideResult(aSession.PlanGuides);
                                    }
                                }
                                if (aType == TMessageType.EngineNotify)
                                {
                                    // Clearing the flag here, not in ImportProc, keeps the dialog
                                    // busy until the asynchronous engine work has finished.
                                    AnyJobInProcess = false;

                                    // The completion message is built from the data service's
                                    // current session, not from the reply.
                                    aCommandData.CommandProgress.SendCompletedProgress(ProgressConstants.GetOperationMessage_Completed(aCommandData.Command, FDataSvr.Value.CurrentSession));
                                }
                                #endregion ImportPlanGuide
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            else
            {
                IShellService shellSvr = FContainer.GetExportedValue<IShellService>();
                IShowMessageService showMsgSvr = FContainer.GetExportedValue<IShowMessageService>();
                showMsgSvr.ShowError(shellSvr.ShellView, aErrorMessage);
            }
        }

        /// <summary>
        /// The engine may call back from another thread. CheckAccess runs the handler directly on
        /// the UI thread; otherwise Invoke marshals it there.
        /// </summary>
        private void EngineRequestHandle(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType)
        {
            if (FSynchronizationService.Value.CheckAccess())
            {
                DoEngineRequestHandle(aCommandData, aReturnMessage, aType);
            }
            else
            {
                FSynchronizationService.Value.Invoke(new Action(() => { DoEngineRequestHandle(aCommandData, aReturnMessage, aType); }));
            }
        }

        private void ImportProc()
        {
            // Re-entry guard: a second click during a running import does nothing.
            if (FAnyJobInProcess)
            {
                return;
            }

            AnyJobInProcess = true;
            // Cleared again when validation fails, when there is no current session or when no
            // ExecuteCommand handler is set; else the engine's EngineNotify clears it.
            if (ValidateImportPath() && ValidateBackUpPath())
            {
                if (FDataSvr.Value.CurrentSession != null)
                {
                    ObservableCollection<PGSession> sessions = new ObservableCollection<PGSession>();
                    // The request carries a clone of the current session with an empty plan guide
                    // list, the import file as SourceFileName and the chosen existing plan guide
                    // action.
                    PGSession session = FDataSvr.Value.CurrentSession.Clone();
                    session.PlanGuides.Clear();
                    session.SourceFileName = FPGImportViewModel.Value.ImportPath;
                    session.ActionForExistingPG = (TActionForExistPGS)FPGTargetDBOperationViewModel.Value.SelectedActionOnExistPG;
                    if (FPGTargetDBOperationViewModel.Value.IsBackupPG)
                    {
                        session.BackupExistingPGs = FPGTargetDBOperationViewModel.Value.BackupPath;
                        // Saves the backup file's directory under the
                        // ManagePlanGuideLastBackupPath parameter.
                        string _filePath = System.IO.Path.GetDirectoryName(FPGTargetDBOperationViewModel.Value.BackupPath);
                        TConnectionManager.SetParameterValue(TParaBase.SSParameterKey.ManagePlanGuideLastBackupPath, _filePath);
                    }
                    else
                    {
                        // A null BackupExistingPGs marks that no backup is wanted.
                        session.BackupExistingPGs = null;
                    }
                    sessions.Add(session);

                    // Marquee progress is keyed by the session ID. EngineRequestHandle receives
                    // the Prompt, Return and EngineNotify messages, and GetXMLHandle builds the
                    // request payload.
                    var dataCmdStru = new ManagePlanGuideCommandStructure() { Command = ManagePlanGuideCommand.ImportPlanGuide, CommandData = sessions, IsDispatcher = true,
                        GetXML = GetXMLHandle, CommandProgress = FMainService.Value.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(session.ID)), EngineRequest = EngineRequestHandle };

                    if(FEngineService.ExecuteCommand !=null)
                        FEngineService.ExecuteCommand(dataCmdStru);
                    else
                        AnyJobInProcess = false;
                }
                else
                {
                    AnyJobInProcess = false;
                }
            }
            else
            {
                AnyJobInProcess = false;
            }
        }

        /// <summary>
        /// Weak listeners let the view models notify the controller without holding it alive. The
        /// target database view and result view are embedded in the import view, IsImported is
        /// reset, and both commands are bound.
        /// </summary>
        public void Initialize()
        {
            base.AddWeakEventListener(FPGImportViewModel.Value, FPGImportViewModel_PropChanged);
            base.AddWeakEventListener(FPGTargetDBOperationViewModel.Value, FPGTargetDBOperationViewModel_PropChanged);

            FPGTargetDBOperationViewModel.Value.BackupMessage = rcString.BackupMessage_Import;

            FPGImportViewModel.Value.IsImported = false;
            FPGImportViewModel.Value.TargetDBView = FPGTargetDBOperationViewModel.Value.View;

            FPGImportViewModel.Value.ImportCommand = FImportCommand;
            FPGImportViewModel.Value.OpenFileCommand = FOpenFileCommand;

            FPGOperationResultViewModel.Value.ActionType = rcString.Action_Imported;

            FPGImportViewModel.Value.ResultView = FPGOperationResultViewModel.Value.View; 
            FPGOperationResultViewModel.Value.Result = FCurrentOperationResult;
            
            // Writes the field directly, so no CanExecuteChanged is raised here.
            this.FAnyJobInProcess = false;
        }

        /// <summary>
        /// BackupPath and IsBackupPG are watched, since CanImportProc reads both.
        /// </summary>
        private void FPGTargetDBOperationViewModel_PropChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "BackupPath" || e.PropertyName == "IsBackupPG")
            {
                FImportCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// A new import path can enable or disable Import, so CanImportProc is re-evaluated.
        /// </summary>
        private void FPGImportViewModel_PropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ImportPath")
            {
                FImportCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Blocks until the modal dialog closes. The plan guide list is refreshed only if at least
        /// one engine reply was accepted while it was open.
        /// </summary>
        public void Run()
        {
            var aDialogSvr = FContainer.GetExport<IDialogService>();

            aDialogSvr.Value.ShowDialog(FShellSvr.Value.ShellView as IView, FPGImportViewModel.Value);
            if(FPGImportViewModel.Value.IsImported)
            {
                FDataSvr.Value.RefreshPlanGuide(FDataSvr.Value.CurrentSession);
            }
               
        }

        /// <summary>
        /// Listeners are removed while both view models still resolve. The import view model is
        /// then released, and the base releases the target database view model last.
        /// </summary>
        public override void Shutdown()
        {
            base.RemoveWeakEventListener(FPGImportViewModel.Value, FPGImportViewModel_PropChanged);
            base.RemoveWeakEventListener(FPGTargetDBOperationViewModel.Value, FPGTargetDBOperationViewModel_PropChanged);
            FContainer.ReleaseExport(FPGImportViewModel);
            FPGImportViewModel = null;
            base.Shutdown();
        }

        private void ShowWaitCursor()
        {
            var aSyncCursorSvr = FContainer.GetExportedValue<ISynchroniseCursorService>();
            aSyncCursorSvr.ShowWaitCursor(true);
        }

        private void HideWaitCursor()
        {
            var aSyncCursorSvr = FContainer.GetExportedValue<ISynchroniseCursorService>();
            aSyncCursorSvr.HideWaitCursor();
        }

        /// <summary>
        /// Shows the wait cursor while checking that the import path's directory part is valid.
        /// FileNotExists fails with no message, InvalidPath shows an error, InvalidFileName shows a
        /// warning, and any other result passes. The finally block hides the cursor on every exit,
        /// including exceptions.
        /// </summary>
        private bool ValidateImportPath()
        {
            try
            {
                string errorMessage = null;
                ShowWaitCursor();

                var aShellSvr = FContainer.GetExportedValue<IShellService>();
                var aFileHelper = FContainer.GetExportedValue<IFileHelper>();
                var aErrorMsg = FContainer.GetExportedValue<IShowMessageService>();

                var ret = aFileHelper.CheckDirectoryAndFileNameInvalid(FPGImportViewModel.Value.ImportPath, CheckDirectory.CheckDirectoryOnly, aShellSvr.ShellView, out errorMessage);
                
                if (ret == PathValidateResult.FileNotExists)
                {
                    HideWaitCursor();
                    return false;
                }

                switch (ret)
                {
                    case PathValidateResult.InvalidPath:
                        aErrorMsg.ShowError(aShellSvr.ShellView, "Error", errorMessage);
                        HideWaitCursor();
                        return false;
                    case PathValidateResult.InvalidFileName:
                        aErrorMsg.ShowWarning(aShellSvr.ShellView, "Warning", errorMessage);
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
        /// Always passes when backup is off. Otherwise it checks the backup path, and its directory
        /// must already exist; the results map to messages as in ValidateImportPath.
        /// </summary>
        private bool ValidateBackUpPath()
        {
            if (!FPGTargetDBOperationViewModel.Value.IsBackupPG)
                return true;

            try
            {
                string errorMessage = null;
                ShowWaitCursor();

                var aShellSvr = FContainer.GetExportedValue<IShellService>();
                var aFileHelper = FContainer.GetExportedValue<IFileHelper>();
                var aErrorMsg = FContainer.GetExportedValue<IShowMessageService>();

                var ret = aFileHelper.CheckDirectoryAndFileNameInvalid(FPGTargetDBOperationViewModel.Value.BackupPath, CheckDirectory.CheckDirectoryAndDirectoryMustExisted, aShellSvr.ShellView,
                                                                        out errorMessage);

                if (ret == PathValidateResult.FileNotExists)
                {
                    HideWaitCursor();
                    return false;
                }

                switch (ret)
                {
                    case PathValidateResult.InvalidPath:
                        aErrorMsg.ShowError(aShellSvr.ShellView, "Error", errorMessage);
                        HideWaitCursor();
                        return false;
                    case PathValidateResult.InvalidFileName:
                        aErrorMsg.ShowWarning(aShellSvr.ShellView, "Warning", errorMessage);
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
    }
}
