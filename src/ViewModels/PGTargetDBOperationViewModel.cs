using System.Windows.Input;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using System.Waf.Applications;
using System.ComponentModel.Composition;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    /// <summary>
    /// The target database operation view model.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class PGTargetDBOperationViewModel : ViewModel<IPGTargetDBOperationView>
    {
        #region Const Values

        /// <summary>
        /// Constants must match the property names, or the bindings will not update.
        /// </summary>
        private const string C_Prop_SelectedActionOnExistPG = "SelectedActionOnExistPG";
        private const string C_Prop_IsBackupPG = "IsBackupPG";
        /// <summary>
        /// BackupPath's name is public so another component can react to changes to this property.
        /// </summary>
        public const string C_Prop_BackupPath = "BackupPath";
        private const string C_Prop_BackupMessage = "BackupMessage";
        private const string C_Prop_OpenFileCommand = "OpenFileCommand";

        #endregion // Const Values

        #region Fields

        /// <summary>
        /// Holds a selection index that starts at 0, so the first option is selected until a caller
        /// sets another.
        /// </summary>
        private int FSelectedActionOnExistPG;
        private bool FIsBackupPG;
        private string FBackupPath;
        private string FBackupMessage;
        private ICommand FOpenFileCommand;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="PGTargetDBOperationViewModel"/>.
        /// </summary>
        /// <param name="aView">The <see cref="IPGTargetDBOperationView"/>.</param>
        [ImportingConstructor]
        public PGTargetDBOperationViewModel([NotNull] IPGTargetDBOperationView aView)
            : base(aView)
        { }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the index of the selected action on exist PG.
        /// </summary>
        /// <value>The index of the selected action on exist PG.</value>
        public int SelectedActionOnExistPG
        {
            get { return FSelectedActionOnExistPG; }
            set
            {
                // Integer comparison means only a different index triggers notification.
                if (FSelectedActionOnExistPG != value)
                {
                    FSelectedActionOnExistPG = value;
                    RaisePropertyChanged(C_Prop_SelectedActionOnExistPG);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is backup PG.
        /// </summary>
        /// <value><c>true</c> if this instance is backup PG; otherwise, <c>false</c>.</value>
        public bool IsBackupPG
        {
            get { return FIsBackupPG; }
            set
            {
                if (FIsBackupPG != value)
                {
                    FIsBackupPG = value;
                    RaisePropertyChanged(C_Prop_IsBackupPG);
                }
            }
        }

        ///<summary>
        ///Gets or sets the backup path.
        ///</summary>
        ///<value>The backup path.</value>
        public string BackupPath
        {
            get { return FBackupPath; }
            set
            {
                // Paths compare by value; the same text set twice raises one notification.
                if (FBackupPath != value)
                {
                    FBackupPath = value;
                    RaisePropertyChanged(C_Prop_BackupPath);
                }
            }
        }

        /// <summary>
        /// Gets or sets the massage to tell user the backup xml is permitted or not.
        /// </summary>
        /// <value>The backup message.</value>
        public string BackupMessage
        {
            get { return FBackupMessage; }
            set
            {
                // Only a changed message text updates the view.
                if (FBackupMessage != value)
                {
                    FBackupMessage = value;
                    RaisePropertyChanged(C_Prop_BackupMessage);
                }
            }
        }

        /// <summary>
        /// Gets or sets a command to open backup xml file path.
        /// </summary>
        /// <value>The open file command.</value>
        public ICommand OpenFileCommand
        {
            get { return FOpenFileCommand; }
            set
            {
                if (FOpenFileCommand != value)
                {
                    FOpenFileCommand = value;
                    RaisePropertyChanged(C_Prop_OpenFileCommand);
                }
            }
        }

        #endregion // Properties
    }
}
