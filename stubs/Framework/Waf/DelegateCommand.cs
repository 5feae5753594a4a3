// Stand-in for the WPF Application Framework's (WAF) DelegateCommand: an ICommand built from delegates.
using System.Windows.Input;

namespace System.Waf.Applications
{
    /// <summary>
    /// A command that runs a delegate, optionally guarded by a CanExecute delegate.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        #region Fields

        private readonly Action<object> FExecute;
        private readonly Func<object, bool> FCanExecute;

        #endregion

        #region Ctor

        public DelegateCommand(Action aExecute)
            : this(aExecute, null)
        {
        }

        public DelegateCommand(Action aExecute, Func<bool> aCanExecute)
        {
            if (aExecute == null)
            {
                throw new ArgumentNullException("aExecute");
            }
            FExecute = p => aExecute();
            if (aCanExecute != null)
            {
                FCanExecute = p => aCanExecute();
            }
        }

        public DelegateCommand(Action<object> aExecute)
            : this(aExecute, null)
        {
        }

        public DelegateCommand(Action<object> aExecute, Func<object, bool> aCanExecute)
        {
            if (aExecute == null)
            {
                throw new ArgumentNullException("aExecute");
            }
            FExecute = aExecute;
            FCanExecute = aCanExecute;
        }

        #endregion

        #region ICommand

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// True when there is no CanExecute delegate, else what it returns.
        /// </summary>
        public bool CanExecute(object aParameter)
        {
            return FCanExecute == null || FCanExecute(aParameter);
        }

        /// <summary>
        /// Runs the command; like WAF, refuses (throws) when CanExecute is false.
        /// </summary>
        public void Execute(object aParameter)
        {
            if (!CanExecute(aParameter))
            {
                throw new InvalidOperationException("The command cannot be executed because CanExecute returned false.");
            }
            FExecute(aParameter);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells the bound controls to ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler lHandler = CanExecuteChanged;
            if (lHandler != null)
            {
                lHandler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
