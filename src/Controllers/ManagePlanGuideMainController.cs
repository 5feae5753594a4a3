/*
 * Runs the plan guide management module: it puts the module's view into the shell, routes engine
 * commands, and answers requests from other modules. The constructor takes lazy handles to the
 * engine controller, the home, description and tab header controllers, and the data service, then
 * registers the controller for integration. Initialize must run before Run: it gives the view
 * model its main service, installs ExecuteCommandHandle on EngineControllerService so commands
 * reach the engine controller, and initializes the child controllers. The first Run picks the home
 * or description view from the session count and listens for CurrentSession changes. Shutdown
 * disposes and releases the engine first, then the view model, the child controllers and the data
 * service.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Waf.Applications;

using Torritix.Tuning.Common.Applications.Controllers;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Business.Integration;
using Torritix.Tuning.Common.Foundation.Utils;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.Common.Enumerations;
using Torritix.Tuning.SQLSvr.Applications.Common.Interfaces;
using Torritix.Tuning.Common.Applications.Tab;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    /// <summary>
    /// The Main Controller for the ManagePlanGuide Module.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    class ManagePlanGuideMainController : Controller, IIntegration
    {
        private const string C_Space = " ";

        /// <summary>
        /// Critical critical parts which every part of the application has access to.
        /// </summary>
        private readonly CompositionContainer FContainer;

        /// <summary>
        /// The shell service internally used by all other parts.
        /// </summary>
        private readonly Lazy<IShellService> FShellService;

        /// <summary>
        /// The Show Message Service for messagebox
        /// </summary>
        private readonly Lazy<IShowMessageService> FShowMessageService;

        /// <summary>
        /// The Engine controller.
        /// </summary>
        private Lazy<ManagePlanGuideEngineController> FEngineController = null;


        /// <summary>
        /// The Plan Guide List controller for the main functions.
        /// </summary>
        private Lazy<HomeController> FHomeController = null;

        /// <summary>
        /// The description controller.
        /// </summary>
        private Lazy<DescController> FDescController = null;

        /// <summary>
        /// The tab header controller.
        /// </summary>
        private Lazy<TabHeaderController> FTabHeaderController = null;

        /// <summary>
        /// The container for data
        /// </summary>
        private Lazy<IDataService> FDataService = null;

        /// <summary>
        /// View Model for ManagePlanGuide Main.
        /// </summary>
        [Import(typeof(ManagePlanGuideMainViewModel))]
        private Lazy<ManagePlanGuideMainViewModel> FManagePlanGuideMainViewModel = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aContainer">The composite container.</param>
        /// <param name="aShellService">A shell service</param>
        [ImportingConstructor]
        public ManagePlanGuideMainController(CompositionContainer aContainer, Lazy<IShellService> aShellService, Lazy<IDataService> aDataSvr)
        {
            FContainer = aContainer;
            FShellService = aShellService;

            FDataService = aDataSvr;

            // GetExport returns a Lazy, so no service or controller is built until its Value is
            // first read.
            FShowMessageService = aContainer.GetExport<IShowMessageService>();

            FEngineController = FContainer.GetExport<ManagePlanGuideEngineController>();
            FHomeController = FContainer.GetExport<HomeController>();
            FDescController = FContainer.GetExport<DescController>();
            FTabHeaderController = FContainer.GetExport<TabHeaderController>();

            // Registering in the constructor makes the controller available for integration as
            // soon as the container creates it, even before Initialize has run.
            IntegrationService.Instance.RegisterIntergration(this);
        }

        /// <summary>
        /// Only CurrentSession changes matter here, and the description view is shown only when
        /// there is neither a current session nor any session left. A null session with zero
        /// sessions runs DescController; a null session with two sessions does nothing.
        /// </summary>
        private void DataService_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentSession")
            {
                // Shutdown nulls FDataService after removing this listener, and this check stops a
                // late event from dereferencing the null field.
                if (FDataService == null)
                {
                    // the app is closing while something is still being performed.
                    return;
                }
                if (FDataService.Value.CurrentSession == null &&
                    FDataService.Value.PGSessions.Count <= 0)
                {
                    FDescController.Value.Run();
                }
            }
        }

        /// <summary>
        /// Initializing and Initialize process flow.
        /// </summary>
        public void Initialize()
        {
            // The main service must be set before Run shows the view model's View.
            FManagePlanGuideMainViewModel.Value.MainService = FContainer.GetExportedValue<IManagePlanGuideMainService>();

            EngineControllerService lEngineControllerService = FContainer.GetExportedValue<EngineControllerService>();
            // After this, commands sent through EngineControllerService reach the engine
            // controller through ExecuteCommandHandle; each Initialize call sets the handler
            // again.
            lEngineControllerService.ExecuteCommand = ExecuteCommandHandle;

            // Child controllers are initialized in the order tab header, description, home.
            FTabHeaderController.Value.Initialize();
            FDescController.Value.Initialize();
            FHomeController.Value.Initialize();
        }

        /// <summary>
        /// IsDispatcher picks the route. The dispatcher route always returns null because the
        /// result arrives later; the synchronous route returns the command's SendBackData.
        /// </summary>
        private object ExecuteCommandHandle(ManagePlanGuideCommandStructure aCommand)
        {
            if (aCommand.IsDispatcher)
            {
                return FEngineController.Value.ProcessUIRequest_Dispatcher(aCommand, aCommand.CommandData);
            }
            else
            {
                return FEngineController.Value.ProcessUIRequest(aCommand, aCommand.CommandData);
            }
        }

        /// <summary>
        /// Running the ManagePlanGuide Main functions.
        /// </summary>
        public void Run(bool aIsFirstTime)
        {
            // The content view is set on every Run, but the child controllers start and the
            // listener is added only on the first Run.
            FShellService.Value.ContentView = FManagePlanGuideMainViewModel.Value.View;
            if (aIsFirstTime)
            {
                FTabHeaderController.Value.Run();

                // A weak listener lets the data service raise events without keeping this
                // controller alive.
                this.AddWeakEventListener(FDataService.Value, DataService_PropertyChanged);
                // The starting view is the home list when any session exists, otherwise the
                // description.
                if (FDataService.Value.PGSessions.Count > 0)
                {
                    FHomeController.Value.Run();
                }
                else
                {
                    FDescController.Value.Run();
                }
            }
        }

        /// <summary>
        /// Shut down the ManagePlanGuide Main module.
        /// </summary>
        public void Shutdown()
        {
            // Release engine first, because engine has access application data
            FEngineController.Value.Dispose();
            // The export is released only after Dispose, and the field is nulled so later code
            // cannot reach the disposed engine.
            FContainer.ReleaseExport(FEngineController);
            FEngineController = null;

            FContainer.ReleaseExport(FManagePlanGuideMainViewModel);
            FManagePlanGuideMainViewModel = null;

            // Each child controller is shut down before its export is released and its field
            // nulled.
            FTabHeaderController.Value.Shutdown();
            FContainer.ReleaseExport(FTabHeaderController);
            FTabHeaderController = null;

            FHomeController.Value.Shutdown();
            FContainer.ReleaseExport(FHomeController);
            FHomeController = null;

            FDescController.Value.Shutdown();
            FContainer.ReleaseExport(FDescController);
            FDescController = null;

            // The listener is removed before the data service is released and set to null, the
            // state that the null check in the event handler allows for.
            this.RemoveWeakEventListener(FDataService.Value, DataService_PropertyChanged);
            FContainer.ReleaseExport(FDataService);
            FDataService = null;
        }

        #region IIntegration Members
        /// <summary>
        /// Returns true only for the ManagePlanGuides feature and the two workflow commands that
        /// IntegrateProcess acts on; every other value, of any type, returns false.
        /// </summary>
        public bool IsSupportedCommand(object aCommand)
        {
            if (aCommand is QAITFeature)
            {
                switch ((QAITFeature)aCommand)
                {
                    case QAITFeature.ManagePlanGuides:
                        return true;

                    default:
                        break;
                }
            }
            else if (aCommand is WorkflowControllerCommandType)
            {
                switch ((WorkflowControllerCommandType)aCommand)
                {
                    case WorkflowControllerCommandType.OpenPlanGuidesInManagementModule:
                    case WorkflowControllerCommandType.OpenInManagePlanGuide:
                        return true;

                    default:
                        break;
                }
            }

            return false;
        }

        public object IntegrateProcess(object aCommand, object aMessage)
        {
            if (aCommand is QAITFeature)
            {
                switch ((QAITFeature)aCommand)
                {
                    case QAITFeature.ManagePlanGuides:
                        // Selecting the plan guide tab module is all this feature request does.
                        ITabService tabService = FContainer.GetExportedValue<ITabService>();
                        tabService.PerformSelectTabModule(LabModules.PlanGuideManagement);
                        break;

                    default:
                        break;
                }
            }
            else if (aCommand is WorkflowControllerCommandType)
            {
                switch ((WorkflowControllerCommandType)aCommand)
                {
                    case WorkflowControllerCommandType.OpenPlanGuidesInManagementModule:
                        // The tab is selected first, whatever the message; if aMessage is not
                        // WFSOpenPGInMgrPGs, nothing else happens.
                        ITabService tabService = FContainer.GetExportedValue<ITabService>();
                        tabService.PerformSelectTabModule(LabModules.PlanGuideManagement);
                        if (aMessage is WFSOpenPGInMgrPGs)
                        {
                            WFSOpenPGInMgrPGs lData = (WFSOpenPGInMgrPGs)aMessage;
                            string lFilterString = string.Empty;
                            if (CollectionUtils.HasElement(lData.PlanGuideList))
                            {
                                foreach (string lPlanGuideName in lData.PlanGuideList)
                                {
                                    // Each name is followed by a space, so the list A, B gives the
                                    // filter "A B " with a trailing space; a list with no elements
                                    // leaves the filter empty.
                                    lFilterString += lPlanGuideName + " ";
                                }
                            }

                            // The filter is stored before the session is chosen, so it stays set
                            // even if the user later declines the database change.
                            FDataService.Value.FilterString = lFilterString;

                            // The session is matched by connection profile with Equals, and the
                            // first match wins.
                            PGSession lCurrentTabSession = FDataService.Value.PGSessions.FirstOrDefault(s => s.ConnectionProfile.Equals(lData.ConnectionProfile));
                            if (lCurrentTabSession != null)
                            {
                                // When the database differs and the user agrees, the existing
                                // session's tab is selected (so it becomes the current session)
                                // and its database changes; no second session is opened.
                                if (lData.SetDatabase != lCurrentTabSession.Database)
                                {
                                    IShellService lCurrentShell = FContainer.GetExportedValue<IShellService>();
                                    bool lIsContinue = FShowMessageService.Value.ShowYesNoQuestion(lCurrentShell.ShellView, "Confirmation", string.Format(rcString.Confirm_ChangeDatabase, lData.SetDatabase));
                                    if (lIsContinue)
                                    {
                                        TabHeaderService lTabHeaderService = FContainer.GetExportedValue<TabHeaderService>();
                                        // First throws when no tab's Tag equals the session's
                                        // profile, so each session must have a tab tagged with its
                                        // profile.
                                        lTabHeaderService.SelectedTabItem = lTabHeaderService.TabItems.First(t => lCurrentTabSession.ConnectionProfile.Equals(t.Tag));
                                        FTabHeaderController.Value.ChangeDatabase(lData.SetDatabase);
                                    }
                                    else
                                    {
                                        // Declining returns before the search panel opens, so
                                        // nothing else changes apart from the filter already
                                        // stored.
                                        return null;
                                    }
                                }
                                else
                                {
                                    // With the same database, the matched session is made current
                                    // and its plan guides are refreshed.
                                    FDataService.Value.CurrentSession = lCurrentTabSession;
                                    FDataService.Value.RefreshPlanGuide(lCurrentTabSession);
                                }
                            }
                            else
                            {
                                // When no session uses this profile, a new session is opened with
                                // the requested database.
                                FTabHeaderController.Value.NewSession(lData.ConnectionProfile, lData.SetDatabase);
                            }

                            // The search panel opens with the same filter string on every path
                            // that does not return early.
                            FHomeController.Value.ShowSearchPanel(lFilterString);
                        }
                        break;

                    case WorkflowControllerCommandType.OpenInManagePlanGuide:
                        // The engine controller runs the command synchronously; its result is
                        // discarded.
                        FEngineController.Value.ProcessUIRequest(aCommand, aMessage);
                        break;

                    default:
                        break;
                }
            }

            // Every path returns null, so callers get no result value from this method.
            return null;
        }

        #endregion
    }
}
