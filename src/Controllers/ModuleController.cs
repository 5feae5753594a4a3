using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Waf.Applications;

using Torritix.Tuning.Common.Applications.Tab;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.Common.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    /// <summary>
    /// The ModuleController for ManagePlanGuide Module.
    /// </summary>
    [Export(typeof(IModuleController)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class ModuleController : Controller, IModuleController
    {
        private const string C_ManagePlanGuideTooltip = "Manage Plan Guides";

        /// <summary>
        /// Critical critical parts which every part of the application has access to.
        /// </summary>
        private readonly CompositionContainer FContainer;

        /// <summary>
        /// The ManagePlanGuide Main Controller.
        /// </summary>
        private readonly ManagePlanGuideMainController FManagePlanGuideController;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aContainer">The composite container.</param>
        [ImportingConstructor]
        public ModuleController(CompositionContainer aContainer)
        {
            this.FContainer = aContainer;
            // The main controller is created with the module, so it registers for integration at
            // startup, even if the tab is never shown.
            this.FManagePlanGuideController = FContainer.GetExportedValue<ManagePlanGuideMainController>();
        }

        /// <summary>
        /// Initializing and Initialize process flow.
        /// </summary>
        public void Initialize()
        {
            ITabService tabService = FContainer.GetExportedValue<ITabService>();
            // 50 is the tab's ordering value. The same text is used for both header and tooltip.
            tabService.AddTabItem(C_ManagePlanGuideTooltip,
                                    new DTabShowAction(SelectedModule), UnSelectedModule,
                                    50,
                                    LabModules.PlanGuideManagement, true,
                                    C_ManagePlanGuideTooltip);
        }

        /// <summary>
        /// Run the initial process flow.
        /// </summary>
        private void SelectedModule(bool aIsFirstTime, object aTag)
        {
            if (aIsFirstTime)
            {
                // Initialize must come before Run, because Run relies on the view model and the
                // command delegate that Initialize sets.
                FManagePlanGuideController.Initialize();
            }

            FManagePlanGuideController.Run(aIsFirstTime);

            // The status bar is re-attached on every selection, because other tabs may have
            // replaced it.
            AttachStatusBar();
        }

        /// <summary>
        /// Attach Status Bar
        /// </summary>
        private void AttachStatusBar()
        {
            IShellService lShellService = FContainer.GetExportedValue<IShellService>();
            IManagePlanGuideMainService lManagePlanGuideMainService = FContainer.GetExportedValue<IManagePlanGuideMainService>();
            lShellService.ActivateStatusBarNotificationService(lManagePlanGuideMainService.StatusBarNotificationService);
        }

        /// <summary>
        /// Perform some process after unselected.
        /// </summary>
        private void UnSelectedModule()
        {
            // Nothing
        }

        /// <summary>
        /// Run the ManagePlanGuide Module.
        /// </summary>
        public void Run()
        {
            
        }

        /// <summary>
        /// Shut down the ManagePlanGuide module.
        /// </summary>
        public void Shutdown()
        {
            FManagePlanGuideController.Shutdown();
        }

        /// <summary>
        /// Notifies the module that the system is in the process of closing. i.e. After the
        /// CanClosing, but before Shutdown.
        /// </summary>
        public void Closing()
        {
        }

        /// <summary>
        /// Check if a plan guide session is still processing
        /// </summary>
        /// <returns></returns>
        public bool CanClosing()
        {
            // Each session is checked alone against CloseSession. The first session that refuses
            // stops the scan.
            bool lInprocess = false;
            IDataService lDataService = FContainer.GetExportedValue<IDataService>();
            if (lDataService != null)
            {
            
                foreach (var lPGSession in lDataService.PGSessions)
                {
                    var aCommand = ManagePlanGuideCommand.CloseSession;

                    var lSessionIDs = new System.Collections.Generic.List<string>();
                    lSessionIDs.Add(lPGSession.ID);

                    // A fresh service export is fetched for each session, so the check relies on
                    // state the services share.
                    if (!FContainer.GetExportedValue<ManagePlanGuideMainService>().IsActionAllowed(aCommand, lSessionIDs))
                    {
                        lInprocess = true;
                        break;
                    }
                }
            }

            if (lInprocess)
            {
                var lShellService = FContainer.GetExportedValue<IShellService>();
                var lShowMessageService = FContainer.GetExport<IShowMessageService>();
                // The user is only warned here; the return value is what stops the close.
                lShowMessageService.Value.ShowWarning(lShellService.ShellView, rcString.CheckConcurrentError_Head, rcString.ConcurrentCloseApplication);
            }

            return (!lInprocess);
        }
    }
}
