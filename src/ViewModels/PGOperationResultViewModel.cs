using System.ComponentModel.Composition;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    /// <summary>
    /// The PG operation result view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class PGOperationResultViewModel : ViewModel<IPGOperationResultView>
    {
        #region Const Values

        /// <summary>
        /// These strings must equal the property names; the two boolean properties use lambdas
        /// instead and are safe to rename.
        /// </summary>
        private const string C_Prop_ActionType = "ActionType";
        private const string C_Prop_Result = "Result";

        #endregion // Const Values

        #region Fields

        private string FActionType;
        private PGOparetionResultDataModel FResult;
        /// <summary>
        /// Both flags default to false until a caller sets them.
        /// </summary>
        private bool FIsActionSkiped;
        private bool FIsBackUpTextVisible;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="PGOperationResultViewModel"/>.
        /// </summary>
        /// <param name="aView">The <see cref="IPGOperationResultView"/>.</param>
        [ImportingConstructor]
        public PGOperationResultViewModel([NotNull] IPGOperationResultView aView)
            : base(aView)
        { }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the action tyep.
        /// </summary>
        /// <value>The action tyep.</value>
        public string ActionType
        {
            get { return FActionType; }
            set
            {
                // String comparison is by value, so an equal action name raises no change.
                if (FActionType != value)
                {
                    FActionType = value;
                    RaisePropertyChanged(C_Prop_ActionType);
                }
            }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public PGOparetionResultDataModel Result
        {
            get { return FResult; }
            set
            {
                // Results are compared by reference; changing fields inside the same result object
                // does not raise this notification.
                if (FResult != value)
                {
                    FResult = value;
                    RaisePropertyChanged(C_Prop_Result);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action skiped.
        /// </summary>
        /// <value><c>true</c> if this instance is action skiped; otherwise, <c>false</c>.</value>
        public bool IsActionSkiped
        {
            get { return FIsActionSkiped; }
            set
            {
                if (FIsActionSkiped != value)
                {
                    FIsActionSkiped = value;
                    // The lambda form checks the property name at compile time, unlike the string
                    // constants above.
                    RaisePropertyChanged(() => IsActionSkiped);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the backup text is visible.
        /// </summary>
        /// <value><c>true</c> if the backup text is visible; otherwise, <c>false</c>.</value>
        public bool IsBackUpTextVisible
        {
            get { return FIsBackUpTextVisible; }
            set
            {
                if (FIsBackUpTextVisible != value)
                {
                    FIsBackUpTextVisible = value;
                    RaisePropertyChanged(() => IsBackUpTextVisible);
                }
            }
        }
        
        #endregion //Properties
    }
}
