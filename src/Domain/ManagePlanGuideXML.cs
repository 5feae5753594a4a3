/*
 * Turns a collection of sessions, with their plan guides and each guide's message list, into XML
 * text and back. Write builds an element tree through WriteSession and WritePlanGuide, where
 * SetAttribute and AddText leave out null values, and then serializes it as one unindented line.
 * Read first locates a Sessions element: FindSessionsElement parses the whole text, searches it,
 * and unwraps a document carried as escaped text, and ReadSessionsElementFrom scans the raw text
 * when parsing fails. ReadSession and ReadPlanGuide then map attributes and child elements back,
 * and GetEnum, GetInt and GetDate turn missing or unreadable values into defaults. The class keeps
 * no state between calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide
{
    /// <summary>
    /// The sessions document the module and the engine exchange, which is also the format of the
    /// .qsosspg files that export, import and backups use:
    /// <code>
    /// &lt;Sessions&gt;
    ///   &lt;Session ID="…" SessionName="…" ConnectionProfile="…" Database="…" …&gt;
    ///     &lt;ErrorMessage&gt;…&lt;/ErrorMessage&gt;
    ///     &lt;PlanGuide ID="…" Name="…" ScopeType="SQL" Enable="True" …&gt;
    ///       &lt;QueryText&gt;…&lt;/QueryText&gt;&lt;ScopeBatch&gt;…&lt;/ScopeBatch&gt; …
    ///       &lt;MessageList&gt;&lt;PlanGuideMessage Status="…"&gt;&lt;Message&gt;…&lt;/Message&gt;&lt;/PlanGuideMessage&gt;&lt;/MessageList&gt;
    ///     &lt;/PlanGuide&gt;
    ///   &lt;/Session&gt;
    /// &lt;/Sessions&gt;
    /// </code>
    /// Scalars are attributes and texts are child elements, each named after its property. A null
    /// text is left out, so it reads back as null; an empty one reads back as empty. Line breaks
    /// are written as character references, so they read back unchanged. A missing MessageList
    /// reads back as an empty one.
    /// </summary>
    public static class ManagePlanGuideXML
    {
        #region Names
        /// <summary>
        /// Writing and reading use the same name constants, so renaming one changes the format in
        /// both directions, and text already written under the old name would read back without
        /// that value.
        /// </summary>
        private const string C_Sessions = "Sessions";
        private const string C_Session = "Session";
        private const string C_PlanGuide = "PlanGuide";
        private const string C_MessageList = "MessageList";
        private const string C_PlanGuideMessage = "PlanGuideMessage";

        /// <summary>
        /// C_ID and C_Status are also used by PlanGuide, and C_Status again by PlanGuideMessage;
        /// each is looked up only on its own element, so the names do not collide.
        /// </summary>
        private const string C_ID = "ID";
        private const string C_SessionName = "SessionName";
        private const string C_ConnectionProfile = "ConnectionProfile";
        private const string C_Database = "Database";
        private const string C_DefaultDatabase = "DefaultDatabase";
        private const string C_DisplayDatabase = "DisplayDatabase";
        private const string C_TargetFileName = "TargetFileName";
        private const string C_SourceFileName = "SourceFileName";
        private const string C_ActionForExistingPG = "ActionForExistingPG";
        private const string C_BackupExistingPGs = "BackupExistingPGs";
        private const string C_TargetConnectionProfile = "TargetConnectionProfile";
        private const string C_TargetDatabase = "TargetDatabase";
        private const string C_BackupExistingPGsForTarget = "BackupExistingPGsForTarget";
        private const string C_Status = "Status";
        private const string C_ErrorMessage = "ErrorMessage";
        private const string C_Backup = "Backup";
        private const string C_TotalPlanGuides = "TotalPlanGuides";

        /// <summary>
        /// C_Message names both the plan guide's own message and the text of each PlanGuideMessage.
        /// </summary>
        private const string C_Name = "Name";
        private const string C_ScopeType = "ScopeType";
        private const string C_QueryText = "QueryText";
        private const string C_ScopeBatch = "ScopeBatch";
        private const string C_ScopeSchema = "ScopeSchema";
        private const string C_ScopeObjectName = "ScopeObjectName";
        private const string C_ScopeObjectScript = "ScopeObjectScript";
        private const string C_Parameters = "Parameters";
        private const string C_Hints = "Hints";
        private const string C_Enable = "Enable";
        private const string C_IsValid = "IsValid";
        private const string C_Message = "Message";
        private const string C_CreateDate = "CreateDate";
        private const string C_ModfiyDate = "ModfiyDate";
        #endregion

        #region Write
        /// <summary>
        /// The sessions document of aSessions (an empty Sessions element for null). Null entries
        /// are left out.
        /// </summary>
        public static string Write(ObservableCollection<PGSession> aSessions)
        {
            // The root is created even when aSessions is null, so the result is then a
            // self-closing Sessions element rather than an empty string.
            XElement tempSessionsElement = new XElement(C_Sessions);
            if (aSessions != null)
            {
                foreach (PGSession session in aSessions)
                {
                    if (session != null)
                    {
                        tempSessionsElement.Add(WriteSession(session));
                    }
                }
            }

            // Leaving out the declaration matters because the result is placed inside another
            // element by AttachtoXMLCommand, and a declaration there would make the command
            // unreadable.
            XmlWriterSettings tempSettings = new XmlWriterSettings();
            tempSettings.OmitXmlDeclaration = true;
            tempSettings.Indent = false;
            // Entitize keeps \r and \n of texts and attributes through a read.
            tempSettings.NewLineHandling = NewLineHandling.Entitize;

            // The inner using has to close the XmlWriter before ToString runs, because the writer
            // can hold output that is written to the StringWriter only when it is flushed or
            // disposed.
            using (StringWriter tempStringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (XmlWriter tempWriter = XmlWriter.Create(tempStringWriter, tempSettings))
                {
                    tempSessionsElement.WriteTo(tempWriter);
                }
                return tempStringWriter.ToString();
            }
        }

        /// <summary>
        /// Text properties that can contain line breaks, such as ErrorMessage, become child
        /// elements, and scalars become attributes. The two counters are written with the invariant
        /// culture so that GetInt can read them back.
        /// </summary>
        private static XElement WriteSession(PGSession aSession)
        {
            XElement tempElement = new XElement(C_Session);
            SetAttribute(tempElement, C_ID, aSession.ID);
            SetAttribute(tempElement, C_SessionName, aSession.SessionName);
            SetAttribute(tempElement, C_ConnectionProfile, aSession.ConnectionProfile);
            SetAttribute(tempElement, C_Database, aSession.Database);
            SetAttribute(tempElement, C_DefaultDatabase, aSession.DefaultDatabase);
            SetAttribute(tempElement, C_DisplayDatabase, aSession.DisplayDatabase);
            SetAttribute(tempElement, C_TargetFileName, aSession.TargetFileName);
            SetAttribute(tempElement, C_SourceFileName, aSession.SourceFileName);
            // Enums are written by name. A TSessionStatus of Error may come out as "Error" or
            // "Failed", and both parse back to the same value, so the round trip holds either way.
            SetAttribute(tempElement, C_ActionForExistingPG, aSession.ActionForExistingPG.ToString());
            SetAttribute(tempElement, C_BackupExistingPGs, aSession.BackupExistingPGs);
            SetAttribute(tempElement, C_TargetConnectionProfile, aSession.TargetConnectionProfile);
            SetAttribute(tempElement, C_TargetDatabase, aSession.TargetDatabase);
            SetAttribute(tempElement, C_BackupExistingPGsForTarget, aSession.BackupExistingPGsForTarget);
            SetAttribute(tempElement, C_Status, aSession.Status.ToString());
            SetAttribute(tempElement, C_Backup, aSession.Backup.ToString(CultureInfo.InvariantCulture));
            SetAttribute(tempElement, C_TotalPlanGuides, aSession.TotalPlanGuides.ToString(CultureInfo.InvariantCulture));
            AddText(tempElement, C_ErrorMessage, aSession.ErrorMessage);

            if (aSession.PlanGuides != null)
            {
                foreach (PlanGuide planGuide in aSession.PlanGuides)
                {
                    if (planGuide != null)
                    {
                        tempElement.Add(WritePlanGuide(planGuide));
                    }
                }
            }
            return tempElement;
        }

        /// <summary>
        /// ScopeSchema and ScopeObjectName are attributes even though they are texts. A null one
        /// therefore leaves the attribute out, and an empty one is written as an empty attribute.
        /// </summary>
        private static XElement WritePlanGuide(PlanGuide aPlanGuide)
        {
            XElement tempElement = new XElement(C_PlanGuide);
            SetAttribute(tempElement, C_ID, aPlanGuide.ID);
            SetAttribute(tempElement, C_Name, aPlanGuide.Name);
            SetAttribute(tempElement, C_ScopeType, aPlanGuide.ScopeType.ToString());
            SetAttribute(tempElement, C_ScopeSchema, aPlanGuide.ScopeSchema);
            SetAttribute(tempElement, C_ScopeObjectName, aPlanGuide.ScopeObjectName);
            SetAttribute(tempElement, C_Enable, aPlanGuide.Enable.ToString());
            SetAttribute(tempElement, C_IsValid, aPlanGuide.IsValid.ToString());
            SetAttribute(tempElement, C_Status, aPlanGuide.Status.ToString());
            // The round-trip "o" format also writes an unset date as year 1 at midnight. GetDate
            // reads that back as default(DateTime), so AddOrMergePlanGuides still treats the date
            // as unset.
            SetAttribute(tempElement, C_CreateDate, aPlanGuide.CreateDate.ToString("o", CultureInfo.InvariantCulture));
            SetAttribute(tempElement, C_ModfiyDate, aPlanGuide.ModfiyDate.ToString("o", CultureInfo.InvariantCulture));
            AddText(tempElement, C_QueryText, aPlanGuide.QueryText);
            AddText(tempElement, C_ScopeBatch, aPlanGuide.ScopeBatch);
            AddText(tempElement, C_ScopeObjectScript, aPlanGuide.ScopeObjectScript);
            AddText(tempElement, C_Parameters, aPlanGuide.Parameters);
            AddText(tempElement, C_Hints, aPlanGuide.Hints);
            AddText(tempElement, C_Message, aPlanGuide.Message);

            // A null list writes no MessageList element, and an empty list writes an empty one.
            // The reader handles both the same way, because it only adds to the guide's existing
            // list.
            if (aPlanGuide.MessageList != null)
            {
                XElement tempListElement = new XElement(C_MessageList);
                foreach (PlanGuideMessage message in aPlanGuide.MessageList)
                {
                    // Null entries are dropped, so the list read back can be shorter than the one
                    // written.
                    if (message != null)
                    {
                        XElement tempMessageElement = new XElement(C_PlanGuideMessage);
                        SetAttribute(tempMessageElement, C_Status, message.Status.ToString());
                        AddText(tempMessageElement, C_Message, message.Message);
                        tempListElement.Add(tempMessageElement);
                    }
                }
                tempElement.Add(tempListElement);
            }
            return tempElement;
        }

        /// <summary>
        /// A null value means no attribute, so GetAttribute returns null. An empty string is
        /// written as an empty attribute and reads back as empty, which keeps null and empty apart.
        /// </summary>
        private static void SetAttribute(XElement aElement, string aName, string aValue)
        {
            if (aValue != null)
            {
                aElement.SetAttributeValue(aName, aValue);
            }
        }

        /// <summary>
        /// Same rule for child elements: null gives no element, and empty gives an empty element
        /// whose Value is the empty string.
        /// </summary>
        private static void AddText(XElement aElement, string aName, string aValue)
        {
            if (aValue != null)
            {
                aElement.Add(new XElement(aName, aValue));
            }
        }
        #endregion

        #region Read
        /// <summary>
        /// Reads the first Sessions element found anywhere in aXML (an engine message wraps it).
        /// aSessions, and the return value, are null when there is none.
        /// </summary>
        public static ObservableCollection<PGSession> Read(string aXML, out ObservableCollection<PGSession> aSessions)
        {
            // The out parameter and the return value are the same reference, so callers may use
            // either one.
            aSessions = null;
            XElement tempSessionsElement = FindSessionsElement(aXML);
            if (tempSessionsElement == null)
            {
                return aSessions;
            }

            aSessions = new ObservableCollection<PGSession>();
            // Only direct Session children are read, and any other children of Sessions are
            // ignored. A Sessions element with no Session children gives an empty collection, not
            // null.
            foreach (XElement sessionElement in tempSessionsElement.Elements(C_Session))
            {
                aSessions.Add(ReadSession(sessionElement));
            }
            return aSessions;
        }

        /// <summary>
        /// Parses the whole text and looks for the element. When the text is not one XML document,
        /// or holds the document as escaped text, the element is read from where it starts.
        /// </summary>
        private static XElement FindSessionsElement(string aXML)
        {
            // This ordinal check skips parsing when the name does not occur at all. Text that
            // contains "Sessions" only as data still passes the check and ends with null further
            // down.
            if (string.IsNullOrEmpty(aXML) || aXML.IndexOf(C_Sessions, StringComparison.Ordinal) < 0)
            {
                return null;
            }

            try
            {
                // PreserveWhitespace keeps text nodes made only of whitespace. Without it, a Hints
                // value of a few spaces would read back as empty.
                XDocument tempDocument = XDocument.Parse(aXML, LoadOptions.PreserveWhitespace);
                if (tempDocument.Root.Name.LocalName == C_Sessions)
                {
                    return tempDocument.Root;
                }
                // Descendants runs in document order, so the first Sessions element wins. For
                // example, given a Command element wrapping a Sessions element, the inner one is
                // returned.
                foreach (XElement element in tempDocument.Root.Descendants())
                {
                    if (element.Name.LocalName == C_Sessions)
                    {
                        return element;
                    }
                }
                // When the message carries the document as escaped text, the root's Value is that
                // text unescaped, so it is searched again. Value lacks at least the root's own
                // tags and is therefore shorter, so the recursion ends.
                if (tempDocument.Root.Value != aXML)
                {
                    return FindSessionsElement(tempDocument.Root.Value);
                }
                return null;
            }
            catch (XmlException)
            {
                // This is reached when the text is not one well-formed document, for instance a
                // line of plain text followed by the Sessions element.
                return ReadSessionsElementFrom(aXML);
            }
        }

        /// <summary>
        /// Each match of "&lt;Sessions" is tried in turn. A match counts only when the next
        /// character is '&gt;', '/' or whitespace, so a name such as "SessionsX" is skipped.
        /// Fragment conformance plus XNode.ReadFrom reads just that one element, so any text after
        /// it is never parsed.
        /// </summary>
        private static XElement ReadSessionsElementFrom(string aText)
        {
            int tempStart = 0;
            while ((tempStart = aText.IndexOf("<" + C_Sessions, tempStart, StringComparison.Ordinal)) >= 0)
            {
                // Example: in "log: <Sessions/> done" the match starts at 5, and tempNext is 5 + 8
                // + 1 = 14, the '/'. A match at the very end of the text fails the length test and
                // is skipped.
                int tempNext = tempStart + C_Sessions.Length + 1;
                if (tempNext < aText.Length && (aText[tempNext] == '>' || aText[tempNext] == '/' || char.IsWhiteSpace(aText[tempNext])))
                {
                    try
                    {
                        XmlReaderSettings tempSettings = new XmlReaderSettings();
                        tempSettings.ConformanceLevel = ConformanceLevel.Fragment;
                        using (XmlReader tempReader = XmlReader.Create(new StringReader(aText.Substring(tempStart)), tempSettings))
                        {
                            tempReader.MoveToContent();
                            return (XElement)XNode.ReadFrom(tempReader);
                        }
                    }
                    catch (XmlException)
                    {
                        // Not a readable element here; look further on.
                    }
                }
                // Moving past the matched name after a failed read stops the same position from
                // matching again. A later "<Sessions" inside a broken element still gets its own
                // try.
                tempStart = tempNext;
            }
            return null;
        }

        /// <summary>
        /// Missing attributes read as null, enums as their 0 value, and counters as 0. Guides are
        /// added to the PlanGuides collection that the new PGSession already holds.
        /// </summary>
        private static PGSession ReadSession(XElement aElement)
        {
            PGSession tempSession = new PGSession();
            tempSession.ID = GetAttribute(aElement, C_ID);
            tempSession.SessionName = GetAttribute(aElement, C_SessionName);
            tempSession.ConnectionProfile = GetAttribute(aElement, C_ConnectionProfile);
            tempSession.Database = GetAttribute(aElement, C_Database);
            tempSession.DefaultDatabase = GetAttribute(aElement, C_DefaultDatabase);
            tempSession.DisplayDatabase = GetAttribute(aElement, C_DisplayDatabase);
            tempSession.TargetFileName = GetAttribute(aElement, C_TargetFileName);
            tempSession.SourceFileName = GetAttribute(aElement, C_SourceFileName);
            // A missing or unknown action reads as Skip, the 0 value, so text without this
            // attribute never selects overwriting.
            tempSession.ActionForExistingPG = GetEnum<TActionForExistPGS>(aElement, C_ActionForExistingPG);
            tempSession.BackupExistingPGs = GetAttribute(aElement, C_BackupExistingPGs);
            tempSession.TargetConnectionProfile = GetAttribute(aElement, C_TargetConnectionProfile);
            tempSession.TargetDatabase = GetAttribute(aElement, C_TargetDatabase);
            tempSession.BackupExistingPGsForTarget = GetAttribute(aElement, C_BackupExistingPGsForTarget);
            // Either "Error" or "Failed" gives the Error value.
            tempSession.Status = GetEnum<TSessionStatus>(aElement, C_Status);
            tempSession.ErrorMessage = GetText(aElement, C_ErrorMessage);
            tempSession.Backup = GetInt(aElement, C_Backup);
            tempSession.TotalPlanGuides = GetInt(aElement, C_TotalPlanGuides);

            foreach (XElement planGuideElement in aElement.Elements(C_PlanGuide))
            {
                tempSession.PlanGuides.Add(ReadPlanGuide(planGuideElement));
            }
            return tempSession;
        }

        /// <summary>
        /// Mirrors WritePlanGuide. Message is the guide's latest message, while MessageList is read
        /// separately as the stored history.
        /// </summary>
        private static PlanGuide ReadPlanGuide(XElement aElement)
        {
            PlanGuide tempPlanGuide = new PlanGuide();
            tempPlanGuide.ID = GetAttribute(aElement, C_ID);
            tempPlanGuide.Name = GetAttribute(aElement, C_Name);
            tempPlanGuide.ScopeType = GetEnum<TScopeType>(aElement, C_ScopeType);
            tempPlanGuide.ScopeSchema = GetAttribute(aElement, C_ScopeSchema);
            tempPlanGuide.ScopeObjectName = GetAttribute(aElement, C_ScopeObjectName);
            tempPlanGuide.Enable = GetEnum<TPGBoolStatus>(aElement, C_Enable);
            tempPlanGuide.IsValid = GetEnum<TPGBoolStatus>(aElement, C_IsValid);
            tempPlanGuide.Status = GetEnum<TPlanGuideStatus>(aElement, C_Status);
            tempPlanGuide.CreateDate = GetDate(aElement, C_CreateDate);
            tempPlanGuide.ModfiyDate = GetDate(aElement, C_ModfiyDate);
            tempPlanGuide.QueryText = GetText(aElement, C_QueryText);
            tempPlanGuide.ScopeBatch = GetText(aElement, C_ScopeBatch);
            tempPlanGuide.ScopeObjectScript = GetText(aElement, C_ScopeObjectScript);
            tempPlanGuide.Parameters = GetText(aElement, C_Parameters);
            tempPlanGuide.Hints = GetText(aElement, C_Hints);
            tempPlanGuide.Message = GetText(aElement, C_Message);

            // Only the first MessageList element is read. A PlanGuideMessage without a readable
            // Status gets TPlanGuideStatus.Null.
            XElement tempListElement = aElement.Element(C_MessageList);
            if (tempListElement != null)
            {
                foreach (XElement messageElement in tempListElement.Elements(C_PlanGuideMessage))
                {
                    PlanGuideMessage tempMessage = new PlanGuideMessage();
                    tempMessage.Status = GetEnum<TPlanGuideStatus>(messageElement, C_Status);
                    tempMessage.Message = GetText(messageElement, C_Message);
                    tempPlanGuide.MessageList.Add(tempMessage);
                }
            }
            return tempPlanGuide;
        }

        /// <summary>
        /// Returns null for an absent attribute and the empty string for an empty one. SetAttribute
        /// relies on this to carry null through a round trip.
        /// </summary>
        private static string GetAttribute(XElement aElement, string aName)
        {
            XAttribute tempAttribute = aElement.Attribute(aName);
            return tempAttribute == null ? null : tempAttribute.Value;
        }

        /// <summary>
        /// Value joins every text below the element, with character references already decoded. For
        /// the plain text elements written here, that is the stored string.
        /// </summary>
        private static string GetText(XElement aElement, string aName)
        {
            XElement tempElement = aElement.Element(aName);
            return tempElement == null ? null : tempElement.Value;
        }

        /// <summary>
        /// A missing or unknown name gives the enum's 0 value.
        /// </summary>
        private static T GetEnum<T>(XElement aElement, string aName) where T : struct
        {
            T tempValue;
            string tempText = GetAttribute(aElement, aName);
            // Parsing ignores case, so "true" and "TRUE" both give TPGBoolStatus.True, and "yes"
            // gives YES.
            if (tempText == null || !Enum.TryParse<T>(tempText, true, out tempValue))
            {
                tempValue = default(T);
            }
            return tempValue;
        }

        private static int GetInt(XElement aElement, string aName)
        {
            int tempValue;
            string tempText = GetAttribute(aElement, aName);
            // NumberStyles.Integer allows surrounding whitespace and a sign. A text such as "12a",
            // or one too large for an int, gives 0 instead of an exception.
            if (tempText == null || !int.TryParse(tempText, NumberStyles.Integer, CultureInfo.InvariantCulture, out tempValue))
            {
                tempValue = 0;
            }
            return tempValue;
        }

        private static DateTime GetDate(XElement aElement, string aName)
        {
            DateTime tempValue;
            string tempText = GetAttribute(aElement, aName);
            // RoundtripKind keeps the Kind that the "o" text records: a trailing Z gives a UTC
            // value, and no zone marker gives Unspecified. Text that cannot be read gives
            // default(DateTime), which the merge rules treat as unset.
            if (tempText == null || !DateTime.TryParse(tempText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out tempValue))
            {
                tempValue = default(DateTime);
            }
            return tempValue;
        }
        #endregion
    }
}
