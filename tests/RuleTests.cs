/*
 * Checks the plan guide rules below the user interface by building sessions and guides in memory
 * and calling the static helpers directly. The tests cover several rules: a sessions document
 * written by ManagePlanGuideXML keeps each listed property when read back from inside a message;
 * merging a reply updates the matching guide in place and appends the others; removal takes only
 * guides reported Deleted; related guides are found by equal query text; and the status bar texts
 * and result counts follow fixed numbers. Guide and Session are the shared builders, and no state
 * is kept between tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Xunit;

namespace ManagePlanGuide.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the sessions document, the merge and remove rules, the command
    /// name groups and the result counting.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds a guide with only ID, Name and QueryText set; every other property keeps its
        /// default.
        /// </summary>
        private static PlanGuide Guide(string aID, string aName, string aQueryText)
        {
            return new PlanGuide() { ID = aID, Name = aName, QueryText = aQueryText };
        }

        /// <summary>
        /// Builds a session whose PlanGuides hold the given guides; with no guides it gives the
        /// empty sessions that the ID lookup test uses.
        /// </summary>
        private static PGSession Session(string aID, params PlanGuide[] aGuides)
        {
            PGSession lSession = new PGSession() { ID = aID };
            foreach (PlanGuide lGuide in aGuides)
            {
                // Guides are added in argument order, and the tests rely on that order when they
                // check indexes and ID sequences.
                lSession.PlanGuides.Add(lGuide);
            }
            return lSession;
        }

        [Fact]
        public void SessionsDocumentKeepsEveryFieldAndIsFoundInsideAMessage()
        {
            // Each property gets a value that differs from a plain default, and ErrorMessage holds
            // markup characters. If the document drops a field or does not escape a value, the
            // comparison below fails.
            PGSession lSession = new PGSession()
            {
                ID = "s1", SessionName = "SRV1 (sa)", ConnectionProfile = "Server=SRV1;User=sa", Database = "Sales",
                DefaultDatabase = "master", DisplayDatabase = "", TargetFileName = "/tmp/a.qsosspg", SourceFileName = "/tmp/b.qsosspg",
                ActionForExistingPG = TActionForExistPGS.OverWrite, BackupExistingPGs = "/tmp/c.qsosspg",
                TargetConnectionProfile = "Server=SRV2;User=sa", TargetDatabase = "Sales2", BackupExistingPGsForTarget = "/tmp/d.qsosspg",
                Status = TSessionStatus.Error, ErrorMessage = "cannot <read> & go", Backup = 3, TotalPlanGuides = 7
            };
            // QueryText carries a line break and a less-than sign, and both dates have non-zero
            // seconds. The document must keep the whitespace, escape the markup and keep each date
            // down to the tick for Assert.Equal to pass.
            PlanGuide lGuide = new PlanGuide()
            {
                ID = "12", Name = "pg_orders", ScopeType = TScopeType.OBJECT, QueryText = "SELECT *\r\nFROM t WHERE a < 1",
                ScopeBatch = "batch", ScopeSchema = "dbo", ScopeObjectName = "GetOrders", ScopeObjectScript = "CREATE PROCEDURE x",
                Parameters = "@a int", Hints = "OPTION (MAXDOP 1)", Enable = TPGBoolStatus.False, IsValid = TPGBoolStatus.NO,
                Status = TPlanGuideStatus.Validate_Failed, Message = "object changed",
                CreateDate = new DateTime(2009, 12, 4, 9, 5, 7), ModfiyDate = new DateTime(2010, 1, 2, 3, 4, 5)
            };
            // One MessageList entry checks that the nested message list is also written and read
            // back.
            lGuide.MessageList.Add(new PlanGuideMessage() { Message = "first", Status = TPlanGuideStatus.Created });
            lSession.PlanGuides.Add(lGuide);

            string lXML = ManagePlanGuideXML.Write(new ObservableCollection<PGSession>() { lSession });
            ObservableCollection<PGSession> lRead;
            // The document is wrapped in a Message element of Type Result, so Read must find the
            // sessions inside an enclosing message rather than at the root.
            ManagePlanGuideXML.Read("<Message Type=\"Result\">" + lXML + "</Message>", out lRead);

            PGSession lBack = Assert.Single(lRead);
            foreach (string lName in new[] { "ID", "SessionName", "ConnectionProfile", "Database", "DefaultDatabase", "DisplayDatabase",
                "TargetFileName", "SourceFileName", "ActionForExistingPG", "BackupExistingPGs", "TargetConnectionProfile", "TargetDatabase",
                "BackupExistingPGsForTarget", "Status", "ErrorMessage", "Backup", "TotalPlanGuides" })
            {
                // Properties are compared by name through reflection. A misspelt name makes
                // GetProperty return null, and the GetValue call then throws.
                Assert.Equal(typeof(PGSession).GetProperty(lName).GetValue(lSession), typeof(PGSession).GetProperty(lName).GetValue(lBack));
            }
            PlanGuide lGuideBack = Assert.Single(lBack.PlanGuides);
            foreach (string lName in new[] { "ID", "Name", "ScopeType", "QueryText", "ScopeBatch", "ScopeSchema", "ScopeObjectName",
                "ScopeObjectScript", "Parameters", "Hints", "Enable", "IsValid", "Status", "Message", "CreateDate", "ModfiyDate" })
            {
                Assert.Equal(typeof(PlanGuide).GetProperty(lName).GetValue(lGuide), typeof(PlanGuide).GetProperty(lName).GetValue(lGuideBack));
            }
            Assert.Equal("first", Assert.Single(lGuideBack.MessageList).Message);

            // A message that holds no sessions sets the out list to null, not to an empty
            // collection.
            ManagePlanGuideXML.Read("<Message Type=\"Normal\"/>", out lRead);
            Assert.Null(lRead);
        }

        [Fact]
        public void MergeUpdatesTheEqualGuideAndAddsTheOthers()
        {
            PlanGuide lOld = Guide("1", "pg1", "SELECT 1");
            lOld.Enable = TPGBoolStatus.True;
            PGSession lSession = Session("s", lOld);
            // The reply's copy of guide 1 carries only ID, Enable, Status and Message. The asserts
            // below require the merge to take Enable from it while keeping the existing Name and
            // QueryText.
            PlanGuide lReturned = new PlanGuide() { ID = "1", Enable = TPGBoolStatus.False, Status = TPlanGuideStatus.Validate_Failed, Message = "bad" };
            PGSession lReply = Session("s", lReturned, Guide("2", "pg2", "SELECT 2"));

            // Guide 1, whose ID matches, is updated in place, so the same object stays at index 0.
            // Guide 2 is new and is appended.
            ManagePlanGuideUtil.AddOrMergePlanGuides(lSession, lReply);
            // Adds the reply's Status and Message to the matching guide's MessageList as one
            // entry.
            ManagePlanGuideUtil.AddPlanGuidesMessageList(lSession, lReply);

            Assert.Equal(2, lSession.PlanGuides.Count);
            Assert.Same(lOld, lSession.PlanGuides[0]);
            Assert.Equal(TPGBoolStatus.False, lOld.Enable);
            Assert.Equal("pg1", lOld.Name);
            Assert.Equal("SELECT 1", lOld.QueryText);
            Assert.Equal("bad", lOld.MessageList[0].Message);
            Assert.Equal(TPlanGuideStatus.Validate_Failed, lOld.MessageList[0].Status);

            // Changing the reply's Message and applying it again adds a second entry in front of
            // the first, so the list reads newest first. Guide 2, built without a Message, gets no
            // entry from either call.
            lReturned.Message = "newer";
            ManagePlanGuideUtil.AddPlanGuidesMessageList(lSession, lReply);
            Assert.Equal(new[] { "newer", "bad" }, lOld.MessageList.Select(m => m.Message));
            Assert.Empty(lSession.PlanGuides[1].MessageList);
        }

        [Fact]
        public void RemoveTakesOnlyTheGuidesReportedDeleted()
        {
            // Guides 1 and 2 share the query text q, which shows that removal goes by the reported
            // ID and not by text.
            PGSession lSession = Session("s", Guide("1", "a", "q"), Guide("2", "b", "q"), Guide("3", "c", "r"));
            // Guide 3 is reported Deleted_Failed and stays, so only a plain Deleted status removes
            // a guide. The remaining guides keep their order.
            PGSession lReply = Session("s", new PlanGuide() { ID = "1", Status = TPlanGuideStatus.Deleted },
                                            new PlanGuide() { ID = "3", Status = TPlanGuideStatus.Deleted_Failed });

            ManagePlanGuideUtil.RemovePlanGuides(lSession, lReply);

            Assert.Equal(new[] { "2", "3" }, lSession.PlanGuides.Select(g => g.ID));
        }

        [Fact]
        public void RelatedGuidesShareASelectedQueryTextAndLeaveTheSelectionOut()
        {
            PlanGuide lSelected = Guide("1", "a", "SELECT 1");
            // Guides 2 and 4 share the selected guide's query text and guide 3 does not. The
            // result lists them in session order and leaves out the selected guide itself.
            PGSession lSession = Session("s", lSelected, Guide("2", "b", "SELECT 1"), Guide("3", "c", "SELECT 2"), Guide("4", "d", "SELECT 1"));

            ObservableCollection<PlanGuide> lRelated = ManagePlanGuideUtil.DetachSameQueryTextPlanGuide(new[] { lSelected }, lSession);

            Assert.Equal(new[] { "2", "4" }, lRelated.Select(g => g.ID));
        }

        [Fact]
        public void SessionsAreFoundByIDAmongSeveral()
        {
            PGSession lFirst = Session("a");
            PGSession lSecond = Session("b");
            List<PGSession> lOpen = new List<PGSession>() { lFirst, lSecond };

            // The lookup gets a fresh PGSession carrying only an ID and must return the open
            // session with that ID, the same object. An ID that no open session has gives null.
            Assert.Same(lSecond, lOpen.SingleOrDefault(new PGSession() { ID = "b" }));
            Assert.Null(lOpen.SingleOrDefault(new PGSession() { ID = "c" }));
        }

        [Theory]
        [InlineData(ManagePlanGuideCommand.ListPlanGuide, "Getting plan guides...")]
        [InlineData(ManagePlanGuideCommand.DeletePlanGuides, "Deleting plan guides...")]
        [InlineData(ManagePlanGuideCommand.EnablePlanGuides, "Enabling plan guides...")]
        [InlineData(ManagePlanGuideCommand.DisablePlanGuides, "Disabling plan guides...")]
        [InlineData(ManagePlanGuideCommand.CheckPlanGuideValidity, "Validating plan guides...")]
        [InlineData(ManagePlanGuideCommand.ExportPlanGuide, "Exporting Plan Guides...")]
        [InlineData(ManagePlanGuideCommand.ImportPlanGuide, "Importing plan guides...")]
        [InlineData(ManagePlanGuideCommand.PGMigrate, "Migrating plan guides...")]
        public void EveryCommandTheControllersSendHasItsStatusBarTexts(ManagePlanGuideCommand aCommand, string aWorking)
        {
            // Four guides: one disabled, one invalid, one both and one neither. The guide that is
            // both counts once in each figure, so both figures are 2.
            PlanGuide lDisabled = Guide("1", "a", "q");
            lDisabled.Enable = TPGBoolStatus.False;
            PlanGuide lInvalid = Guide("2", "b", "q");
            lInvalid.IsValid = TPGBoolStatus.NO;
            PlanGuide lBoth = Guide("3", "c", "q");
            lBoth.Enable = TPGBoolStatus.False;
            lBoth.IsValid = TPGBoolStatus.NO;

            Assert.Equal(aWorking, ProgressConstants.GetOperationMessage_Working(aCommand));
            // The completed text depends only on the session's guides, so it is the same for every
            // command in the theory.
            Assert.Equal("(Disabled 2/Invalid 2)", ProgressConstants.GetOperationMessage_Completed(aCommand, Session("s", lDisabled, lInvalid, lBoth, Guide("4", "d", "q"))));
            // Parsing the command's name gives back the same value.
            Assert.Equal(aCommand, (ManagePlanGuideCommand)Enum.Parse(typeof(ManagePlanGuideCommand), aCommand.ToString()));
        }

        [Fact]
        public void ResultCountsEachStatusOnceAndIgnoresNull()
        {
            // TotalWorking is 7 while eight statuses are passed in, because the Null status is not
            // counted.
            PGOparetionResultDataModel lResult = new PGOparetionResultDataModel() { TotalWorking = 7 };
            TPlanGuideStatus[] lStatuses = { TPlanGuideStatus.Created, TPlanGuideStatus.Replaced, TPlanGuideStatus.Existing,
                                             TPlanGuideStatus.Created_Failed, TPlanGuideStatus.Null, TPlanGuideStatus.Created,
                                             TPlanGuideStatus.SQLErr, TPlanGuideStatus.DotNetErr };

            // Each status is wrapped in a bare guide, since the count is made from the guides'
            // Status.
            lResult.UpdatePlanGuideResult(lStatuses.Select(s => new PlanGuide() { Status = s }));

            // Total is 7 rather than 8 because the Null entry is ignored.
            Assert.Equal(7, lResult.Total);
            Assert.Equal(2, lResult.Created);
            Assert.Equal(1, lResult.Replaced);
            Assert.Equal(1, lResult.Existing);
            // Failed is 3, matching the three failure statuses Created_Failed, SQLErr and
            // DotNetErr.
            Assert.Equal(3, lResult.Failed);
            Assert.Equal(3, lResult.Passed);
            Assert.Equal(4, lResult.NotPassed);
            // With seven counted results against a TotalWorking of 7, Progress must be exactly
            // 1.0.
            Assert.Equal(1.0, lResult.Progress);
        }
    }
}
