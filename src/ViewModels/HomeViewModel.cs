/*
 * Holds the bindable state of the home view: caption strings, the plan guide info list, command
 * collections and the data service. Each setter raises a change notification only when a different
 * value or reference is assigned. Replacing a whole collection therefore refreshes bindings, while
 * items added to an existing ObservableCollection are reported by the collection itself. The view
 * and the data service are imported, and a new instance is created for each import.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using Torritix.Tuning.Common.Applications.DataModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
   [Export]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   class HomeViewModel : ViewModel<IHomeView>
   {
      #region Fields

      ObservableCollection<BaseUIDataModel> FCommands;
      IDataService FDataService;

      string FQueryTextCaption;
      string FPlanGuideDetailCaption;
      ObservableCollection<PlanGuideInfoDataModel> FPlanGuideInfoList;
      /// <summary>
      /// SendToOptimizeDataModel and its popup counterpart are independent collections, and both
      /// stay null until a caller assigns them.
      /// </summary>
      ObservableCollection<BaseUIDataModel> FSendToOptimizeDataModel;
      ObservableCollection<BaseUIDataModel> FSendToOptimizePopupDataModel;

      #endregion // Fields

      [ImportingConstructor]
      public HomeViewModel([NotNull] IHomeView aHomeView, IDataService aDataService)
         : base(aHomeView)
      {
         // Commands starts as an empty collection so bindings see a list instead of null; the
         // other collections stay null until assigned.
         FCommands = new ObservableCollection<BaseUIDataModel>();
#pragma warning disable 612,618
         // disable obsolete warning
         DataService = aDataService;
#pragma warning restore 612,618
      }


      public ObservableCollection<BaseUIDataModel> Commands
      {
         get { return FCommands; }
         set
         {
            if (FCommands != value)
            {
               FCommands = value;
               RaisePropertyChanged(() => Commands);
            }
         }
      }

      public IDataService DataService
      {
         get { return FDataService; }
         set
         {
            if (FDataService != value)
            {
               FDataService = value;
               RaisePropertyChanged(() => DataService);
            }
         }
      }

      public string QueryTextCaption
      {
         get { return FQueryTextCaption; }
         set
         {
            // Strings compare by value here, so assigning an equal caption raises no notification.
            if (FQueryTextCaption != value)
            {
               FQueryTextCaption = value;
               RaisePropertyChanged(() => QueryTextCaption);
            }
         }
      }

      public string PlanGuideDetailCaption
      {
         get { return FPlanGuideDetailCaption; }
         set
         {
            if (FPlanGuideDetailCaption != value)
            {
               FPlanGuideDetailCaption = value;
               RaisePropertyChanged(() => PlanGuideDetailCaption);
            }
         }
      }

      public ObservableCollection<PlanGuideInfoDataModel> PlanGuideInfoList
      {
         get { return FPlanGuideInfoList; }
         set
         {
            // This is a reference comparison, so re-assigning the current list after changing its
            // items does not pass the check.
            if (FPlanGuideInfoList != value)
            {
               FPlanGuideInfoList = value;
               // The explicit type argument names the property type for the expression-based
               // overload; the other setters let the compiler infer it.
               RaisePropertyChanged<ObservableCollection<PlanGuideInfoDataModel>>(() => PlanGuideInfoList);
            }
         }
      }

      public ObservableCollection<BaseUIDataModel> SendToOptimizeDataModel
      {
         get { return FSendToOptimizeDataModel; }
         set
         {
            if (FSendToOptimizeDataModel != value)
            {
               FSendToOptimizeDataModel = value;
               RaisePropertyChanged(() => SendToOptimizeDataModel);
            }
         }
      }

      public ObservableCollection<BaseUIDataModel> SendToOptimizePopupDataModel
      {
         get { return FSendToOptimizePopupDataModel; }
         set
         {
            if (FSendToOptimizePopupDataModel != value)
            {
               FSendToOptimizePopupDataModel = value;
               RaisePropertyChanged(() => SendToOptimizePopupDataModel);
            }
         }
      }
   }

}
