/*
 * Puts the description view into the main plan-guide content area: Run assigns the view of the
 * imported DescViewModel to IManagePlanGuideMainService.ContentView, creating the view model on
 * first access, and Shutdown releases it back to the container.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class DescController : Controller
	{
		private readonly CompositionContainer FContainer;
		private readonly System.Lazy<DescViewModel> FDescViewModel;

		[ImportingConstructor]
		public DescController(CompositionContainer aContainer, System.Lazy<DescViewModel> aDescModel)
		{
			FContainer = aContainer;
			FDescViewModel = aDescModel;

		}

		/// <summary>
		/// Empty, so construction alone prepares Run.
		/// </summary>
		public void Initialize()
		{
		}

		public void Run()
		{
			FContainer.GetExport<IManagePlanGuideMainService>().Value.ContentView = FDescViewModel.Value.View;
		}

		public void Shutdown()
		{
			FContainer.ReleaseExport<DescViewModel>(FDescViewModel);
		}
	}
}
