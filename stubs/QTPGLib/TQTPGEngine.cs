// Stand-in for the native plan guide engine QTPGLib.dll: takes the module's XML commands
// (<Command Name="…"><Sessions>…</Sessions></Command>) and answers with <Message Type="…"> replies,
// working on the SQL Server stand-in (TSQLServerStandIn) instead of a live SQL Server.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace QTPGLib
{
    /// <summary>
    /// The plan guide engine. Every command answers a Start message, then its Result messages (each
    /// a Sessions document) or an Error message (its text), then a Normal message; so a handler that
    /// releases its work on Normal always does. The connected sessions are kept by ID, process-wide.
    /// </summary>
    public class TQTPGEngine
    {
        #region Constants

        private const string C_Command = "Command";
        private const string C_Name = "Name";
        private const string C_Start = "Start";
        private const string C_Result = "Result";
        private const string C_Normal = "Normal";
        private const string C_Error = "Error";

        #endregion Constants

        #region Private Static Variables

        /// <summary>
        /// The connected sessions by ID (their connection profile and database).
        /// </summary>
        private static readonly Dictionary<string, PGSession> FSessions = new Dictionary<string, PGSession>();

        #endregion Private Static Variables

        #region Private Instance Variables

        /// <summary>
        /// The replies of the command being executed.
        /// </summary>
        private List<string> FReplies;

        #endregion Private Instance Variables

        #region Public Methods

        /// <summary>
        /// Executes one command.
        /// </summary>
        /// <param name="aCommandXML">&lt;Command Name="…"&gt; holding a Sessions document.</param>
        /// <returns>The reply messages, in order.</returns>
        public List<string> Execute(string aCommandXML)
        {
            FReplies = new List<string>();
            FReplies.Add(Message(C_Start, null));
            string lError;
            try
            {
                ManagePlanGuideCommand lCommand;
                ObservableCollection<PGSession> lSessions;
                lError = ParseCommand(aCommandXML, out lCommand, out lSessions);
                if (lError == null)
                {
                    foreach (PGSession lSession in lSessions)
                    {
                        lError = ExecuteCommand(lCommand, lSession);
                        if (lError != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lError = ex.Message;
            }
            if (lError != null)
            {
                FReplies.Add(Message(C_Error, lError));
            }
            FReplies.Add(Message(C_Normal, null));
            return FReplies;
        }

        #endregion Public Methods

        #region Command Dispatch

        /// <summary>
        /// Reads the command name (any name of the value) and the sessions; an error text when
        /// the command cannot be read.
        /// </summary>
        private static string ParseCommand(string aCommandXML, out ManagePlanGuideCommand aCommand, out ObservableCollection<PGSession> aSessions)
        {
            aCommand = default(ManagePlanGuideCommand);
            aSessions = null;
            if (string.IsNullOrWhiteSpace(aCommandXML))
            {
                return "The engine received an empty command.";
            }
            XElement lCommandElement;
            try
            {
                XElement lRoot = XDocument.Parse(aCommandXML).Root;
                lCommandElement = lRoot.Name.LocalName == C_Command ? lRoot : lRoot.Descendants(C_Command).FirstOrDefault();
            }
            catch (XmlException ex)
            {
                return "The engine received a command that is not XML: " + ex.Message;
            }
            if (lCommandElement == null || lCommandElement.Attribute(C_Name) == null)
            {
                return "The engine received no Command element with a Name.";
            }
            string lName = lCommandElement.Attribute(C_Name).Value;
            try
            {
                aCommand = (ManagePlanGuideCommand)Enum.Parse(typeof(ManagePlanGuideCommand), lName, true);
            }
            catch (ArgumentException)
            {
                return "The engine does not know the command '" + lName + "'.";
            }
            ManagePlanGuideXML.Read(aCommandXML, out aSessions);
            if (aSessions == null || aSessions.Count == 0)
            {
                return "The command '" + lName + "' carries no session.";
            }
            return null;
        }

        /// <summary>
        /// Executes a command for one session; an error text when it fails as a whole.
        /// </summary>
        private string ExecuteCommand(ManagePlanGuideCommand aCommand, PGSession aSession)
        {
            switch (aCommand)
            {
                case ManagePlanGuideCommand.ConnectToDatabase:
                    return ConnectToDatabase(aSession);
                case ManagePlanGuideCommand.DisconnectFromDatabase:
                    return DisconnectFromDatabase(aSession);
                case ManagePlanGuideCommand.MergeSession:
                    return MergeSession(aSession);
                case ManagePlanGuideCommand.GetSessionScript:
                    return GetSessionScript(aSession);
                case ManagePlanGuideCommand.ListPlanGuide:
                    return ListPlanGuide(aSession);
                case ManagePlanGuideCommand.EnablePlanGuides:
                    return SetPlanGuidesEnable(aSession, true);
                case ManagePlanGuideCommand.DisablePlanGuides:
                    return SetPlanGuidesEnable(aSession, false);
                case ManagePlanGuideCommand.CheckPlanGuideValidity:
                    return CheckPlanGuideValidity(aSession);
                case ManagePlanGuideCommand.DeletePlanGuides:
                    return DeletePlanGuides(aSession);
                case ManagePlanGuideCommand.ExportPlanGuide:
                    return ExportPlanGuide(aSession);
                case ManagePlanGuideCommand.ImportPlanGuide:
                    AnswerCopyError(aSession, ImportPlanGuide(aSession));
                    return null;
                case ManagePlanGuideCommand.PGMigrate:
                    AnswerCopyError(aSession, MigratePlanGuide(aSession));
                    return null;
                case ManagePlanGuideCommand.CreatePlanGuide:
                case ManagePlanGuideCommand.CreatePlanGuideSQL:
                    return CreatePlanGuides(aSession, false);
                case ManagePlanGuideCommand.ReplacePlanGuide:
                case ManagePlanGuideCommand.ReplacePlanGuideNoIntrusive:
                    return CreatePlanGuides(aSession, true);
                default:
                    return "The engine does not support the command '" + aCommand + "'.";
            }
        }

        #endregion Command Dispatch

        #region Session Commands

        /// <summary>
        /// Connects a session to its database (the server's current one when none is given) and
        /// returns it with a new ID.
        /// </summary>
        private string ConnectToDatabase(PGSession aSession)
        {
            TStandInDatabase lDatabase;
            string lError = ServerDatabase(aSession.ConnectionProfile, aSession.Database, out lDatabase);
            if (lError != null)
            {
                return lError;
            }

            PGSession lSession = ResultSession(aSession, new PlanGuide[0]);
            lSession.ID = Guid.NewGuid().ToString();
            lSession.Database = lDatabase.Name;
            lSession.Status = TSessionStatus.Normal;
            lSession.ErrorMessage = null;
            FSessions[lSession.ID] = lSession.Clone();

            AddResult(lSession);
            return null;
        }

        /// <summary>
        /// Disconnects a session and returns it.
        /// </summary>
        private string DisconnectFromDatabase(PGSession aSession)
        {
            if (aSession.ID != null)
            {
                FSessions.Remove(aSession.ID);
            }
            AddResult(ResultSession(aSession, new PlanGuide[0]));
            return null;
        }

        /// <summary>
        /// Switches a connected session to the session's database and returns it.
        /// </summary>
        private string MergeSession(PGSession aSession)
        {
            PGSession lStored;
            if (aSession.ID == null || !FSessions.TryGetValue(aSession.ID, out lStored))
            {
                return "The session is not connected.";
            }
            TStandInDatabase lDatabase;
            string lError = ServerDatabase(lStored.ConnectionProfile, aSession.Database, out lDatabase);
            if (lError != null)
            {
                return lError;
            }
            lStored.Database = lDatabase.Name;

            PGSession lSession = ResultSession(aSession, new PlanGuide[0]);
            lSession.Database = lDatabase.Name;
            AddResult(lSession);
            return null;
        }

        /// <summary>
        /// Returns the session's guides, each with the definition of its scope object in
        /// ScopeObjectScript (empty, with a message, when the object does not exist).
        /// </summary>
        private string GetSessionScript(PGSession aSession)
        {
            return AnswerEachPlanGuide(aSession, false, (aDatabase, aSent, aStored) =>
            {
                PlanGuide lResult = aSent.Clone();
                string lSchema = string.IsNullOrEmpty(aSent.ScopeObjectName) && aStored != null ? aStored.ScopeSchema : aSent.ScopeSchema;
                string lObjectName = string.IsNullOrEmpty(aSent.ScopeObjectName) && aStored != null ? aStored.ScopeObjectName : aSent.ScopeObjectName;
                TStandInObject lObject = aDatabase.FindObject(lSchema, lObjectName);
                if (string.IsNullOrWhiteSpace(lObjectName))
                {
                    lResult.ScopeObjectScript = string.Empty;
                    lResult.Message = "The plan guide '" + aSent.Name + "' has no scope object.";
                }
                else if (lObject == null)
                {
                    lResult.ScopeObjectScript = string.Empty;
                    lResult.Message = MissingObject(lSchema, lObjectName, aDatabase);
                }
                else
                {
                    lResult.ScopeObjectScript = lObject.Definition;
                }
                return lResult;
            });
        }

        #endregion Session Commands

        #region Plan Guide Commands

        /// <summary>
        /// Returns every plan guide of the session's database.
        /// </summary>
        private string ListPlanGuide(PGSession aSession)
        {
            TStandInDatabase lDatabase;
            string lError = OpenDatabase(aSession, out lDatabase);
            if (lError != null)
            {
                return lError;
            }
            AddResult(ResultSession(aSession, lDatabase.PlanGuides.Select(g => ToPlanGuide(g))));
            return null;
        }

        /// <summary>
        /// Enables or disables the session's guides.
        /// </summary>
        private string SetPlanGuidesEnable(PGSession aSession, bool aEnable)
        {
            return AnswerEachPlanGuide(aSession, false, (aDatabase, aSent, aStored) =>
            {
                if (aStored == null)
                {
                    return NotFound(aSent, aDatabase);
                }
                if (aStored.Enable != aEnable)
                {
                    aStored.Enable = aEnable;
                    aStored.Modified = DateTime.Now;
                }
                return ToPlanGuide(aStored);
            });
        }

        /// <summary>
        /// Validates the session's guides: an OBJECT guide is valid when its object exists and the
        /// object's text contains the guide's query text; a SQL, TEMPLATE or BATCH guide when its
        /// hints begin with OPTION.
        /// </summary>
        private string CheckPlanGuideValidity(PGSession aSession)
        {
            return AnswerEachPlanGuide(aSession, false, (aDatabase, aSent, aStored) =>
            {
                if (aStored == null)
                {
                    PlanGuide lMissing = NotFound(aSent, aDatabase);
                    lMissing.IsValid = TPGBoolStatus.NO;
                    return lMissing;
                }
                string lWhy = InvalidReason(aDatabase, aStored);
                PlanGuide lResult = ToPlanGuide(aStored);
                lResult.IsValid = lWhy == null ? TPGBoolStatus.YES : TPGBoolStatus.NO;
                if (lWhy != null)
                {
                    lResult.Status = TPlanGuideStatus.Validate_Failed;
                    lResult.Message = lWhy;
                }
                return lResult;
            });
        }

        /// <summary>
        /// Writes the session's guides to TargetFileName when it is set, then deletes them.
        /// </summary>
        private string DeletePlanGuides(PGSession aSession)
        {
            return AnswerEachPlanGuide(aSession, true, (aDatabase, aSent, aStored) =>
            {
                if (aStored == null)
                {
                    PlanGuide lMissing = NotFound(aSent, aDatabase);
                    lMissing.Status = TPlanGuideStatus.Deleted_Failed;
                    return lMissing;
                }
                PlanGuide lResult = ToPlanGuide(aStored);
                lResult.ID = aSent.ID ?? lResult.ID;
                lResult.Status = TPlanGuideStatus.Deleted;
                aDatabase.RemovePlanGuide(aStored);
                return lResult;
            });
        }

        /// <summary>
        /// Writes the session's guides (as the server has them) to TargetFileName.
        /// </summary>
        private string ExportPlanGuide(PGSession aSession)
        {
            if (string.IsNullOrWhiteSpace(aSession.TargetFileName))
            {
                return "No file to export the plan guides to was given.";
            }
            return AnswerEachPlanGuide(aSession, true,
                (aDatabase, aSent, aStored) => aStored == null ? NotFound(aSent, aDatabase) : ToPlanGuide(aStored));
        }

        /// <summary>
        /// Creates (or, with aReplace, replaces) the session's guides in its database.
        /// </summary>
        private string CreatePlanGuides(PGSession aSession, bool aReplace)
        {
            return AnswerEachPlanGuide(aSession, false, (aDatabase, aSent, aStored) =>
            {
                TStandInPlanGuide lCreated;
                PlanGuide lResult = CreatePlanGuide(aDatabase, aSent, aReplace, out lCreated);
                if (lCreated != null)
                {
                    lResult.ID = lCreated.ID.ToString(CultureInfo.InvariantCulture);
                }
                else if (lResult.Status == TPlanGuideStatus.Existing)
                {
                    lResult.ID = aDatabase.FindPlanGuide(aSent.Name).ID.ToString(CultureInfo.InvariantCulture);
                }
                return lResult;
            });
        }

        /// <summary>
        /// Opens the session's database and answers one guide per sent guide: what aAnswer makes of
        /// the database, the sent guide and the stored guide it names (null when none). With
        /// aWriteFile and a TargetFileName, the stored guides the session names are written there first.
        /// </summary>
        private string AnswerEachPlanGuide(PGSession aSession, bool aWriteFile, Func<TStandInDatabase, PlanGuide, TStandInPlanGuide, PlanGuide> aAnswer)
        {
            TStandInDatabase lDatabase;
            string lError = OpenDatabase(aSession, out lDatabase);
            if (lError == null && aWriteFile && !string.IsNullOrWhiteSpace(aSession.TargetFileName))
            {
                List<PlanGuide> lStored = aSession.PlanGuides.Select(g => FindPlanGuide(lDatabase, g)).Where(g => g != null)
                    .Select(g => ToPlanGuide(g)).ToList();
                lError = WritePlanGuideFile(aSession.TargetFileName, FileSession(aSession, aSession.ConnectionProfile, lDatabase.Name, lStored));
            }
            if (lError != null)
            {
                return lError;
            }

            List<PlanGuide> lResults = new List<PlanGuide>();
            foreach (PlanGuide lSent in aSession.PlanGuides)
            {
                lResults.Add(aAnswer(lDatabase, lSent, FindPlanGuide(lDatabase, lSent)));
            }
            AddResult(ResultSession(aSession, lResults));
            return null;
        }

        #endregion Plan Guide Commands

        #region Copy (Import, Migrate)

        /// <summary>
        /// Imports the guides of SourceFileName into the session's database; an error text when
        /// the database or the file cannot be read.
        /// </summary>
        private string ImportPlanGuide(PGSession aSession)
        {
            TStandInDatabase lDatabase;
            List<PlanGuide> lIncoming = null;
            string lError = OpenDatabase(aSession, out lDatabase) ?? ReadPlanGuideFile(aSession.SourceFileName, out lIncoming);
            return lError ?? CopyPlanGuides(aSession, lIncoming, lDatabase, aSession.ConnectionProfile, aSession.BackupExistingPGs);
        }

        /// <summary>
        /// Copies the session's guides (as the source server has them) into TargetConnectionProfile
        /// / TargetDatabase (the target's current database when none is given). The results keep the
        /// source IDs. An error text when the target cannot be opened.
        /// </summary>
        private string MigratePlanGuide(PGSession aSession)
        {
            TStandInDatabase lTarget;
            string lError = ServerDatabase(aSession.TargetConnectionProfile, aSession.TargetDatabase, out lTarget);
            if (lError != null)
            {
                return lError;
            }

            TStandInDatabase lSource;
            lError = OpenDatabase(aSession, out lSource);
            List<PlanGuide> lIncoming = new List<PlanGuide>();
            foreach (PlanGuide lSent in aSession.PlanGuides)
            {
                TStandInPlanGuide lStored = lError == null ? FindPlanGuide(lSource, lSent) : null;
                PlanGuide lGuide = lStored == null ? lSent.Clone() : ToPlanGuide(lStored);
                lGuide.ID = lSent.ID ?? lGuide.ID;
                lIncoming.Add(lGuide);
            }
            return CopyPlanGuides(aSession, lIncoming, lTarget, aSession.TargetConnectionProfile, aSession.BackupExistingPGsForTarget);
        }

        /// <summary>
        /// Backs up the target's guides that share a name with an incoming one (when a backup file
        /// is given), reports the count, then creates each incoming guide and reports it: Created,
        /// Replaced (OverWrite), Existing (Skip) or Created_Failed. An error text when the backup
        /// cannot be written.
        /// </summary>
        private string CopyPlanGuides(PGSession aSession, List<PlanGuide> aIncoming, TStandInDatabase aTarget,
            string aTargetProfile, string aBackupFile)
        {
            int lBackup = 0;
            if (!string.IsNullOrWhiteSpace(aBackupFile))
            {
                List<PlanGuide> lExisting = aTarget.PlanGuides
                    .Where(g => aIncoming.Any(p => string.Equals(p.Name, g.Name, StringComparison.OrdinalIgnoreCase)))
                    .Select(g => ToPlanGuide(g))
                    .ToList();
                string lError = WritePlanGuideFile(aBackupFile, FileSession(aSession, aTargetProfile, aTarget.Name, lExisting));
                if (lError != null)
                {
                    return lError;
                }
                lBackup = lExisting.Count;
            }

            PGSession lCount = ResultSession(aSession, new PlanGuide[0]);
            lCount.TotalPlanGuides = aIncoming.Count;
            lCount.Backup = lBackup;
            AddResult(lCount);

            for (int i = 0; i < aIncoming.Count; i++)
            {
                PlanGuide lIncoming = aIncoming[i];
                TStandInPlanGuide lCreated;
                PlanGuide lResult = CreatePlanGuide(aTarget, lIncoming, aSession.ActionForExistingPG == TActionForExistPGS.OverWrite, out lCreated);
                lResult.ID = string.IsNullOrEmpty(lIncoming.ID) ? (i + 1).ToString(CultureInfo.InvariantCulture) : lIncoming.ID;

                PGSession lSession = ResultSession(aSession, new PlanGuide[] { lResult });
                lSession.TotalPlanGuides = aIncoming.Count;
                lSession.Backup = lBackup;
                AddResult(lSession);
            }
            return null;
        }

        /// <summary>
        /// Answers an import or migrate that failed (aError set) with a session with no guides,
        /// Status Error and the error text.
        /// </summary>
        private void AnswerCopyError(PGSession aSession, string aError)
        {
            if (aError != null)
            {
                PGSession lSession = ResultSession(aSession, new PlanGuide[0]);
                lSession.Status = TSessionStatus.Error;
                lSession.ErrorMessage = aError;
                AddResult(lSession);
            }
        }

        /// <summary>
        /// Creates one guide in a database. A guide of that name that exists already is replaced
        /// when aReplace, else reported Existing; an OBJECT guide whose object is missing is
        /// reported Created_Failed. The result is a copy of the guide with its status, message and
        /// the created guide's dates; aCreated is the created guide (null when none was).
        /// </summary>
        private static PlanGuide CreatePlanGuide(TStandInDatabase aDatabase, PlanGuide aPlanGuide, bool aReplace,
            out TStandInPlanGuide aCreated)
        {
            aCreated = null;
            PlanGuide lResult = aPlanGuide.Clone();
            lResult.MessageList.Clear();
            lResult.Message = null;
            lResult.ScopeObjectScript = null;
            lResult.IsValid = TPGBoolStatus.Unkonw;
            if (lResult.Enable == TPGBoolStatus.Unkonw)
            {
                lResult.Enable = TPGBoolStatus.True;
            }

            if (string.IsNullOrWhiteSpace(aPlanGuide.Name))
            {
                lResult.Status = TPlanGuideStatus.Created_Failed;
                lResult.Message = "The plan guide has no name.";
                return lResult;
            }

            TStandInPlanGuide lExisting = aDatabase.FindPlanGuide(aPlanGuide.Name);
            if (lExisting != null && !aReplace)
            {
                lResult.Status = TPlanGuideStatus.Existing;
                lResult.Message = "A plan guide named '" + aPlanGuide.Name + "' already exists in database '" + aDatabase.Name + "'.";
                return lResult;
            }
            if (aPlanGuide.ScopeType == TScopeType.OBJECT && aDatabase.FindObject(aPlanGuide.ScopeSchema, aPlanGuide.ScopeObjectName) == null)
            {
                lResult.Status = TPlanGuideStatus.Created_Failed;
                lResult.Message = MissingObject(aPlanGuide.ScopeSchema, aPlanGuide.ScopeObjectName, aDatabase);
                return lResult;
            }

            if (lExisting != null)
            {
                aDatabase.RemovePlanGuide(lExisting);
            }
            aCreated = aDatabase.AddPlanGuide(ToStandIn(lResult));
            lResult.CreateDate = aCreated.Created;
            lResult.ModfiyDate = aCreated.Modified;
            lResult.Status = lExisting != null ? TPlanGuideStatus.Replaced : TPlanGuideStatus.Created;
            return lResult;
        }

        #endregion Copy (Import, Migrate)

        #region Helpers

        /// <summary>
        /// The server and database of a session: a connected session's own, else the ones its
        /// ConnectionProfile and Database name (the server's current database when none is given).
        /// </summary>
        private static string OpenDatabase(PGSession aSession, out TStandInDatabase aDatabase)
        {
            PGSession lStored;
            if (aSession.ID != null && FSessions.TryGetValue(aSession.ID, out lStored))
            {
                return ServerDatabase(lStored.ConnectionProfile, lStored.Database, out aDatabase);
            }
            return ServerDatabase(aSession.ConnectionProfile, aSession.Database, out aDatabase);
        }

        /// <summary>
        /// The database of the server aProfile names (the server's current one when aDatabaseName
        /// is empty); an error text when the server cannot be connected or has no such database.
        /// </summary>
        private static string ServerDatabase(string aProfile, string aDatabaseName, out TStandInDatabase aDatabase)
        {
            aDatabase = null;
            TStandInServer lServer = TSQLServerStandIn.FindServer(aProfile);
            if (lServer == null)
            {
                return "Cannot connect to the server of '" + aProfile + "'.";
            }
            string lName = string.IsNullOrWhiteSpace(aDatabaseName) ? lServer.CurrentDatabase : aDatabaseName;
            aDatabase = lServer.FindDatabase(lName);
            return aDatabase == null ? "The database '" + lName + "' does not exist on server " + lServer.Name + "." : null;
        }

        /// <summary>
        /// The stored guide a sent guide names: by ID, else by name.
        /// </summary>
        private static TStandInPlanGuide FindPlanGuide(TStandInDatabase aDatabase, PlanGuide aPlanGuide)
        {
            return aDatabase.FindPlanGuideByID(aPlanGuide.ID) ?? aDatabase.FindPlanGuide(aPlanGuide.Name);
        }

        /// <summary>
        /// Why a stored guide is invalid, or null when it is valid.
        /// </summary>
        private static string InvalidReason(TStandInDatabase aDatabase, TStandInPlanGuide aPlanGuide)
        {
            if (string.Equals(aPlanGuide.ScopeType, TScopeType.OBJECT.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                TStandInObject lObject = aDatabase.FindObject(aPlanGuide.ScopeSchema, aPlanGuide.ScopeObjectName);
                if (lObject == null)
                {
                    return MissingObject(aPlanGuide.ScopeSchema, aPlanGuide.ScopeObjectName, aDatabase);
                }
                if (!lObject.ContainsStatement(aPlanGuide.QueryText))
                {
                    return "The query text is not found in the scope object " + ObjectName(aPlanGuide.ScopeSchema, aPlanGuide.ScopeObjectName) + ".";
                }
                return null;
            }
            string lHints = aPlanGuide.Hints == null ? string.Empty : aPlanGuide.Hints.TrimStart();
            if (!lHints.StartsWith("OPTION", StringComparison.OrdinalIgnoreCase))
            {
                return "The hints must begin with OPTION: " + aPlanGuide.Hints;
            }
            return null;
        }

        /// <summary>
        /// A stored guide as the module sees it (and as a .qsosspg file holds it): not validated,
        /// with no status or message.
        /// </summary>
        private static PlanGuide ToPlanGuide(TStandInPlanGuide aPlanGuide)
        {
            PlanGuide lPlanGuide = new PlanGuide();
            lPlanGuide.ID = aPlanGuide.ID.ToString(CultureInfo.InvariantCulture);
            lPlanGuide.Name = aPlanGuide.Name;
            TScopeType lScopeType;
            lPlanGuide.ScopeType = Enum.TryParse<TScopeType>(aPlanGuide.ScopeType, true, out lScopeType) ? lScopeType : TScopeType.SQL;
            lPlanGuide.ScopeSchema = aPlanGuide.ScopeSchema;
            lPlanGuide.ScopeObjectName = aPlanGuide.ScopeObjectName;
            lPlanGuide.QueryText = aPlanGuide.QueryText;
            lPlanGuide.ScopeBatch = aPlanGuide.ScopeBatch;
            lPlanGuide.Parameters = aPlanGuide.Parameters;
            lPlanGuide.Hints = aPlanGuide.Hints;
            lPlanGuide.Enable = aPlanGuide.Enable ? TPGBoolStatus.True : TPGBoolStatus.False;
            lPlanGuide.CreateDate = aPlanGuide.Created;
            lPlanGuide.ModfiyDate = aPlanGuide.Modified;
            return lPlanGuide;
        }

        /// <summary>
        /// A module guide as the server stores it.
        /// </summary>
        private static TStandInPlanGuide ToStandIn(PlanGuide aPlanGuide)
        {
            TStandInPlanGuide lPlanGuide = new TStandInPlanGuide();
            lPlanGuide.Name = aPlanGuide.Name.Trim();
            lPlanGuide.ScopeType = aPlanGuide.ScopeType.ToString();
            bool lHasObject = aPlanGuide.ScopeType == TScopeType.OBJECT;
            lPlanGuide.ScopeSchema = lHasObject ? (aPlanGuide.ScopeSchema ?? string.Empty) : string.Empty;
            lPlanGuide.ScopeObjectName = lHasObject ? (aPlanGuide.ScopeObjectName ?? string.Empty) : string.Empty;
            lPlanGuide.QueryText = aPlanGuide.QueryText ?? string.Empty;
            lPlanGuide.ScopeBatch = aPlanGuide.ScopeBatch ?? string.Empty;
            lPlanGuide.Parameters = aPlanGuide.Parameters ?? string.Empty;
            lPlanGuide.Hints = aPlanGuide.Hints ?? string.Empty;
            lPlanGuide.Enable = aPlanGuide.Enable != TPGBoolStatus.False;
            return lPlanGuide;
        }

        /// <summary>
        /// A sent guide reported NotFound.
        /// </summary>
        private static PlanGuide NotFound(PlanGuide aPlanGuide, TStandInDatabase aDatabase)
        {
            PlanGuide lResult = aPlanGuide.Clone();
            lResult.MessageList.Clear();
            lResult.Status = TPlanGuideStatus.NotFound;
            lResult.Message = "The plan guide '" + aPlanGuide.Name + "' does not exist in database '" + aDatabase.Name + "'.";
            return lResult;
        }

        /// <summary>
        /// The reply session: a copy of the sent session (same ID) holding aPlanGuides.
        /// </summary>
        private static PGSession ResultSession(PGSession aSession, IEnumerable<PlanGuide> aPlanGuides)
        {
            PGSession lSession = aSession.Clone();
            lSession.PlanGuides.Clear();
            foreach (PlanGuide lPlanGuide in aPlanGuides)
            {
                lSession.PlanGuides.Add(lPlanGuide);
            }
            return lSession;
        }

        /// <summary>
        /// The session a .qsosspg file holds: the source connection and database and the guides.
        /// </summary>
        private static PGSession FileSession(PGSession aSession, string aProfile, string aDatabase, List<PlanGuide> aPlanGuides)
        {
            PGSession lSession = new PGSession();
            lSession.ID = aSession.ID;
            lSession.SessionName = aSession.SessionName;
            lSession.ConnectionProfile = aProfile;
            lSession.Database = aDatabase;
            lSession.TotalPlanGuides = aPlanGuides.Count;
            foreach (PlanGuide lPlanGuide in aPlanGuides)
            {
                lSession.PlanGuides.Add(lPlanGuide);
            }
            return lSession;
        }

        /// <summary>
        /// Writes a .qsosspg file; an error text when it cannot be written.
        /// </summary>
        private static string WritePlanGuideFile(string aFileName, PGSession aSession)
        {
            try
            {
                File.WriteAllText(aFileName, ManagePlanGuideXML.Write(new ObservableCollection<PGSession> { aSession }));
                return null;
            }
            catch (Exception ex)
            {
                return "Cannot write the file '" + aFileName + "': " + ex.Message;
            }
        }

        /// <summary>
        /// Reads the guides of every session of a .qsosspg file; an error text when it cannot be read.
        /// </summary>
        private static string ReadPlanGuideFile(string aFileName, out List<PlanGuide> aPlanGuides)
        {
            aPlanGuides = null;
            if (string.IsNullOrWhiteSpace(aFileName))
            {
                return "No file to import the plan guides from was given.";
            }
            string lText;
            try
            {
                lText = File.ReadAllText(aFileName);
            }
            catch (Exception ex)
            {
                return "Cannot read the file '" + aFileName + "': " + ex.Message;
            }
            ObservableCollection<PGSession> lSessions;
            ManagePlanGuideXML.Read(lText, out lSessions);
            if (lSessions == null)
            {
                return "The file '" + aFileName + "' is not a plan guide file.";
            }
            aPlanGuides = lSessions.SelectMany(s => s.PlanGuides).Where(g => g != null).ToList();
            return null;
        }

        private static string MissingObject(string aSchema, string aName, TStandInDatabase aDatabase)
        {
            return "The scope object " + ObjectName(aSchema, aName) + " does not exist in database '" + aDatabase.Name + "'.";
        }

        private static string ObjectName(string aSchema, string aName)
        {
            return string.IsNullOrEmpty(aSchema) ? aName : aSchema + "." + aName;
        }

        #endregion Helpers

        #region Replies

        /// <summary>
        /// Adds a Result message carrying a session.
        /// </summary>
        private void AddResult(PGSession aSession)
        {
            FReplies.Add("<Message Type=\"" + C_Result + "\">" + ManagePlanGuideXML.Write(new ObservableCollection<PGSession> { aSession }) + "</Message>");
        }

        /// <summary>
        /// A message of a type with a text (null = none).
        /// </summary>
        private static string Message(string aType, string aText)
        {
            XElement lMessage = new XElement("Message", new XAttribute("Type", aType));
            if (aText != null)
            {
                lMessage.Add(new XText(aText));
            }
            return lMessage.ToString(SaveOptions.DisableFormatting);
        }

        #endregion Replies
    }
}
