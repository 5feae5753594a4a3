using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Waf.Applications;
using Torritix.Tuning.Common.Foundation.Utils;

namespace Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide
{
    /// <summary>
    /// One connection to a database, shown as one tab, with the plan guides of that database. The
    /// engine gives a session its ID when it connects. The same class carries the input of a
    /// command (target file, import source, migrate target) and the state the engine reports back
    /// (Status, ErrorMessage, Backup, TotalPlanGuides). Two sessions are equal when their IDs are
    /// equal; a session without an ID is equal only to itself.
    /// </summary>
    public class PGSession : DataModel
    {
        #region Private Member
        private string FID;
        private string FSessionName;
        private string FConnectionProfile;
        private string FDatabase;
        private string FDefaultDatabase;
        private string FDisplayDatabase;
        private CommonObservableCollection<PlanGuide> FPlanGuides = new CommonObservableCollection<PlanGuide>();
        private string FTargetFileName;
        private string FSourceFileName;
        private TActionForExistPGS FActionForExistingPG;
        private string FBackupExistingPGs;
        private string FTargetConnectionProfile;
        private string FTargetDatabase;
        private string FBackupExistingPGsForTarget;
        private TSessionStatus FStatus;
        private string FErrorMessage;
        private int FBackup;
        private int FTotalPlanGuides;
        #endregion

        #region Properties
        public string ID
        {
            get { return FID; }
            set
            {
                if (FID != value)
                {
                    FID = value;
                    RaisePropertyChanged(() => ID);
                }
            }
        }

        /// <summary>
        /// The text shown on the session's tab.
        /// </summary>
        public string SessionName
        {
            get { return FSessionName; }
            set
            {
                if (FSessionName != value)
                {
                    FSessionName = value;
                    RaisePropertyChanged(() => SessionName);
                }
            }
        }

        public string ConnectionProfile
        {
            get { return FConnectionProfile; }
            set
            {
                if (FConnectionProfile != value)
                {
                    FConnectionProfile = value;
                    RaisePropertyChanged(() => ConnectionProfile);
                }
            }
        }

        /// <summary>
        /// The database the session works on. Its change ("Database") makes the home page list
        /// the plan guides again.
        /// </summary>
        public string Database
        {
            get { return FDatabase; }
            set
            {
                if (FDatabase != value)
                {
                    FDatabase = value;
                    RaisePropertyChanged(() => Database);
                }
            }
        }

        /// <summary>
        /// The database the connection opens by default; used when no database is chosen.
        /// </summary>
        public string DefaultDatabase
        {
            get { return FDefaultDatabase; }
            set
            {
                if (FDefaultDatabase != value)
                {
                    FDefaultDatabase = value;
                    RaisePropertyChanged(() => DefaultDatabase);
                }
            }
        }

        /// <summary>
        /// The database as chosen in the tab header; empty when the default database is used.
        /// </summary>
        public string DisplayDatabase
        {
            get { return FDisplayDatabase; }
            set
            {
                if (FDisplayDatabase != value)
                {
                    FDisplayDatabase = value;
                    RaisePropertyChanged(() => DisplayDatabase);
                }
            }
        }

        /// <summary>
        /// May be set to null for a moment; the counting methods treat null as no guides.
        /// </summary>
        public CommonObservableCollection<PlanGuide> PlanGuides
        {
            get { return FPlanGuides; }
            set
            {
                if (FPlanGuides != value)
                {
                    FPlanGuides = value;
                    RaisePropertyChanged(() => PlanGuides);
                }
            }
        }

        /// <summary>
        /// The file export writes to, and delete backs up to before dropping (none when empty).
        /// </summary>
        public string TargetFileName
        {
            get { return FTargetFileName; }
            set
            {
                if (FTargetFileName != value)
                {
                    FTargetFileName = value;
                    RaisePropertyChanged(() => TargetFileName);
                }
            }
        }

        /// <summary>
        /// The file import reads from.
        /// </summary>
        public string SourceFileName
        {
            get { return FSourceFileName; }
            set
            {
                if (FSourceFileName != value)
                {
                    FSourceFileName = value;
                    RaisePropertyChanged(() => SourceFileName);
                }
            }
        }

        public TActionForExistPGS ActionForExistingPG
        {
            get { return FActionForExistingPG; }
            set
            {
                if (FActionForExistingPG != value)
                {
                    FActionForExistingPG = value;
                    RaisePropertyChanged(() => ActionForExistingPG);
                }
            }
        }

        /// <summary>
        /// The file import backs up the existing guides to (none when null or empty).
        /// </summary>
        public string BackupExistingPGs
        {
            get { return FBackupExistingPGs; }
            set
            {
                if (FBackupExistingPGs != value)
                {
                    FBackupExistingPGs = value;
                    RaisePropertyChanged(() => BackupExistingPGs);
                }
            }
        }

        public string TargetConnectionProfile
        {
            get { return FTargetConnectionProfile; }
            set
            {
                if (FTargetConnectionProfile != value)
                {
                    FTargetConnectionProfile = value;
                    RaisePropertyChanged(() => TargetConnectionProfile);
                }
            }
        }

        public string TargetDatabase
        {
            get { return FTargetDatabase; }
            set
            {
                if (FTargetDatabase != value)
                {
                    FTargetDatabase = value;
                    RaisePropertyChanged(() => TargetDatabase);
                }
            }
        }

