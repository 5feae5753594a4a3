using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Torritix.Tuning.Common.Business;

namespace Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide
{
    /// <summary>
    /// Helpers for engine commands and replies, the concurrency keys, and the rules that merge
    /// the engine's results into the sessions.
    /// </summary>
    public static class ManagePlanGuideUtil
    {
        #region Commands and replies
        /// <summary>
        /// Wraps command data (usually a sessions document) as &lt;Command Name="…"&gt;data&lt;/Command&gt;.
        /// The name is aCommand's ToString, any of its names; the engine parses it back to the value.
        /// </summary>
        public static string AttachtoXMLCommand(ManagePlanGuideCommand aCommand, string aData)
        {
            StringBuilder tempBuilder = new StringBuilder();
            tempBuilder.Append("<Command Name=\"");
            tempBuilder.Append(aCommand.ToString());
            tempBuilder.Append("\">");
            tempBuilder.Append(aData);
            tempBuilder.Append("</Command>");
            return tempBuilder.ToString();
        }

        /// <summary>
        /// True when one of the reply messages (&lt;Message Type="…"&gt;…&lt;/Message&gt;) has the type
        /// Error; aErrorMessage then holds their texts, one a line, else it is empty. A message
        /// that cannot be read is not an error.
        /// </summary>
        public static bool HasError(ManagePlanGuideCommand aCommand, string[] aReturnMessage, out string aErrorMessage)
        {
            aErrorMessage = string.Empty;
            if (aReturnMessage == null)
            {
                return false;
            }

            bool tempHasError = false;
            StringBuilder tempBuilder = new StringBuilder();
            foreach (string message in aReturnMessage)
            {
                string tempText;
                if (IsErrorMessage(message, out tempText))
                {
                    if (tempHasError)
                    {
                        tempBuilder.Append(Environment.NewLine);
                    }
                    tempBuilder.Append(tempText);
                    tempHasError = true;
                }
            }

            aErrorMessage = tempBuilder.ToString();
            return tempHasError;
        }

        private static bool IsErrorMessage(string aMessage, out string aText)
        {
            aText = null;
            if (string.IsNullOrEmpty(aMessage))
            {
                return false;
            }

            try
            {
                XElement tempRoot = XDocument.Parse(aMessage, LoadOptions.PreserveWhitespace).Root;
                XAttribute tempType = tempRoot.Attribute("Type");
                TMessageType tempMessageType;
                if (tempType != null && Enum.TryParse<TMessageType>(tempType.Value, true, out tempMessageType)
                    && tempMessageType == TMessageType.Error)
                {
                    aText = tempRoot.Value;
                    return true;
                }
            }
            catch (XmlException)
            {
                // Not a message the module can read.
            }
            return false;
        }
        #endregion

        #region Concurrency
        /// <summary>
        /// The busy keys a command takes and checks: the session's ID, the one key. A null
        /// session, or one without an ID, gives no keys, and nothing is then blocked.
        /// </summary>
        public static List<string> GetKeysToCheck(ManagePlanGuideCommand aCommand, PGSession aSession)
        {
            List<string> tempKeys = new List<string>();
            if (aSession != null && aSession.ID != null)
            {
                tempKeys.Add(aSession.ID);
            }
            return tempKeys;
        }

        /// <summary>
        /// The concurrency action a running command counts as: list, enable, disable and validate
        /// as Refresh, delete as DeletePlanGuide, export as BackUpPlanGuides, and closing,
        /// connecting and switching database as ConnectServer. Other commands take no busy key
        /// and throw NotImplementedException here.
        /// </summary>
        public static Processing PGCommandToProcessing(ManagePlanGuideCommand aCommand)
        {
            Processing tempProcessing;
            switch (aCommand)
            {
                case ManagePlanGuideCommand.ListPlanGuide:
                case ManagePlanGuideCommand.EnablePlanGuides:
                case ManagePlanGuideCommand.DisablePlanGuides:
                case ManagePlanGuideCommand.CheckPlanGuideValidity:
                    tempProcessing = Processing.Refresh;
                    break;
                case ManagePlanGuideCommand.DeletePlanGuides:
                    tempProcessing = Processing.DeletePlanGuide;
                    break;
                case ManagePlanGuideCommand.ExportPlanGuide:
                    tempProcessing = Processing.BackUpPlanGuides;
                    break;
                case ManagePlanGuideCommand.DisconnectFromDatabase:
                case ManagePlanGuideCommand.ConnectToDatabase:
                case ManagePlanGuideCommand.MergeSession:
                    tempProcessing = Processing.ConnectServer;
                    break;
                default:
                    throw new NotImplementedException("PGCommandToProcessing receive a unsupport value: " + aCommand);
            }
            return tempProcessing;
        }
        #endregion

