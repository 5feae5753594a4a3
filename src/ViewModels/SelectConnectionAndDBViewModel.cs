using System.ComponentModel.Composition;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.Common.Views;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    /// <summary>
    /// The children view model of <see cref="PGImportViewModel" />,<see cref="PGMigrateViewModel"/>.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class SelectConnectionAndDBViewModel : ViewModel<ISelectConnectionAndDBView>
    {

        #region Const Values

        /// <summary>
        /// SelectedProfile's name is public so other code can react when the profile changes.
        /// </summary>
        public const string C_Prop_SelectedProfile = "SelectedProfile";
        private const string C_Prop_SelectedDatabase = "SelectedDatabase";

        #endregion // Const Values

        #region Fields

        private string FSelectedProfile;
        private string FSelectedDatabase;

        #endregion // Fields

        #region Constructor

        ///<summary>
        ///Instantiates a new instance of <see cref="SelectConnectionAndDBViewModel"/>.
        ///</summary>
        ///<param name="aView">The <see cref="ISelectConnectionAndDBView"/>.</param>
        [ImportingConstructor]
        public SelectConnectionAndDBViewModel([NotNull] ISelectConnectionAndDBView aView)
            : base(aView)
        { }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        /// <value>The selected profile.</value>
        public string SelectedProfile
        {
            get { return FSelectedProfile; }
            set
            {
                // Raises only on a value change, so reselecting the same profile does not trigger
                // listeners.
                if (FSelectedProfile != value)
                {
                    FSelectedProfile = value;
                    RaisePropertyChanged(C_Prop_SelectedProfile);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected database.
        /// </summary>
        /// <value>The selected database.</value>
        public string SelectedDatabase
        {
            get { return FSelectedDatabase; }
            set
            {
                // Names are compared by value; an equal database name raises nothing.
                if (FSelectedDatabase != value)
                {
                    FSelectedDatabase = value;
                    RaisePropertyChanged(C_Prop_SelectedDatabase);
                }
            }
        }

        #endregion // Properties
    }
}
