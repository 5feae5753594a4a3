/*
 * Extends the result counters with change notification and a progress fraction, and holds the plan
 * guides being processed. Each counter override delegates to the base setter and raises
 * PropertyChanged only when the value changes. Passed and NotPassed also recompute Progress as
 * (Passed + NotPassed) / TotalWorking. TotalWorking should therefore be set before counting
 * starts, because it is the divisor and changing it does not recompute Progress.
 */
using System;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System.Collections.ObjectModel;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels
{
    public class PGOparetionResultDataModel : OparetionResult
    {
        /// <summary>
        /// Progress and TotalWorking raise their notifications by these string constants, while the
        /// counters use property expressions.
        /// </summary>
        private const string C_Prop_Progress = "Progress";
        private const string C_Prop_TotalWorking = "TotalWorking";
        /// <summary>
        /// Created once in the constructor and exposed without a setter, so bindings keep the same
        /// instance; callers change its contents only.
        /// </summary>
        private ObservableCollection<PlanGuide> FPlanGuideList;
        private double FProgress;
        private int FTotalWorking;

        public PGOparetionResultDataModel()
        {
            FPlanGuideList = new ObservableCollection<PlanGuide>();
        }
        public ObservableCollection<PlanGuide> PlanGuideList
        {
            get
            {
                return FPlanGuideList;
            }
        }

        public override int Backup
        {
            get { return base.Backup; }
            set
            {
                if (base.Backup != value)
                {
                    base.Backup = value;
                    RaisePropertyChanged(() => Backup);
                }
            }
        }

        public override int Created
        {
            get { return base.Created; }
            set
            {
                if (base.Created != value)
                {
                    base.Created = value;
                    RaisePropertyChanged(() => Created);
                }
            }
        }

        public override int Deleted
        {
            get { return base.Deleted; }
            set
            {
                if (base.Deleted != value)
                {
                    base.Deleted = value;
                    RaisePropertyChanged(() => Deleted);
                }
            }
        }

        public override int Existing
        {
            get { return base.Existing; }
            set
            {
                if (base.Existing != value)
                {
                    base.Existing = value;
                    RaisePropertyChanged(() => Existing);
                }
            }
        }

        public override int Failed
        {
            get { return base.Failed; }
            set
            {
                if (base.Failed != value)
                {
                    base.Failed = value;
                    RaisePropertyChanged(() => Failed);
                }
            }
        }

        public override int NotPassed
        {
            get { return base.NotPassed; }
            set
            {
                if (base.NotPassed != value)
                {
                    base.NotPassed = value;
                    RaisePropertyChanged(() => NotPassed);
                    // Because UpdatePlanGuideResult changes either Passed or NotPassed once per
                    // counted guide, Progress is recomputed once per guide.
                    UpdateProgress();
                }
            }
        }


        public override int Passed
        {
            get { return base.Passed; }
            set
            {
                if (base.Passed != value)
                {
                    base.Passed = value;
                    RaisePropertyChanged(() => Passed);
                    UpdateProgress();
                }
            }
        }

        public override int Replaced
        {
            get { return base.Replaced; }
            set
            {
                if (base.Replaced != value)
                {
                    base.Replaced = value;
                    RaisePropertyChanged(() => Replaced);
                }
            }
        }

        public override int Skipped
        {
            get { return base.Skipped; }
            set
            {
                if (base.Skipped != value)
                {
                    base.Skipped = value;
                    RaisePropertyChanged(() => Skipped);
                }
            }
        }

        public override int Total
        {
            get { return base.Total; }
            set
            {
                if (base.Total != value)
                {
                    base.Total = value;
                    RaisePropertyChanged(() => Total);
                }
            }
        }

        /// <summary>
        /// Uses floating division: Passed 3, NotPassed 1 and TotalWorking 8 give 0.5. With
        /// TotalWorking 0 the double division yields positive infinity instead of throwing.
        /// </summary>
        private void UpdateProgress()
        {
            Progress = (Double)(Passed + NotPassed) / TotalWorking;
        }

        /// <summary>
        /// Stays between 0 and 1 as long as Passed + NotPassed does not exceed TotalWorking. The
        /// public setter also lets callers set it directly.
        /// </summary>
        public double Progress
        {
            get { return FProgress; }
            set
            {
                if (FProgress != value)
                {
                    FProgress = value;
                    RaisePropertyChanged(C_Prop_Progress);
                }
            }
        }

        /// <summary>
        /// Changing this value does not refresh Progress; the new divisor applies from the next
        /// Passed or NotPassed change.
        /// </summary>
        public int TotalWorking
        {
            get
            {
                return FTotalWorking;
            }
            set
            {
                if (FTotalWorking != value)
                {
                    FTotalWorking = value;
                    RaisePropertyChanged(C_Prop_TotalWorking);
                }
            }
        }
    }
}