        #region Merge rules
        /// <summary>
        /// Adds or merges every guide of aReturnSession into aSession's guides. Nothing happens
        /// when either session is null (a reply for a session closed meanwhile).
        /// </summary>
        public static void AddOrMergePlanGuides(PGSession aSession, PGSession aReturnSession)
        {
            if (aSession == null || aSession.PlanGuides == null || aReturnSession == null || aReturnSession.PlanGuides == null)
            {
                return;
            }

            foreach (PlanGuide planGuide in aReturnSession.PlanGuides)
            {
                AddOrMergePlanGuides(aSession.PlanGuides, planGuide);
            }
        }

        /// <summary>
        /// When aPlanGuides holds a guide equal to aPlanGuide (same ID), that guide takes the values
        /// aPlanGuide carries: its texts that are not null, its enum values other than the first
        /// (Unkonw, Null, ...) and its dates that are set. Otherwise aPlanGuide itself is added.
        /// The message list is left to AddPlanGuidesMessageList.
        /// </summary>
        public static void AddOrMergePlanGuides(ObservableCollection<PlanGuide> aPlanGuides, PlanGuide aPlanGuide)
        {
            if (aPlanGuides == null || aPlanGuide == null)
            {
                return;
            }

            int tempIndex = aPlanGuides.IndexOf(aPlanGuide);
            if (tempIndex < 0)
            {
                aPlanGuides.Add(aPlanGuide);
                return;
            }

            PlanGuide tempPlanGuide = aPlanGuides[tempIndex];
            if (ReferenceEquals(tempPlanGuide, aPlanGuide))
            {
                return;
            }

            if (aPlanGuide.Name != null)
            {
                tempPlanGuide.Name = aPlanGuide.Name;
            }
            if (aPlanGuide.ScopeType != default(TScopeType))
            {
                tempPlanGuide.ScopeType = aPlanGuide.ScopeType;
            }
            if (aPlanGuide.QueryText != null)
            {
                tempPlanGuide.QueryText = aPlanGuide.QueryText;
            }
            if (aPlanGuide.ScopeBatch != null)
            {
                tempPlanGuide.ScopeBatch = aPlanGuide.ScopeBatch;
            }
            if (aPlanGuide.ScopeSchema != null)
            {
                tempPlanGuide.ScopeSchema = aPlanGuide.ScopeSchema;
            }
            if (aPlanGuide.ScopeObjectName != null)
            {
                tempPlanGuide.ScopeObjectName = aPlanGuide.ScopeObjectName;
            }
            if (aPlanGuide.ScopeObjectScript != null)
            {
                tempPlanGuide.ScopeObjectScript = aPlanGuide.ScopeObjectScript;
            }
            if (aPlanGuide.Parameters != null)
            {
                tempPlanGuide.Parameters = aPlanGuide.Parameters;
            }
            if (aPlanGuide.Hints != null)
            {
                tempPlanGuide.Hints = aPlanGuide.Hints;
            }
            if (aPlanGuide.Enable != TPGBoolStatus.Unkonw)
            {
                tempPlanGuide.Enable = aPlanGuide.Enable;
            }
            if (aPlanGuide.IsValid != TPGBoolStatus.Unkonw)
            {
                tempPlanGuide.IsValid = aPlanGuide.IsValid;
            }
            if (aPlanGuide.Status != TPlanGuideStatus.Null)
            {
                tempPlanGuide.Status = aPlanGuide.Status;
            }
            if (aPlanGuide.Message != null)
            {
                tempPlanGuide.Message = aPlanGuide.Message;
            }
            if (aPlanGuide.CreateDate != default(DateTime))
            {
                tempPlanGuide.CreateDate = aPlanGuide.CreateDate;
            }
            if (aPlanGuide.ModfiyDate != default(DateTime))
            {
                tempPlanGuide.ModfiyDate = aPlanGuide.ModfiyDate;
            }
        }

