// Stand-in for the suite framework's concurrency rules: which actions may not start while which
// others run on the same keys (e.g. a session's ID).
using System.Collections.Generic;

namespace Torritix.Tuning.Common.Business.Concurrent
{
    /// <summary>
    /// What a concurrency search answers.
    /// </summary>
    public enum ConcurrentSearchingRtn
    {
        AllowPassThrough,
        NotAllowedPassThrough,
        NotAllowedExactlyConcurrent
    }

    /// <summary>
    /// How a concurrency search runs. PassThrough: only checks, records nothing.
    /// </summary>
    public enum ConcurrentAction
    {
        PassThrough
    }

    /// <summary>
    /// The rule store and the record of what runs on which key.
    /// </summary>
    public class TConcurrentProcessor
    {
        #region Nested types

        private sealed class TRule
        {
            public readonly List<object> BlockedBy = new List<object>();
            public readonly List<object> Blocks = new List<object>();
        }

        #endregion

        #region Fields

        private readonly Dictionary<object, TRule> FRules = new Dictionary<object, TRule>();

        /// <summary>
        /// One entry per key an action was added on; an action added twice on a key has two.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> FRunning = new List<KeyValuePair<string, object>>();

        #endregion

        #region Rules

        /// <summary>
        /// Adds to aAction's rule: it may not start while an action of aBlockedBy runs on one of its
        /// keys; and while aAction runs, the actions of aBlocks may not start on its keys. Null lists
        /// add nothing (the module passes no aExactlyBlockedBy list).
        /// </summary>
        public void AddConcurrentRule(object aAction, IEnumerable<object> aExactlyBlockedBy, IEnumerable<object> aBlockedBy, IEnumerable<object> aBlocks)
        {
            TRule lRule = GetRule(aAction, true);
            if (aBlockedBy != null)
            {
                lRule.BlockedBy.AddRange(aBlockedBy);
            }
            if (aBlocks != null)
            {
                lRule.Blocks.AddRange(aBlocks);
            }
        }

        private TRule GetRule(object aAction, bool aCreate)
        {
            TRule lRule;
            if (!FRules.TryGetValue(aAction, out lRule) && aCreate)
            {
                lRule = new TRule();
                FRules.Add(aAction, lRule);
            }
            return lRule;
        }

        #endregion

        #region Running actions

        /// <summary>
        /// Records that aAction runs on each of aKeys.
        /// </summary>
        public void Add(IEnumerable<string> aKeys, object aAction)
        {
            foreach (string lKey in aKeys)
            {
                FRunning.Add(new KeyValuePair<string, object>(lKey, aAction));
            }
        }

        /// <summary>
        /// Records that aAction no longer runs on each of aKeys (one record per key).
        /// </summary>
        public void Remove(IEnumerable<string> aKeys, object aAction)
        {
            foreach (string lKey in aKeys)
            {
                int lIndex = FRunning.FindIndex(r => r.Key == lKey && Equals(r.Value, aAction));
                if (lIndex >= 0)
                {
                    FRunning.RemoveAt(lIndex);
                }
            }
        }

        /// <summary>
        /// Whether aAction may start on aKeys with what runs now.
        /// </summary>
        public ConcurrentSearchingRtn Search(IEnumerable<string> aKeys, object aAction, ConcurrentAction aMode)
        {
            HashSet<string> lKeys = new HashSet<string>(aKeys);
            TRule lRule = GetRule(aAction, false);
            foreach (KeyValuePair<string, object> lRunning in FRunning)
            {
                if (!lKeys.Contains(lRunning.Key))
                {
                    continue;
                }
                TRule lRunningRule = GetRule(lRunning.Value, false);
                if ((lRule != null && lRule.BlockedBy.Contains(lRunning.Value))
                    || (lRunningRule != null && lRunningRule.Blocks.Contains(aAction)))
                {
                    return ConcurrentSearchingRtn.NotAllowedPassThrough;
                }
            }

            return ConcurrentSearchingRtn.AllowPassThrough;
        }

        #endregion
    }
}
