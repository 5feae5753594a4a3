using System;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.Common.Views;
using Torritix.Tuning.SQLSvr.Business.Common;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    /// <summary>
    /// The children view model of <see cref="HomeViewModel" />.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class SelectConnectionViewModel : ViewModel<ISelectConnectionView>
    {
        #region Const Values

        /// <summary>
        /// Constants must equal the property names; SelectedDatabase uses a lambda instead.
        /// </summary>
        private const string C_Prop_DisplayProfile = "DisplayProfile";
        private const string C_Prop_SelectedProfile = "SelectedProfile";

        #endregion // Const Values

        #region Fields

        private string FDisplayProfile;
        private string FSelectedProfile;
        /// <summary>
        /// SelectedDatabase has no name constant; its setter uses a lambda to raise its change.
        /// </summary>
        private string FSelectedDatabase;
        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets the display profile.
        /// </summary>
        /// <value>The display profile.</value>
        public string DisplayProfile
        {
            get { return FDisplayProfile; }
            set
            {
                // Text compares by value, so redisplaying the same profile stays quiet.
                if (FDisplayProfile != value)
                {
                    FDisplayProfile = value;
                    RaisePropertyChanged(C_Prop_DisplayProfile);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        /// <value>The selected profile.</value>
        public string SelectedProfile
        {
            get { return FSelectedProfile; }
            set
            {
                // Only a different profile string raises a change.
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
                if (FSelectedDatabase != value)
                {
                    FSelectedDatabase = value;
                    RaisePropertyChanged(() => SelectedDatabase);
                }
            }
        }

        /// <summary>
        /// Opens the view as a modal dialog.
        /// </summary>
        /// <param name="aOwner">The view will open modal.</param>
        /// <param name="aLabModule">The lab module.</param>
        /// <param name="aFunc">The callback function.</param>
        /// <returns>System.Boolean.</returns>
        public bool ShowDialog(object aOwner, LabModules aLabModule, Func<String, Boolean> aFunc)
        {
            // Passes the owner, module and callback straight to the view and returns the view's
            // result unchanged.
            return ViewCore.ShowDialog(aOwner, aLabModule, aFunc);
        }
        #endregion // Properties

        #region Constructor

        ///<summary>
        ///Instantiates a new instance of <see cref="SelectConnectionViewModel"/>.
        ///</summary>
        ///<param name="aView">The <see cref="ISelectConnectionView"/>.</param>
        [ImportingConstructor]
        public SelectConnectionViewModel([NotNull] ISelectConnectionView aView)
            : base(aView)
        { }

        #endregion // Constructor
    }
}
