using System.Windows.Input;
using Torritix.Tuning.Common.Applications.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using System.ComponentModel.Composition;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    /// <summary>
    /// The PG import view model.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class PGImportViewModel : DialogViewModelBase<IPGImportView>
    {
        #region Const Values

        /// <summary>
        /// The string constants must match the property names exactly; a mismatch leaves bindings
        /// stale without any error.
        /// </summary>
        private const string C_Prop_TargetDBView = "TargetDBView";
        private const string C_Prop_ResultView = "ResultView";
        private const string C_Prop_IsImported = "IsImported";
        /// <summary>
        /// ImportPath's name is public so other code can watch for changes to this one property.
        /// </summary>
        public const string C_Prop_ImportPath = "ImportPath";
        private const string C_Prop_OpenFileCommand = "OpenFileCommand";
        private const string C_Prop_ImportCommand = "ImportCommand";

        #endregion  

        #region Fields

        /// <summary>
        /// Typed as object so any child view can be placed here and shown by the dialog.
        /// </summary>
        private object FTargetDBView;
        private object FResultView;
        private bool FIsImported;
        private string FImportPath;
        private ICommand FOpenFileCommand;
        private ICommand FImportCommand;

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="PGImportViewModel"/>.
        /// </summary>
        /// <param name="aView">The <see cref="IPGImportView"/>.</param>
        [ImportingConstructor]
        public PGImportViewModel([NotNull] IPGImportView aView)
            : base(aView)
        { }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the target database view.
        /// </summary>
        /// <value>The target database view.</value>
        public object TargetDBView
        {
            get { return FTargetDBView; }
            set
            {
                // View objects are compared by reference, so only a new view instance triggers a
                // refresh.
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
        /// Gets or sets a value indicating whether this instance is imported.
        /// </summary>
        /// <value><c>true</c> if this instance is imported; otherwise, <c>false</c>.</value>
        public bool IsImported
        {
            get { return FIsImported; }
            set
            {
                // Notification fires only when the flag actually changes.
                if (FIsImported != value)
                {
                    FIsImported = value;
                    RaisePropertyChanged(C_Prop_IsImported);
                }
            }
        }

        ///<summary>
        ///Gets or sets the import path.
        ///</summary>
        ///<value>The import path.</value>
        public string ImportPath
        {
            get { return FImportPath; }
            set
            {
                // Equal paths are compared by value; re-entering the same path raises nothing.
                if (FImportPath != value)
                {
                    FImportPath = value;
                    RaisePropertyChanged(C_Prop_ImportPath);
                }
            }
        }

        /// <summary>
        /// Gets or sets the open xml file command.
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

        /// <summary>
        /// Gets or sets the import command.
        /// </summary>
        /// <value>The import command.</value>
        public ICommand ImportCommand
        {
            get { return FImportCommand; }
            set
            {
                if (FImportCommand != value)
                {
                    FImportCommand = value;
                    RaisePropertyChanged(C_Prop_ImportCommand);
                }
            }
        }

        #endregion //Properties
    }
}
