using System.Windows.Input;
using Torritix.Tuning.Common.Applications.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using System.ComponentModel.Composition;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    /// <summary>
    /// The PG migrate view model.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class PGMigrateViewModel : DialogViewModelBase<IPGMigrateView>
    {
        #region Const Values

        /// <summary>
        /// Each constant has to match its property name, or the change notification will not reach
        /// the binding.
        /// </summary>
        private const string C_Prop_SelectConnAndDBView = "SelectConnAndDBView";
        private const string C_Prop_TargetDBView = "TargetDBView";
        private const string C_Prop_ResultView = "ResultView";
        private const string C_Prop_IsMigrated = "IsMigrated";
        private const string C_Prop_MigrateCommand = "MigrateCommand";

        #endregion

        #region Fields

        /// <summary>
        /// These view slots hold child views by reference and start null until a caller fills them.
        /// </summary>
        private object FSelectConnAndDBView;
        private object FTargetDBView;
        private object FResultView;
        private bool FIsMigrated;
        private ICommand FMigrateCommand;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="PGMigrateViewModel"/>.
        /// </summary>
        /// <param name="aView">The <see cref="IPGMigrateView"/>.</param>
        [ImportingConstructor]
        public PGMigrateViewModel([NotNull] IPGMigrateView aView)
            : base(aView)
        { }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the select conn and Database view.
        /// </summary>
        /// <value>The select conn and database view.</value>
        public object SelectConnAndDBView
        {
            get { return FSelectConnAndDBView; }
            set
            {
                // A change is raised only when a different view object is assigned.
                if (FSelectConnAndDBView != value)
                {
                    FSelectConnAndDBView = value;
                    RaisePropertyChanged(C_Prop_SelectConnAndDBView);
                }
            }
        }

        /// <summary>
        /// Gets or sets the target database view.
        /// </summary>
        /// <value>The target database view.</value>
        public object TargetDBView
        {
            get { return FTargetDBView; }
            set
            {
                if (FTargetDBView != value)
                {
                    FTargetDBView = value;
                    RaisePropertyChanged(C_Prop_TargetDBView);
                }
            }
        }

        /// <summary>
        /// Gets or sets the result view.
        /// </summary>
        /// <value>The result view.</value>
        public object ResultView
        {
            get { return FResultView; }
            set
            {
                if (FResultView != value)
                {
                    FResultView = value;
                    RaisePropertyChanged(C_Prop_ResultView);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is migrated.
        /// </summary>
        /// <value><c>true</c> if this instance is migrated; otherwise, <c>false</c>.</value>
        public bool IsMigrated
        {
            get { return FIsMigrated; }
            set
            {
                // Raises only on a real state change, so repeated sets to the same value are
                // quiet.
                if (FIsMigrated != value)
                {
                    FIsMigrated = value;
                    RaisePropertyChanged(C_Prop_IsMigrated);
                }
            }
        }

        /// <summary>
        /// Gets or sets the migrate command.
        /// </summary>
        /// <value>The migrate command.</value>
        public ICommand MigrateCommand
        {
            get { return FMigrateCommand; }
            set
            {
                // A new command instance rebinds the button; assigning the same instance does
                // nothing.
                if (FMigrateCommand != value)
                {
                    FMigrateCommand = value;
                    RaisePropertyChanged(C_Prop_MigrateCommand);
                }
            }
        }

        #endregion //Properties
    }
}
