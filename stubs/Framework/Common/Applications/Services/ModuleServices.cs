// Stand-in for the suite framework's module service base (status bar and concurrency rules) and the
// UI-thread synchronization service interface (implemented by the shell).
using System;
using System.Collections.Generic;
using System.Waf.Foundation;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Business.Concurrent;
using Torritix.Tuning.Common.Business.StatusBar;

namespace Torritix.Tuning.Common.Applications.Services
{
    /// <summary>
    /// Runs work on the UI thread (implemented by the shell).
    /// </summary>
    public interface ISynchronizationService
    {
        /// <summary>True when the caller is on the UI thread (the text shell runs everything on one thread: always true).</summary>
        bool CheckAccess();

        /// <summary>Runs aAction on the UI thread and returns when it has run.</summary>
        void Invoke(Action aAction);
    }

    /// <summary>
    /// Base of a module's main service: its status bar and its concurrency rules and records.
    /// </summary>
    public abstract class BaseModuleService : Model, IModuleService
    {
        #region Fields

        private const string C_Prop_CurrentConcurrentAction = "CurrentConcurrentAction";
        private const string C_Prop_StatusBarNotificationService = "StatusBarNotificationService";

        /// <summary>
        /// The rules AddConcurrentRules adds and the record of what runs on which key.
        /// </summary>
        protected readonly TConcurrentProcessor FConcurrentProcessor;

        private IStatusBarNotificationService FStatusBarNotificationService;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates the rule store and calls AddConcurrentRules once.
        /// </summary>
        protected BaseModuleService()
        {
            FConcurrentProcessor = new TConcurrentProcessor();
            AddConcurrentRules();
        }

        #endregion

        #region Properties

        public IStatusBarNotificationService StatusBarNotificationService
        {
            get { return FStatusBarNotificationService; }
            protected set
            {
                if (FStatusBarNotificationService != value)
                {
                    FStatusBarNotificationService = value;
                    RaisePropertyChanged(C_Prop_StatusBarNotificationService);
                }
            }
        }

        #endregion

        #region Concurrency

        /// <summary>
        /// Adds the module's rules to FConcurrentProcessor; called once, by the constructor.
        /// </summary>
        protected abstract void AddConcurrentRules();

        /// <summary>
        /// Records that aProcessing runs on aKeys; raises PropertyChanged("CurrentConcurrentAction").
        /// </summary>
        public void ConcurrentAdd(IEnumerable<string> aKeys, object aProcessing)
        {
            FConcurrentProcessor.Add(aKeys, aProcessing);
            RaisePropertyChanged(C_Prop_CurrentConcurrentAction);
        }

        /// <summary>
        /// Records that aProcessing no longer runs on aKeys; raises PropertyChanged("CurrentConcurrentAction").
        /// </summary>
        public void ConcurrentRemove(IEnumerable<string> aKeys, object aProcessing)
        {
            FConcurrentProcessor.Remove(aKeys, aProcessing);
            RaisePropertyChanged(C_Prop_CurrentConcurrentAction);
        }

        /// <summary>
        /// NotAllowedPassThrough when something in aAction's rule runs on one of aKeys, else AllowPassThrough.
        /// </summary>
        public ConcurrentSearchingRtn Concurrent(IEnumerable<string> aKeys, object aAction, ConcurrentAction aMode)
        {
            return FConcurrentProcessor.Search(aKeys, aAction, aMode);
        }

        #endregion
    }
}
