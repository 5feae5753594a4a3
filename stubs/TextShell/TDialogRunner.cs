// Stand-in for a modal WPF dialog window: shows a view model's properties (and its child views')
// as text and reads the person's lines until OK or cancel/close.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Torritix.Tuning.Common.Applications.DataModels;
using Torritix.Tuning.Common.Foundation;

namespace TextShell
{
    /// <summary>
    /// Runs one modal dialog. Lines: "Property=value" sets a property (dialog first, then its child
    /// views), a command property's name runs the command (refused when disabled), "ok" presses OK
    /// (refused while IsOkEnable / IsOKEnable is false; runs OpenCloseDataModel's input check and
    /// stays open when it fails), "cancel" / "close" close it (raising the view's Closing, which may
    /// keep it open), "show" shows it again, "wait" only lets the queued work run. Each line runs the
    /// queued engine work afterwards unless it ends with " &amp;"; then the changed lines are shown.
    /// </summary>
    public class TDialogRunner
    {
        #region Fields

        private readonly TTextShell FShell;
        private readonly object FViewModel;
        private readonly TTextView FView;
        private readonly string FTitle;
        private List<KeyValuePair<string, string>> FShown;

        #endregion

        #region Ctor

        public TDialogRunner(TTextShell aShell, object aViewModel, TTextView aView, string aTitle)
        {
            FShell = aShell;
            FViewModel = aViewModel;
            FView = aView;
            FTitle = aTitle;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Checks a "Property=value" line before it is set: returns why it is refused, or null.
        /// </summary>
        public Func<string, string, string> CheckSet { get; set; }

        /// <summary>
        /// Checks OK for a dialog without an OpenCloseDataModel: returns why it is refused, or null.
        /// </summary>
        public Func<string> CheckOk { get; set; }

        /// <summary>
        /// The dialog's open/close data model, when its view model has one.
        /// </summary>
        private DialogBaseDataModel OpenClose
        {
            get
            {
                PropertyInfo lProperty = FViewModel.GetType().GetProperty("OpenCloseDataModel", BindingFlags.Public | BindingFlags.Instance);
                return lProperty == null ? null : lProperty.GetValue(FViewModel, null) as DialogBaseDataModel;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the dialog and reads lines until it closes; true when closed with OK.
        /// </summary>
        public bool Run()
        {
            FShell.WriteLine("dialog: " + FTitle);
            ShowAll();
            while (true)
            {
                string lLine = FShell.ReadLine();
                if (lLine == null)
                {
                    FShell.RunQueuedWork();
                    Close(true);
                    FShell.WriteLine("dialog: " + FTitle + " closed (end of input)");
                    return false;
                }
                bool lRunQueued;
                lLine = TTextShell.SplitBackground(lLine, out lRunQueued);
                if (lLine.Length == 0 || lLine.StartsWith("#"))
                {
                    continue;
                }
                bool? lClosed = null;
                try
                {
                    lClosed = Perform(lLine);
                }
                catch (Exception lEx)
                {
                    FShell.WriteError(lEx);
                }
                if (lClosed.HasValue)
                {
                    FShell.WriteLine("dialog: " + FTitle + " closed (" + (lClosed.Value ? "ok" : "cancelled") + ")");
                    return lClosed.Value;
                }
                if (lRunQueued)
                {
                    FShell.RunQueuedWork();
                }
                ShowChanges();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Performs one line; returns true/false when the dialog closed with OK/cancel, else null.
        /// </summary>
        private bool? Perform(string aLine)
        {
            string lLower = aLine.ToLowerInvariant();
            if (lLower == "ok")
            {
                return Ok() ? (bool?)true : null;
            }
            if (lLower == "cancel" || lLower == "close")
            {
                return Close(false) ? (bool?)false : null;
            }
            if (lLower == "show")
            {
                ShowAll();
                return null;
            }
            if (lLower == "wait")
            {
                return null;
            }
            if (lLower == "help")
            {
                FShell.WriteLine("  dialog lines: Property=value, a [button] property's name, ok, cancel, close, show, wait");
                return null;
            }
            int lEquals = aLine.IndexOf('=');
            if (lEquals > 0)
            {
                string lName = aLine.Substring(0, lEquals).Trim();
                string lValue = aLine.Substring(lEquals + 1);
                string lRefusal = CheckSet != null ? CheckSet(lName, lValue) : null;
                if (lRefusal == null)
                {
                    lRefusal = TViewModelReflector.SetProperty(FViewModel, lName, lValue);
                }
                if (lRefusal != null)
                {
                    FShell.WriteLine("  refused: " + lRefusal);
                }
                return null;
            }
            object lOwner;
            PropertyInfo lProperty = TViewModelReflector.FindProperty(FViewModel, aLine, out lOwner);
            if (lProperty != null && typeof(ICommand).IsAssignableFrom(lProperty.PropertyType))
            {
                ICommand lCommand = lProperty.GetValue(lOwner, null) as ICommand;
                if (lCommand == null || !lCommand.CanExecute(null))
                {
                    FShell.WriteLine("  " + lProperty.Name + ": disabled");
                    return null;
                }
                lCommand.Execute(null);
                return null;
            }
            FShell.WriteLine("  unknown: " + aLine + " (help lists the dialog lines)");
            return null;
        }

        /// <summary>
        /// Presses OK; true when the dialog closed.
        /// </summary>
        private bool Ok()
        {
            bool? lEnabled = TViewModelReflector.GetBool(FViewModel, "IsOkEnable", "IsOKEnable");
            if (lEnabled == false)
            {
                FShell.WriteLine("  ok: disabled");
                return false;
            }
            DialogBaseDataModel lOpenClose = OpenClose;
            if (lOpenClose == null)
            {
                string lRefusal = CheckOk != null ? CheckOk() : null;
                if (lRefusal != null)
                {
                    FShell.WriteLine("  refused: " + lRefusal);
                    return false;
                }
                return !RaiseClosing();
            }
            List<UserMessage> lMessages;
            if (!lOpenClose.Accept(out lMessages))
            {
                FShell.WriteLine("  ok refused, the dialog stays open:");
                foreach (UserMessage lMessage in lMessages)
                {
                    FShell.WriteLine("  ! " + lMessage.Message);
                }
                return false;
            }
            if (RaiseClosing())
            {
                lOpenClose.WindowCloseResult = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the dialog as cancel / the window's close button (aForce: at the end of the input,
        /// even when Closing is cancelled); true when it closed.
        /// </summary>
        private bool Close(bool aForce)
        {
            if (RaiseClosing() && !aForce)
            {
                return false;
            }
            DialogBaseDataModel lOpenClose = OpenClose;
            if (lOpenClose != null)
            {
                lOpenClose.WindowCloseResult = false;
            }
            return true;
        }

        /// <summary>
        /// Raises the view's Closing where it has one; true when a handler cancelled it.
        /// </summary>
        private bool RaiseClosing()
        {
            TClosingView lView = FView as TClosingView;
            if (lView != null && lView.RaiseClosing())
            {
                FShell.WriteLine("  close cancelled, the dialog stays open");
                return true;
            }
            return false;
        }

        private void ShowAll()
        {
            FShown = TViewModelReflector.Describe(FViewModel);
            foreach (KeyValuePair<string, string> lLine in FShown)
            {
                FShell.WriteLine("  " + lLine.Value);
            }
        }

        /// <summary>
        /// Shows the lines that changed since they were last shown.
        /// </summary>
        private void ShowChanges()
        {
            List<KeyValuePair<string, string>> lNow = TViewModelReflector.Describe(FViewModel);
            Dictionary<string, string> lBefore = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> lLine in FShown)
            {
                lBefore[lLine.Key] = lLine.Value;
            }
            foreach (KeyValuePair<string, string> lLine in lNow)
            {
                string lOld;
                if (!lBefore.TryGetValue(lLine.Key, out lOld) || lOld != lLine.Value)
                {
                    FShell.WriteLine("  " + lLine.Value);
                }
            }
            FShown = lNow;
        }

        #endregion
    }
}
