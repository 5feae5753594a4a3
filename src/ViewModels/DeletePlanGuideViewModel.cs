/*
 * Dialog view model, built on DialogViewModelBase around the injected IDeletePlanGuideView, whose
 * bindable properties hold the dialog's state. That state covers the related plan guides, a backup
 * option with its default file name and command, whether OK is enabled, and the header text.
 * NonShared creation gives each import a fresh instance, so every dialog starts with IsBackUp true
 * and an empty related list.
 */
using Torritix.Tuning.Common.Applications.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System.Windows.Input;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class DeletePlanGuideViewModel : DialogViewModelBase<IDeletePlanGuideView>
    {
        #region field

        private ICommand FBackUpFileCommand;
        /// <summary>
        /// FIsViewBackUpPlanGuide and FIsOKEnable start false, and the strings and the command
        /// start null, until a caller sets them.
        /// </summary>
        private string FDefaultBackUpFullName;
        private bool FIsViewBackUpPlanGuide;
        private bool FIsOKEnable;
        private string FDeleteHeaderContent;
        /// <summary>
        /// Because the collection is created here, RelatedPlanGuides is non-null until a caller
        /// assigns null.
        /// </summary>
        private ObservableCollection<PlanGuide> FRelatedPlanGuides = new ObservableCollection<PlanGuide>();
        private bool FIsBackUp = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Passes the view to the base class; no other setup is done here.
        /// </summary>
        [ImportingConstructor]
        public DeletePlanGuideViewModel(IDeletePlanGuideView aDeletePlanGuideView)
            : base(aDeletePlanGuideView)
        {

        }
        #endregion

        #region properties

        public ICommand BackUpFileCommand
        {
            get { return FBackUpFileCommand; }
            set 
            {
                // An interface cannot define ==, so this is a reference check: reassigning the
                // same command instance raises nothing.
                if (FBackUpFileCommand != value)
                    {
                        FBackUpFileCommand = value;
                        RaisePropertyChanged(() => BackUpFileCommand);
                    }
            }
        }

        public string DefaultBackUpFullName
        {
            get { return FDefaultBackUpFullName; }
            set 
             {
                // String != compares contents, so assigning an equal string held in a different
                // instance raises no notification.
                if (FDefaultBackUpFullName != value)
                    {
                        FDefaultBackUpFullName = value;
                        RaisePropertyChanged(() => DefaultBackUpFullName);
                    }
             }
        }

        public bool IsViewBackUpPlanGuide
        {
            get { return FIsViewBackUpPlanGuide; }
            set 
            {
                if (FIsViewBackUpPlanGuide != value)
                    {
                        FIsViewBackUpPlanGuide = value;
                        RaisePropertyChanged(() => IsViewBackUpPlanGuide);
                    }
            }
        }

        public ObservableCollection<PlanGuide> RelatedPlanGuides
        {
            get { return FRelatedPlanGuides; }
            set
            {
                // This is a reference check: replacing the collection with another instance
                // notifies, while adding or removing items bypasses this setter and shows up only
                // through the collection's own change events.
                if (FRelatedPlanGuides != value)
                    {
                        FRelatedPlanGuides = value;
                        RaisePropertyChanged(() => RelatedPlanGuides);
                    }
            }
        }

        public bool IsBackUp
        {
            get { return FIsBackUp; }
            set
            {
                if (FIsBackUp != value)
                {
                    FIsBackUp = value;
                    RaisePropertyChanged(() => IsBackUp);
                }
            }
        }

        public bool IsOKEnable
        {
            get { return FIsOKEnable; }
            set
            {
                // The OK state notifies only on a real flip between true and false, as IsBackUp
                // and IsViewBackUpPlanGuide also do.
                if (FIsOKEnable != value)
                {
                    FIsOKEnable = value;
                    RaisePropertyChanged(() => IsOKEnable);
                }
            }
        }

        public string DeleteHeaderContent
        {
            get { return FDeleteHeaderContent; }
            set
            {
                if (FDeleteHeaderContent != value)
                    {
                        FDeleteHeaderContent = value;
                        RaisePropertyChanged(() => DeleteHeaderContent);
                    }
            }
        }
        #endregion
    }
}
