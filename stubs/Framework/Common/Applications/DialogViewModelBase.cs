// Stand-in for the suite framework's dialog view model base and its open/close data model.
using System.Collections.Generic;
using System.ComponentModel;
using System.Waf.Applications;
using Torritix.Tuning.Common.Applications.DataModels;
using Torritix.Tuning.Common.Foundation;

namespace Torritix.Tuning.Common.Applications.DataModels
{
    /// <summary>
    /// The open/close state of a dialog: the input check OK runs, the result it closed with, and
    /// the closing request its window raises.
    /// </summary>
    public class DialogBaseDataModel : DataModel
    {
        /// <summary>
        /// Checks the dialog's input when OK is pressed; false (with messages) keeps it open.
        /// </summary>
        public delegate bool EvaluateInput(out List<UserMessage> aMessages);

        #region Fields

        private const string C_Prop_WindowCloseResult = "WindowCloseResult";
        private EvaluateInput FEvaluateInputData;
        private bool? FWindowCloseResult;

        #endregion

        #region Properties

        /// <summary>
        /// The input check OK runs; none means OK always closes.
        /// </summary>
        public EvaluateInput EvaluateInputData
        {
            get { return FEvaluateInputData; }
            set { FEvaluateInputData = value; }
        }

        /// <summary>
        /// True when the dialog was closed with OK, false when cancelled, null while open.
        /// </summary>
        public bool? WindowCloseResult
        {
            get { return FWindowCloseResult; }
            set
            {
                if (FWindowCloseResult != value)
                {
                    FWindowCloseResult = value;
                    RaisePropertyChanged(C_Prop_WindowCloseResult);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the dialog's window asks to close; a handler sets Cancel to keep it open.
        /// </summary>
        public event CancelEventHandler RequestClosing;

        #endregion

        #region Methods

        /// <summary>
        /// Raises RequestClosing with the window's closing arguments.
        /// </summary>
        public void OnCoreRaiseRequestClosing(CancelEventArgs e)
        {
            CancelEventHandler lHandler = RequestClosing;
            if (lHandler != null)
            {
                lHandler(this, e);
            }
        }

        /// <summary>
        /// What OK does: runs EvaluateInputData; when it passes, sets WindowCloseResult to true and
        /// returns true (the dialog closes), else returns false with the check's messages.
        /// </summary>
        public bool Accept(out List<UserMessage> aMessages)
        {
            aMessages = null;
            if (FEvaluateInputData != null && !FEvaluateInputData(out aMessages))
            {
                if (aMessages == null)
                {
                    aMessages = new List<UserMessage>();
                }
                return false;
            }
            if (aMessages == null)
            {
                aMessages = new List<UserMessage>();
            }
            WindowCloseResult = true;
            return true;
        }

        #endregion
    }
}

namespace Torritix.Tuning.Common.Applications.ViewModels
{
    /// <summary>
    /// Base class of dialog view models: a view model with an OpenCloseDataModel.
    /// </summary>
    public abstract class DialogViewModelBase<TView> : ViewModel<TView> where TView : IView
    {
        #region Fields

        private readonly DialogBaseDataModel FOpenCloseDataModel;

        #endregion

        protected DialogViewModelBase(TView aView)
            : base(aView)
        {
            FOpenCloseDataModel = new DialogBaseDataModel();
        }

        /// <summary>
        /// The dialog's open/close state.
        /// </summary>
        public DialogBaseDataModel OpenCloseDataModel
        {
            get { return FOpenCloseDataModel; }
        }
    }
}