        /// <summary>
        /// For each returned guide with a message, puts a PlanGuideMessage (message and status) at
        /// the front of the equal guide's MessageList in aSession.
        /// </summary>
        public static void AddPlanGuidesMessageList(PGSession aSession, PGSession aReturnSession)
        {
            if (aSession == null || aSession.PlanGuides == null || aReturnSession == null || aReturnSession.PlanGuides == null)
            {
                return;
            }

            foreach (PlanGuide planGuide in aReturnSession.PlanGuides)
            {
                if (planGuide == null || string.IsNullOrEmpty(planGuide.Message))
                {
                    continue;
                }

                int tempIndex = aSession.PlanGuides.IndexOf(planGuide);
                if (tempIndex < 0)
                {
                    continue;
                }

                PlanGuide tempPlanGuide = aSession.PlanGuides[tempIndex];
                if (tempPlanGuide.MessageList == null)
                {
                    tempPlanGuide.MessageList = new ObservableCollection<PlanGuideMessage>();
                }

                PlanGuideMessage tempMessage = new PlanGuideMessage();
                tempMessage.Message = planGuide.Message;
                tempMessage.Status = planGuide.Status;
                tempPlanGuide.MessageList.Insert(0, tempMessage);
            }
        }

        /// <summary>
        /// Removes from aSession the guides the engine reports Deleted; the others stay.
        /// </summary>
        public static void RemovePlanGuides(PGSession aSession, PGSession aReturnSession)
        {
            if (aSession == null || aSession.PlanGuides == null || aReturnSession == null || aReturnSession.PlanGuides == null)
            {
                return;
            }

            foreach (PlanGuide planGuide in aReturnSession.PlanGuides)
            {
                if (planGuide != null && planGuide.Status == TPlanGuideStatus.Deleted)
                {
                    aSession.PlanGuides.Remove(planGuide);
                }
            }
        }

        /// <summary>
        /// The other guides of aSession whose query text equals that of a selected guide: the
        /// guides a drop of the selection affects too. Selected guides are not in the result.
        /// </summary>
        public static ObservableCollection<PlanGuide> DetachSameQueryTextPlanGuide(IEnumerable<PlanGuide> aSelectedPlanGuides, PGSession aSession)
        {
            ObservableCollection<PlanGuide> tempRelatedPlanGuides = new ObservableCollection<PlanGuide>();
            if (aSelectedPlanGuides == null || aSession == null || aSession.PlanGuides == null)
            {
                return tempRelatedPlanGuides;
            }

            List<PlanGuide> tempSelected = new List<PlanGuide>();
            HashSet<string> tempQueryTexts = new HashSet<string>(StringComparer.Ordinal);
            foreach (PlanGuide planGuide in aSelectedPlanGuides)
            {
                if (planGuide != null)
                {
                    tempSelected.Add(planGuide);
                    if (planGuide.QueryText != null)
                    {
                        tempQueryTexts.Add(planGuide.QueryText);
                    }
                }
            }

            foreach (PlanGuide planGuide in aSession.PlanGuides)
            {
                if (planGuide != null && planGuide.QueryText != null && tempQueryTexts.Contains(planGuide.QueryText)
                    && !tempSelected.Contains(planGuide) && !tempRelatedPlanGuides.Contains(planGuide))
                {
                    tempRelatedPlanGuides.Add(planGuide);
                }
            }
            return tempRelatedPlanGuides;
        }
        #endregion

        #region Text
        /// <summary>
        /// A text for one line: null gives an empty text, line breaks become spaces, and the
        /// result is trimmed.
        /// </summary>
        public static string TransForm(string aText)
        {
            if (aText == null)
            {
                return string.Empty;
            }
            return aText.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Trim();
        }
        #endregion
    }
}
