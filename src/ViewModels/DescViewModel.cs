/*
 * Exposes one bindable command to its view, taken from the tab header service when the instance is
 * built, so the view can bind to the same new-tab command the service supplies. A new instance is
 * created for each import.
 */
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows.Input;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
   [Export]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   class DescViewModel : ViewModel<IDescView>
   {
      ICommand FNewSessionCommand;

      [ImportingConstructor]
      public DescViewModel(IDescView aDescView, ITabHeaderService aTabSvr)
        : base(aDescView)
      {
         NewSessionCommand = aTabSvr.NewTabCommand;
      }

      public ICommand NewSessionCommand
      {
         get { return FNewSessionCommand; }
         set
         {
            // This is a reference comparison, so assigning the same command again raises no change
            // notification.
            if (FNewSessionCommand != value)
            {
               FNewSessionCommand = value;
               RaisePropertyChanged(() => NewSessionCommand);
            }
         }
      }
   }
}
