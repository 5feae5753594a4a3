/*
 * Runs a modal connection-picker dialog and keeps the chosen connection profile, database and
 * display profile for the caller. Run gets a fresh SelectConnectionViewModel from the container
 * and shows it over the shell view, passing the data service's CheckIsSameSessionExist as a
 * delegate. It copies the three values only when the dialog returns true, and it releases the view
 * model whether or not the dialog succeeds. Initialize and Shutdown do nothing, so Run can be
 * called right after the controller is created.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Torritix.Tuning.SQLSvr.Applications.Common.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.Common.Applications.Tab;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.Common.Foundation.Utils;
using Torritix.Tuning.SQLSvr.Applications.Common;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
	/// <summary>
	/// NonShared gives every GetExport its own controller, so the selected values belong to one
	/// caller; TabHeaderController.NewSession reads them and then releases the export.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class SelectConntionController : Controller
	{
		private readonly CompositionContainer FContainer;
		private string FSelectedProfile;
	    private string FSelectedDatabase;	    
	    private string FDisplayProfile;

		public string SelectedDatabase
		{
		    get { return FSelectedDatabase; }
		    set { FSelectedDatabase = value; }
		}

		public string SelectedProfile
		{
		    get { return FSelectedProfile; }
		    set { FSelectedProfile = value; }
		}

	    /// <summary>
	    /// Has no setter; it is filled only by a confirmed Run and stays null before that.
	    /// </summary>
	    public string DisplayProfile
		{
		    get { return FDisplayProfile; }
		}

	    [ImportingConstructor]
		public SelectConntionController(CompositionContainer aContainer)
		{
			FContainer = aContainer;
		}


		public void Initialize()
		{
		}

		/// <summary>
		/// Returns true only when the dialog is confirmed. On cancel the fields keep whatever an
		/// earlier Run stored.
		/// </summary>
		public bool Run()
        {
            bool rs = false;
            // Taken as a Lazy export rather than a value so the same handle can be passed to
            // ReleaseExport in the finally block.
            var selectConnectionViewModel = FContainer.GetExport<SelectConnectionViewModel>();
            try
            {
                var shellService = FContainer.GetExportedValue<IShellService>();
			    // CheckIsSameSessionExist is passed as a method group, not called here, so the
			    // dialog decides when to invoke it.
			    if (selectConnectionViewModel.Value.ShowDialog(shellService.ShellView, LabModules.ManagePlanGuide, FContainer.GetExport<IDataService>().Value.CheckIsSameSessionExist))
			    {
			        FSelectedProfile = selectConnectionViewModel.Value.SelectedProfile;
			        FSelectedDatabase = selectConnectionViewModel.Value.SelectedDatabase;
			        FDisplayProfile = selectConnectionViewModel.Value.DisplayProfile;
			        rs = true;					
			    }
			    else
			    {
			        rs = false;
			    }
            }
            finally
            {
                // Runs even if ShowDialog throws, so the NonShared view model is always released.
                FContainer.ReleaseExport(selectConnectionViewModel);		    
            }
			return rs;
		}

		public void Shutdown()
		{
		}
	}
}
