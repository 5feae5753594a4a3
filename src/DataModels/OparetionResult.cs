/*
 * Tallies the outcomes of plan-guide operations into integer counters. UpdatePlanGuideResult
 * classifies one PlanGuide by its Status. It adds one to Total, to a matching category counter
 * where there is one, and to either Passed or NotPassed, never both. The list overload repeats
 * this for each item. Counters are virtual and the increments go through the properties, so a
 * subclass override sees every change.
 */
using System.Waf.Foundation;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels
{
    /// <summary>
    /// Counters start at zero and grow only through the setters or UpdatePlanGuideResult.
    /// </summary>
    public class OparetionResult : Model
    {
        private int FBackup;
        private int FExisting;
        private int FCreated;
        private int FDeleted;
        private int FPassed;
        private int FFailed;
        private int FNotPassed;
        private int FSkipped;
        private int FReplaced;
        private int FTotal;
        public OparetionResult()
        {
        }

        /// <summary>
        /// Each setter assigns only on change. This class raises no notification, so the comparison
        /// mainly gives overriding subclasses the same shape.
        /// </summary>
        public virtual int Backup
        {
            get { return FBackup; }
            set
            {
                if (FBackup != value)
                {
                    FBackup = value;
                }
            }
        }

        public virtual int Existing
        {
            get { return FExisting; }
            set
            {
                if (FExisting != value)
                {
                    FExisting = value;
                }
            }
        }

        public virtual int Created
        {
            get { return FCreated; }
            set
            {
                if (FCreated != value)
                {
                    FCreated = value;
                }
            }
        }

        public virtual int Deleted
        {
            get { return FDeleted; }
            set
            {
                if (FDeleted != value)
                {
                    FDeleted = value;
                }
            }
        }

        public virtual int Passed
        {
            get { return FPassed; }
            set
            {
                if (FPassed != value)
                {
                    FPassed = value;
                }
            }
        }

        public virtual int Failed
        {
            get { return FFailed; }
            set
            {
                if (FFailed != value)
                {
                    FFailed = value;
                }
            }
        }

        public virtual int NotPassed
        {
            get { return FNotPassed; }
            set
            {
                if (FNotPassed != value)
                {
                    FNotPassed = value;
                }
            }
        }

        public virtual int Skipped
        {
            get { return FSkipped; }
            set
            {
                if (FSkipped != value)
                {
                    FSkipped = value;
                }
            }
        }

        public virtual int Replaced
        {
            get { return FReplaced; }
            set
            {
                if (FReplaced != value)
                {
                    FReplaced = value;
                }
            }
        }

        public virtual int Total
        {
            get { return FTotal; }
            set
            {
                if (FTotal != value)
                {
                    FTotal = value;
                }
            }
        }

        /// <summary>
        /// A null guide throws NullReferenceException. A guide with status Null is ignored and
        /// leaves Total unchanged. Any status not listed throws NotImplementedException after Total
        /// has already been incremented.
        /// </summary>
        public virtual void UpdatePlanGuideResult(PlanGuide aPlanGuide)
        {
            if (aPlanGuide == null)
            {
                throw new NullReferenceException();
            }
            if (aPlanGuide.Status != TPlanGuideStatus.Null)
            {
                // For example, one Created guide on a fresh instance gives Total 1, Created 1 and
                // Passed 1.
                Total += 1;
                switch (aPlanGuide.Status)
                {
                    // NotFound counts as skipped and as not passed.
                    case TPlanGuideStatus.NotFound:
                        Skipped += 1;
                        NotPassed += 1;
                        break;
                    case TPlanGuideStatus.Existing:
                        Existing += 1;
                        NotPassed += 1;
                        break;
                    // Each of these error statuses adds to both Failed and NotPassed, so when
                    // counts come only from this method Failed never exceeds NotPassed.
                    case TPlanGuideStatus.Created_Failed:
                    case TPlanGuideStatus.Deleted_Failed:
                    case TPlanGuideStatus.Validate_Failed:
                    case TPlanGuideStatus.DBChanged:
                    case TPlanGuideStatus.ObjectChanged:
                    case TPlanGuideStatus.UnknowErr:
                    case TPlanGuideStatus.NotAMember:
                    case TPlanGuideStatus.DotNetErr:
                    case TPlanGuideStatus.SQLErr:
                        Failed += 1;
                        NotPassed += 1;
                        break;
                    case TPlanGuideStatus.Replaced:
                        Replaced += 1;
                        Passed += 1;
                        break;
                    case TPlanGuideStatus.Deleted:
                        Deleted += 1;
                        Passed += 1;
                        break;
                    case TPlanGuideStatus.Created:
                        Created += 1;
                        Passed += 1;
                        break;
                    // These two add only to Passed, with no category counter, so Passed can exceed
                    // Replaced + Deleted + Created.
                    case TPlanGuideStatus.BackupJanusData:
                    case TPlanGuideStatus.NoAuditDetail:
                        Passed += 1;
                        break;
                    default:
                        throw new NotImplementedException("UpdatePlanGuideResult receive a unsupport value: " + aPlanGuide.Status);
                }
            }
        }

        /// <summary>
        /// A null list throws. A null element throws from the single-item overload, leaving counts
        /// from earlier elements in place.
        /// </summary>
        public void UpdatePlanGuideResult(IEnumerable<PlanGuide> aPlanGuideList)
        {
            if (aPlanGuideList == null)
            {
                throw new NullReferenceException();
            }
            foreach (var planGuide in aPlanGuideList)
            {
                UpdatePlanGuideResult(planGuide);
            }
        }
    }
}
