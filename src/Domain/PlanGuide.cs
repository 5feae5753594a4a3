/*
 * Holds one plan guide as a bindable model and keeps the list of messages reported for it. Every
 * setter stores a value only when it differs from the current one, and only then raises a change
 * notification, so setting the same value twice notifies once. QueryText and ScopeBatch also
 * notify their short forms, which ShortenText computes on each read and never stores. Clone gives
 * an independent copy, including the message list, and Equals and GetHashCode make the ID the
 * guide's identity.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide
{
    /// <summary>
    /// One plan guide of a session database, as the engine reports it. Two plan guides are equal
    /// when their IDs are equal, so Contains, IndexOf and Remove find a guide by its ID; a guide
    /// without an ID is equal only to itself.
    /// </summary>
    public class PlanGuide : DataModel
    {
        #region Private Member
        /// <summary>
        /// The longest text ShortQueryText and ShortScopeBatch show before "...".
        /// </summary>
        private const int C_ShortTextLength = 100;
        /// <summary>
        /// Appended by ShortenText only when text was left out, so a short form can be up to 103
        /// characters long.
        /// </summary>
        private const string C_Ellipsis = "...";

        /// <summary>
        /// The ID drives Equals and GetHashCode, so changing it on a guide held in a hash-based set
        /// or dictionary leaves that guide under its old hash.
        /// </summary>
        private string FID;
        private string FName;
        private TScopeType FScopeType;
        private string FQueryText;
        private string FScopeBatch;
        private string FScopeSchema;
        private string FScopeObjectName;
        private string FScopeObjectScript;
        private string FParameters;
        private string FHints;
        private TPGBoolStatus FEnable;
        private TPGBoolStatus FIsValid;
        private TPlanGuideStatus FStatus;
        private string FMessage;
        /// <summary>
        /// Starts as an empty collection, not null. Clone relies on this by adding copied messages
        /// straight into the new guide's own list.
        /// </summary>
        private ObservableCollection<PlanGuideMessage> FMessageList = new ObservableCollection<PlanGuideMessage>();
        private DateTime FCreateDate;
        private DateTime FModfiyDate;
        #endregion

        #region Properties
        public string ID
        {
            get { return FID; }
            set
            {
                // String != compares values, not references, so an equal string built elsewhere
                // raises no notification.
                if (FID != value)
                {
                    FID = value;
                    RaisePropertyChanged(() => ID);
                }
            }
        }

        public string Name
        {
            get { return FName; }
            set
            {
                if (FName != value)
                {
                    FName = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public TScopeType ScopeType
        {
            get { return FScopeType; }
            set
            {
                if (FScopeType != value)
                {
                    FScopeType = value;
                    RaisePropertyChanged(() => ScopeType);
                }
            }
        }

        /// <summary>
        /// Also raises ShortQueryText, which is computed from it.
        /// </summary>
        public string QueryText
        {
            get { return FQueryText; }
            set
            {
                if (FQueryText != value)
                {
                    FQueryText = value;
                    RaisePropertyChanged(() => QueryText);
                    // Raised after QueryText, so a view bound to the short form reads it again and
                    // gets the text just stored.
                    RaisePropertyChanged(() => ShortQueryText);
                }
            }
        }

        /// <summary>
        /// The first line of QueryText, at most 100 characters, with "..." when cut.
        /// </summary>
        public string ShortQueryText
        {
            get { return ShortenText(FQueryText); }
        }

        /// <summary>
        /// Also raises ShortScopeBatch, which is computed from it.
        /// </summary>
        public string ScopeBatch
        {
            get { return FScopeBatch; }
            set
            {
                if (FScopeBatch != value)
                {
                    FScopeBatch = value;
                    RaisePropertyChanged(() => ScopeBatch);
                    RaisePropertyChanged(() => ShortScopeBatch);
                }
            }
        }

        /// <summary>
        /// The first line of ScopeBatch, at most 100 characters, with "..." when cut.
        /// </summary>
        public string ShortScopeBatch
        {
            get { return ShortenText(FScopeBatch); }
        }

        public string ScopeSchema
        {
            get { return FScopeSchema; }
            set
            {
                if (FScopeSchema != value)
                {
                    FScopeSchema = value;
                    RaisePropertyChanged(() => ScopeSchema);
                }
            }
        }

        public string ScopeObjectName
        {
            get { return FScopeObjectName; }
            set
            {
                if (FScopeObjectName != value)
                {
                    FScopeObjectName = value;
                    RaisePropertyChanged(() => ScopeObjectName);
                }
            }
        }

        /// <summary>
        /// The definition of the scope object, filled only by the GetSessionScript command.
        /// </summary>
        public string ScopeObjectScript
        {
            get { return FScopeObjectScript; }
            set
            {
                if (FScopeObjectScript != value)
                {
                    FScopeObjectScript = value;
                    RaisePropertyChanged(() => ScopeObjectScript);
                }
            }
        }

        public string Parameters
        {
            get { return FParameters; }
            set
            {
                if (FParameters != value)
                {
                    FParameters = value;
                    RaisePropertyChanged(() => Parameters);
                }
            }
        }

        public string Hints
        {
            get { return FHints; }
            set
            {
                if (FHints != value)
                {
                    FHints = value;
                    RaisePropertyChanged(() => Hints);
                }
            }
        }

        /// <summary>
        /// True or False; Unkonw until the engine reports it.
        /// </summary>
        public TPGBoolStatus Enable
        {
            get { return FEnable; }
            set
            {
                if (FEnable != value)
                {
                    FEnable = value;
                    RaisePropertyChanged(() => Enable);
                }
            }
        }

        /// <summary>
        /// YES or NO after a validation; Unkonw before.
        /// </summary>
        public TPGBoolStatus IsValid
        {
            get { return FIsValid; }
            set
            {
                if (FIsValid != value)
                {
                    FIsValid = value;
                    RaisePropertyChanged(() => IsValid);
                }
            }
        }

        public TPlanGuideStatus Status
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
        /// The latest message the engine reported for this guide.
        /// </summary>
        public string Message
        {
            get { return FMessage; }
            set
            {
                if (FMessage != value)
                {
                    FMessage = value;
                    RaisePropertyChanged(() => Message);
                }
            }
        }

        /// <summary>
        /// Every message reported for this guide, the newest first.
        /// </summary>
        public ObservableCollection<PlanGuideMessage> MessageList
        {
            get { return FMessageList; }
            set
            {
                // Compares references. Assigning another collection with the same messages still
                // replaces the list and notifies, and null may be assigned, which Clone copies as
                // null.
                if (FMessageList != value)
                {
                    FMessageList = value;
                    RaisePropertyChanged(() => MessageList);
                }
            }
        }

        public DateTime CreateDate
        {
            get { return FCreateDate; }
            set
            {
                if (FCreateDate != value)
                {
                    FCreateDate = value;
                    RaisePropertyChanged(() => CreateDate);
                }
            }
        }

        public DateTime ModfiyDate
        {
            get { return FModfiyDate; }
            set
            {
                if (FModfiyDate != value)
                {
                    FModfiyDate = value;
                    RaisePropertyChanged(() => ModfiyDate);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies every field. The copy has its own MessageList, holding copies of the messages.
        /// </summary>
        public PlanGuide Clone()
        {
            // The new guide comes with its own empty MessageList from the field initializer. A
            // field added to this class must also be copied here, or clones silently lose it.
            PlanGuide tempPlanGuide = new PlanGuide();
            // Fields are written directly rather than through the setters, so building the copy
            // raises no PropertyChanged on it.
            tempPlanGuide.FID = FID;
            tempPlanGuide.FName = FName;
            tempPlanGuide.FScopeType = FScopeType;
            tempPlanGuide.FQueryText = FQueryText;
            tempPlanGuide.FScopeBatch = FScopeBatch;
            tempPlanGuide.FScopeSchema = FScopeSchema;
            tempPlanGuide.FScopeObjectName = FScopeObjectName;
            tempPlanGuide.FScopeObjectScript = FScopeObjectScript;
            tempPlanGuide.FParameters = FParameters;
            tempPlanGuide.FHints = FHints;
            tempPlanGuide.FEnable = FEnable;
            tempPlanGuide.FIsValid = FIsValid;
            tempPlanGuide.FStatus = FStatus;
            tempPlanGuide.FMessage = FMessage;
            tempPlanGuide.FCreateDate = FCreateDate;
            tempPlanGuide.FModfiyDate = FModfiyDate;
            if (FMessageList == null)
            {
                // Overwrites the empty list the new guide was created with, so a source without a
                // list yields a clone without one.
                tempPlanGuide.FMessageList = null;
            }
            else
            {
                foreach (PlanGuideMessage message in FMessageList)
                {
                    // Null entries stay null in the copy, so the copy has the same count and order
                    // as the source, and indexes match between the two lists.
                    PlanGuideMessage tempMessage = null;
                    if (message != null)
                    {
                        tempMessage = new PlanGuideMessage();
                        tempMessage.Message = message.Message;
                        tempMessage.Status = message.Status;
                    }
                    // Each non-null message becomes a new PlanGuideMessage. Editing a message in
                    // the clone leaves the source's message unchanged.
                    tempPlanGuide.FMessageList.Add(tempMessage);
                }
            }
            return tempPlanGuide;
        }

        /// <summary>
        /// Equal when both have the same ID. A guide without an ID is equal only to itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Checked first so that a guide whose ID is null still equals itself, even though the
            // null test below would reject it.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            PlanGuide tempOther = obj as PlanGuide;
            // Two distinct guides with null IDs are not equal, so several unsaved guides can sit
            // in one collection and Remove takes out only the one passed.
            if (tempOther == null || FID == null || tempOther.FID == null)
            {
                return false;
            }

            // Ordinal and case-sensitive: "PG_A" and "pg_a" are different guides.
            return string.Equals(FID, tempOther.FID, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // Matches Equals case by case. A null ID uses the identity hash, since such a guide
            // equals only itself, and an ID uses the ordinal string hash, so equal IDs give equal
            // hashes.
            return FID == null ? RuntimeHelpers.GetHashCode(this) : StringComparer.Ordinal.GetHashCode(FID);
        }

        /// <summary>
        /// Null gives an empty text. Otherwise the first line that has text, cut to 100 characters;
        /// "..." marks that something was left out.
        /// </summary>
        private static string ShortenText(string aText)
        {
            // Text that is only whitespace is not caught here, but TrimStart then leaves an empty
            // string and the method returns an empty text as well.
            if (string.IsNullOrEmpty(aText))
            {
                return string.Empty;
            }

            // TrimStart also drops leading blank lines, so the first line with text is used. For
            // "\r\n  SELECT 1\r\nFROM t" the text becomes "SELECT 1\r\nFROM t".
            string tempText = aText.TrimStart();
            bool tempIsCut = false;
            // Either '\r' or '\n' ends the line, so "\r\n", "\n" and a lone "\r" are all handled.
            // In the example the line ends at index 8.
            int tempLineEnd = tempText.IndexOfAny(new char[] { '\r', '\n' });
            if (tempLineEnd >= 0)
            {
                // Counts as cut only when something other than whitespace follows. "SELECT
                // 1\r\nFROM t" gives "SELECT 1...", but "SELECT 1\r\n  " gives "SELECT 1" with no
                // ellipsis.
                tempIsCut = tempText.Substring(tempLineEnd).Trim().Length > 0;
                tempText = tempText.Substring(0, tempLineEnd);
            }

            // Trailing spaces are removed before the length check, so they neither count toward
            // the 100 characters nor end up before the "...".
            tempText = tempText.TrimEnd();
            if (tempText.Length > C_ShortTextLength)
            {
                // A single 150-character line keeps its first 100 characters, and the result is
                // 103 characters once "..." is added.
                tempText = tempText.Substring(0, C_ShortTextLength);
                tempIsCut = true;
            }

            return tempIsCut ? tempText + C_Ellipsis : tempText;
        }
        #endregion
    }

    /// <summary>
    /// One entry of a plan guide's message list.
    /// </summary>
    public class PlanGuideMessage : DataModel
    {
        /// <summary>
        /// PlanGuide.Clone copies both of these fields into a new message. A field added here must
        /// also be copied there, or cloned guides lose it.
        /// </summary>
        private string FMessage;
        private TPlanGuideStatus FStatus;

        public string Message
        {
            get { return FMessage; }
            set
            {
                // Same rule as PlanGuide's setters: notify only on a real change, compared by
                // string value.
                if (FMessage != value)
                {
                    FMessage = value;
                    RaisePropertyChanged(() => Message);
                }
            }
        }

        public TPlanGuideStatus Status
        {
            get { return FStatus; }
            set
            {
                // Enum values compare by value, so assigning the current status raises nothing.
                if (FStatus != value)
                {
                    FStatus = value;
                    RaisePropertyChanged(() => Status);
                }
            }
        }
    }
}