        /// <summary>
        /// The file migrate backs up the target's existing guides to (none when null or empty).
        /// </summary>
        public string BackupExistingPGsForTarget
        {
            get { return FBackupExistingPGsForTarget; }
            set
            {
                if (FBackupExistingPGsForTarget != value)
                {
                    FBackupExistingPGsForTarget = value;
                    RaisePropertyChanged(() => BackupExistingPGsForTarget);
                }
            }
        }

        public TSessionStatus Status
        {
            get { return FStatus; }
            set
            {
                if (FStatus != value)
                {
                    FStatus = value;
                    RaisePropertyChanged(() => Status);
                }
            }
        }

        /// <summary>
        /// Why the engine set Status to Error.
        /// </summary>
        public string ErrorMessage
        {
            get { return FErrorMessage; }
            set
            {
                if (FErrorMessage != value)
                {
                    FErrorMessage = value;
                    RaisePropertyChanged(() => ErrorMessage);
                }
            }
        }

        /// <summary>
        /// How many existing guides import or migrate backed up.
        /// </summary>
        public int Backup
        {
            get { return FBackup; }
            set
            {
                if (FBackup != value)
                {
                    FBackup = value;
                    RaisePropertyChanged(() => Backup);
                }
            }
        }

        /// <summary>
        /// How many guides import or migrate will work on, reported before the first result.
        /// </summary>
        public int TotalPlanGuides
        {
            get { return FTotalPlanGuides; }
            set
            {
                if (FTotalPlanGuides != value)
                {
                    FTotalPlanGuides = value;
                    RaisePropertyChanged(() => TotalPlanGuides);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies every field. The copy gets a new PlanGuides collection of cloned guides, so
        /// clearing or filling it leaves this session's guides alone.
        /// </summary>
        public PGSession Clone()
        {
            PGSession tempSession = new PGSession();
            tempSession.FID = FID;
            tempSession.FSessionName = FSessionName;
            tempSession.FConnectionProfile = FConnectionProfile;
            tempSession.FDatabase = FDatabase;
            tempSession.FDefaultDatabase = FDefaultDatabase;
            tempSession.FDisplayDatabase = FDisplayDatabase;
            tempSession.FTargetFileName = FTargetFileName;
            tempSession.FSourceFileName = FSourceFileName;
            tempSession.FActionForExistingPG = FActionForExistingPG;
            tempSession.FBackupExistingPGs = FBackupExistingPGs;
            tempSession.FTargetConnectionProfile = FTargetConnectionProfile;
            tempSession.FTargetDatabase = FTargetDatabase;
            tempSession.FBackupExistingPGsForTarget = FBackupExistingPGsForTarget;
            tempSession.FStatus = FStatus;
            tempSession.FErrorMessage = FErrorMessage;
            tempSession.FBackup = FBackup;
            tempSession.FTotalPlanGuides = FTotalPlanGuides;
            if (FPlanGuides != null)
            {
                foreach (PlanGuide planGuide in FPlanGuides)
                {
                    tempSession.FPlanGuides.Add(planGuide == null ? null : planGuide.Clone());
                }
            }
            return tempSession;
        }

        /// <summary>
        /// Takes the database of a session the engine returned for this one.
        /// </summary>
        public void Merge(PGSession aSession)
        {
            if (aSession != null)
            {
                Database = aSession.Database;
            }
        }

        /// <summary>
        /// The guides whose Enable is False.
        /// </summary>
        public int NumberOfDisabledPlanGuides()
        {
            int tempCount = 0;
            if (FPlanGuides != null)
            {
                foreach (PlanGuide planGuide in FPlanGuides)
                {
                    if (planGuide != null && planGuide.Enable == TPGBoolStatus.False)
                    {
                        tempCount++;
                    }
                }
            }
            return tempCount;
        }

        /// <summary>
        /// The guides whose IsValid is NO.
        /// </summary>
        public int NumberOfInvalidPlanGuides()
        {
            int tempCount = 0;
            if (FPlanGuides != null)
            {
                foreach (PlanGuide planGuide in FPlanGuides)
                {
                    if (planGuide != null && planGuide.IsValid == TPGBoolStatus.NO)
                    {
                        tempCount++;
                    }
                }
            }
            return tempCount;
        }

        /// <summary>
        /// Equal when both have the same ID. A session without an ID is equal only to itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            PGSession tempOther = obj as PGSession;
            if (tempOther == null || FID == null || tempOther.FID == null)
            {
                return false;
            }

            return string.Equals(FID, tempOther.FID, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return FID == null ? RuntimeHelpers.GetHashCode(this) : StringComparer.Ordinal.GetHashCode(FID);
        }
        #endregion
    }

    /// <summary>
    /// Session lookups. DataService imports this namespace beside System.Linq; this non-generic
    /// SingleOrDefault is the better overload for a PGSession argument, so its calls find the
    /// session by ID instead of taking the argument as Linq's default value.
    /// </summary>
    public static class PGSessionExtensions
    {
        /// <summary>
        /// The session of aSessions that is equal to aSession (same ID), or null when there is none
        /// or aSession is null. Throws InvalidOperationException when more than one matches.
        /// </summary>
        public static PGSession SingleOrDefault(this IEnumerable<PGSession> aSessions, PGSession aSession)
        {
            if (aSessions == null)
            {
                throw new ArgumentNullException("aSessions");
            }

            PGSession tempFound = null;
            if (aSession == null)
            {
                return tempFound;
            }

            foreach (PGSession session in aSessions)
            {
                if (aSession.Equals(session))
                {
                    if (tempFound != null)
                    {
                        throw new InvalidOperationException("More than one session has the ID " + aSession.ID + ".");
                    }
                    tempFound = session;
                }
            }
            return tempFound;
        }
    }
}
