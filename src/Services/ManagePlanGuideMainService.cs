/*
 * Shared service that holds the module's tab and content views and decides whether a plan-guide
 * command may start while other processing is under way. AddConcurrentRules overrides the
 * BaseModuleService hook and registers one rule per Processing action with FConcurrentProcessor,
 * each pairing the action with its own list of Processing keys. IsActionAllowed maps an incoming
 * ManagePlanGuideCommand to the Processing value of the same name. It then asks the inherited
 * Concurrent method about that value against the caller's key list, and turns the two not-allowed
 * results into false. The view properties raise change notifications only when the stored
 * reference actually changes.
 */
using System.ComponentModel.Composition;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.Common.Applications.Services;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.Common.Business.Concurrent;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services
{
    /// <summary>
    /// The class is exported under IManagePlanGuideMainService and under its own type. With the
    /// Shared policy, every importer of either contract in a container gets the same single
    /// instance.
    /// </summary>
    [Export(typeof(IManagePlanGuideMainService))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class ManagePlanGuideMainService : BaseModuleService, IManagePlanGuideMainService
    {
        #region Fields

        /// <summary>
        /// These property names are passed to RaisePropertyChanged and must stay equal to TabView
        /// and ContentView, since listeners match on the string.
        /// </summary>
        private const string C_Prop_TabView = "TabView";
        private const string C_Prop_ContentView = "ContentView";
        /// <summary>
        /// The backing fields are typed as object, so any view instance can be stored; both stay
        /// null until set.
        /// </summary>
        private object FTabView;
        private object FContentView;

        #endregion

        #region Ctor

        /// <summary>
        /// Stores the injected status bar service in the inherited StatusBarNotificationService
        /// property; MEF calls this constructor when it creates the shared instance.
        /// </summary>
        [ImportingConstructor]
        public ManagePlanGuideMainService(IStatusBarNotificationService aStatusBarNotificationService)
        {
            StatusBarNotificationService = aStatusBarNotificationService;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Anyone can read this property, but its setter is internal, so only code in this assembly
        /// can swap the tab view.
        /// </summary>
        public object TabView
        {
            get
            {
                return FTabView;
            }

            internal set
            {
                // On object, != is a reference comparison: assigning the same instance again
                // raises no PropertyChanged, while a different instance that is equal by value
                // still does.
                if (FTabView != value)
                {
                    FTabView = value;
                    RaisePropertyChanged(C_Prop_TabView);
                }
            }
        }

        /// <summary>
        /// Same change-only notification as TabView, but this setter is public, so any caller can
        /// replace the content view.
        /// </summary>
        public object ContentView
        {
            get
            {
                return FContentView;
            }

            set
            {
                if (FContentView != value)
                {
                    FContentView = value;
                    RaisePropertyChanged(C_Prop_ContentView);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each block below sets vAction, fills vKeys and passes both to AddConcurrentRule, with
        /// null as the second argument. Seven actions share the same eleven keys: Refresh, the four
        /// Compare actions, DeletePlanGuide and ConnectServer. The three Sort actions use nine of
        /// those keys. The remaining rules use shorter, individual lists.
        /// </summary>
        protected override void AddConcurrentRules()
        {
            // vActionBlocked stays empty for every rule registered here; only vKeys and vAction
            // differ from rule to rule.
            var vKeys = new System.Collections.Generic.List<object>();
            var vActionBlocked = new System.Collections.Generic.List<object>();
            // Initialize gets one of the two shortest lists: just ConnectServer and
            // DeletePlanGuide.
            var vAction = Processing.Initialize;

            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);

            // Later blocks build new lists instead of clearing these, so nothing done after this
            // call changes the lists it received.
            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // Refresh lists itself among its keys, as do all the other actions that use the
            // eleven-key list.
            vAction = Processing.Refresh;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // CompareAll, the other Compare rules, DeletePlanGuide and ConnectServer repeat the
            // Refresh list key for key. A change meant for all of them must be made in each block
            // separately.
            vAction = Processing.CompareAll;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Sort by Not Matched
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            vAction = Processing.CompareMissing;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Sort by Extraneous
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            vAction = Processing.CompareExtraneous;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Sort by Changed
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            vAction = Processing.CompareChanged;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            vAction = Processing.DeletePlanGuide;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Sort by SQL Text
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // The three sort rules drop BackUpPlanGuides and CompareChanged from the eleven-key
            // list, so neither appears among a sort action's keys.
            vAction = Processing.SortSQLText;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Sort by PlanGuideName
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            vAction = Processing.SortPlanGuideName;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Sort by SQL Handle
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            vAction = Processing.SortSQLHandle;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            //Connect server
            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // ConnectServer uses the full eleven-key list, including itself, whereas Initialize
            // and DeleteSelectPlanGuides list ConnectServer only as a key.
            vAction = Processing.ConnectServer;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.BackUpPlanGuides);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // SelectPlanGuide carries only four keys, Refresh and the three sorts, and unlike most
            // rules it does not list itself.
            vAction = Processing.SelectPlanGuide;

            vKeys.Add(Processing.Refresh);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // ViewPlanGuide leaves out Refresh, ConnectServer and BackUpPlanGuides but lists
            // itself, giving nine keys.
            vAction = Processing.ViewPlanGuide;

            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.ViewPlanGuide);

            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // DeleteSelectPlanGuides, like Initialize, registers only ConnectServer and
            // DeletePlanGuide.
            vAction = Processing.DeleteSelectPlanGuides;

            vKeys.Add(Processing.ConnectServer);
            vKeys.Add(Processing.DeletePlanGuide);
            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);

            vKeys = new System.Collections.Generic.List<object>();
            vActionBlocked = new System.Collections.Generic.List<object>();
            // DeleteOrphanStatements has nine keys: it includes BackUpPlanGuides but not Refresh,
            // ConnectServer or itself.
            vAction = Processing.DeleteOrphanStatements;

            vKeys.Add(Processing.DeletePlanGuide);
            vKeys.Add(Processing.CompareAll);
            vKeys.Add(Processing.CompareMissing);
            vKeys.Add(Processing.CompareChanged);
            vKeys.Add(Processing.CompareExtraneous);
            vKeys.Add(Processing.SortPlanGuideName);
            vKeys.Add(Processing.SortSQLHandle);
            vKeys.Add(Processing.SortSQLText);
            vKeys.Add(Processing.BackUpPlanGuides);

            // BackUpPlanGuides appears only as a key; no rule in this method is registered with it
            // as the action.
            FConcurrentProcessor.AddConcurrentRule(vAction, null, vKeys, vActionBlocked);
        }

        /// <summary>
        /// Returns whether the command in aActionWantToPerform may run given the caller's Keys. An
        /// empty list short-circuits to true; otherwise the verdict comes from the inherited
        /// Concurrent call. For example, with SelectPlanGuide and one key, Concurrent(Keys,
        /// Processing.SelectPlanGuide, ConcurrentAction.PassThrough) runs, and a
        /// NotAllowedPassThrough reply makes this method return false.
        /// </summary>
        public bool IsActionAllowed(object aActionWantToPerform, System.Collections.Generic.List<string> Keys)
        {
            // This starting value is not one of the two results tested at the end, so it leads to
            // true.
            ConcurrentSearchingRtn vResult = ConcurrentSearchingRtn.AllowPassThrough;

            // The check runs before the cast, so with an empty list any argument returns true,
            // even one of another type. Keys itself must not be null, because Count is read first.
            if (Keys.Count <= 0)
            {
                return true;
            }

            // This is an unboxing cast: once Keys is non-empty, aActionWantToPerform has to hold a
            // ManagePlanGuideCommand. Otherwise InvalidCastException is thrown, or
            // NullReferenceException if the argument is null.
            var vAction = (ManagePlanGuideCommand)aActionWantToPerform;

            // Commands without a case here, such as the enable, disable and validate buttons, keep
            // the AllowPassThrough default and are always allowed by this method.
            switch (vAction)
            {
                // Each case passes the Processing value of the same name together with
                // ConcurrentAction.PassThrough. A new command needs a matching case here and a
                // rule for that Processing value in AddConcurrentRules.
                case ManagePlanGuideCommand.Refresh:
                    vResult = Concurrent(Keys, Processing.Refresh, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.ConnectServer:
                    vResult = Concurrent(Keys, Processing.ConnectServer, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.CompareAll:
                    vResult = Concurrent(Keys, Processing.CompareAll, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.CompareMissing:
                    vResult = Concurrent(Keys, Processing.CompareMissing, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.CompareExtraneous:
                    vResult = Concurrent(Keys, Processing.CompareExtraneous, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.CompareChanged:
                    vResult = Concurrent(Keys, Processing.CompareChanged, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.DeletePlanGuide:
                    vResult = Concurrent(Keys, Processing.DeletePlanGuide, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.SortPlanGuideName:
                    vResult = Concurrent(Keys, Processing.SortPlanGuideName, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.SortSQLText:
                    vResult = Concurrent(Keys, Processing.SortSQLText, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.SortSQLHandle:
                    vResult = Concurrent(Keys, Processing.SortSQLHandle, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.DeleteOrphanStatements:
                    vResult = Concurrent(Keys, Processing.DeleteOrphanStatements, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.SelectPlanGuide:
                    vResult = Concurrent(Keys, Processing.SelectPlanGuide, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.ViewPlanGuide:
                    vResult = Concurrent(Keys, Processing.ViewPlanGuide, ConcurrentAction.PassThrough);
                    break;
                case ManagePlanGuideCommand.DeleteSelectPlanGuides:
                    vResult = Concurrent(Keys, Processing.DeleteSelectPlanGuides, ConcurrentAction.PassThrough);
                    break;
            }

            // Only these two results refuse the command; every other ConcurrentSearchingRtn value,
            // including AllowPassThrough, falls through to true.
            if ((vResult == ConcurrentSearchingRtn.NotAllowedExactlyConcurrent) || (vResult == ConcurrentSearchingRtn.NotAllowedPassThrough))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
