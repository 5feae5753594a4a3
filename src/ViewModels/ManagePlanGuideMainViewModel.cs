/*
 * Serves as the view model for the main plan guide view and carries one bindable property, the
 * main service. That service is not injected by the constructor and stays null until a caller
 * assigns it. A new instance is created for each import.
 */
using System.ComponentModel.Composition;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
   /// <summary>
   /// The ManagePlanGuideMainView's ViewModel.
   /// </summary>
   [Export]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   internal class ManagePlanGuideMainViewModel : ViewModel<IManagePlanGuideMainView>
   {
      #region Fields

      IManagePlanGuideMainService FMainService;

      #endregion // Fields

      /// <summary>
      /// Initializes a new instance of the <see cref="ManagePlanGuideMainViewModel"/> class.
      /// </summary>
      /// <param name="aManagePlanGuideMainView">The <see cref="IManagePlanGuideMainView"/>.</param>
      [ImportingConstructor]
      public ManagePlanGuideMainViewModel([NotNull] IManagePlanGuideMainView aManagePlanGuideMainView)
         : base(aManagePlanGuideMainView)
      { }

      public IManagePlanGuideMainService MainService
      {
         get { return FMainService; }
         set
         {
            if (FMainService != value)
            {
               FMainService = value;
               // This uses the string overload of RaisePropertyChanged, so renaming the property
               // also requires changing this literal, or bindings stop receiving the notification.
               RaisePropertyChanged("MainService");
            }
         }
      }

   }
}
