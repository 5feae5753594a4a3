/*
 * Drives the whole shell through ShellHarness text commands for the drop, export, import and
 * migrate dialogs, the script dialogs, sending SQL to other modules and commands arriving from
 * other modules. Each test checks the echoed output and also the state left on the server through
 * TSQLServerStandIn and in .qsosspg files. Most tests first replay CConnect to open a session on
 * SRV1's Sales database. Each test instance gets its own temporary folder, created in the
 * constructor and deleted in Dispose, so files written by one test do not reach another.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Xunit;

namespace ManagePlanGuide.Tests
{
    /// <summary>
    /// From the start: drop, export, import, migrate, the script views, send
    /// SQL to the other modules and the integration commands coming in. Files go to a temporary
    /// folder, removed after each test.
    /// </summary>
    public class FileJobTests : IDisposable
    {
        #region Fields

        /// <summary>
        /// The person opens a session on SRV1's Sales database.
        /// </summary>
        private static readonly string[] CConnect = { "new", "SelectedProfile=Server=SRV1;User=sa", "SelectedDatabase=Sales", "ok" };

        /// <summary>
        /// The GUID in "N" format, 32 hex digits without dashes, makes the folder name unique for
        /// each test instance, because xUnit builds a new instance for every test.
        /// </summary>
        private readonly string FFolder = Path.Combine(Path.GetTempPath(), "FileJobTests-" + Guid.NewGuid().ToString("N"));

        #endregion

        #region Ctor

        public FileJobTests()
        {
            Directory.CreateDirectory(FFolder);
        }

        public void Dispose()
        {
            // The true flag deletes recursively, removing every file a test wrote.
            Directory.Delete(FFolder, true);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A file in the temporary folder.
        /// </summary>
        private string FileIn(string aName)
        {
            return Path.Combine(FFolder, aName);
        }

        /// <summary>
        /// The guide names a .qsosspg file holds, sorted.
        /// </summary>
        private static string[] NamesInFile(string aFile)
        {
            ObservableCollection<PGSession> lSessions;
            // Read fills lSessions through its out parameter; the guides of all sessions in the
            // file are flattened and sorted, so asserts compare against ordered arrays whatever
            // order the file holds.
            ManagePlanGuideXML.Read(File.ReadAllText(aFile), out lSessions);
            return lSessions.SelectMany(s => s.PlanGuides).Select(g => g.Name).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// The guide names a server's database holds now.
        /// </summary>
        private static string[] NamesOnServer(string aServer, string aDatabase)
        {
            // Not sorted: callers compare with Contains, DoesNotContain or a single-element array.
            return TSQLServerStandIn.GetPlanGuides(aServer, aDatabase).Select(g => g.Name).ToArray();
        }

        #endregion

        [Fact]
        public void DropListsRelatedGuidesBacksThemUpAndRefusesAMissingFolder()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(CConnect);
                string lDefault = PGUtils.GetDefaultBackupName();
                // Row 3 is selected and the drop dialog opened; the first backup path lies in a
                // folder that does not exist, so ok is refused, and the second, valid path lets ok
                // close the dialog.
                string lOut = lHarness.Send("select 3", "click btnDrop",
                    "DefaultBackUpFullName=" + Path.Combine(FFolder, "none", "x.qsosspg"), "ok",
                    "DefaultBackUpFullName=" + FileIn("drop.qsosspg"), "ok", "list");
                Assert.Contains("dialog: Drop Plan Guides", lOut);
                // Dropping pg_RecentOrders brings its related guide pg_RecentOrders_Hash along;
                // carriage returns are removed so the expected \n matches.
                Assert.Contains("RelatedPlanGuides: 1 items\n    - pg_RecentOrders_Hash", lOut.Replace("\r", ""));
                Assert.Contains("IsBackUp: True", lOut);
                // The last 14 characters of the default name are cut off, so the check does not
                // depend on that tail matching between this call and the dialog's own.
                Assert.Contains("DefaultBackUpFullName: " + lDefault.Substring(0, lDefault.Length - 14), lOut);
                Assert.Contains("ok refused, the dialog stays open:\n  ! The folder '" + Path.Combine(FFolder, "none") + "' does not exist.", lOut.Replace("\r", ""));
                Assert.Contains("dialog: Drop Plan Guides closed (ok)", lOut);
                Assert.Equal(new[] { "pg_RecentOrders", "pg_RecentOrders_Hash" }, NamesInFile(FileIn("drop.qsosspg")));
                // Five rows remain after the selected guide and its related guide are both
                // dropped.
                Assert.Contains("grid: 5 rows", lOut);
                // Only output after the list command is searched, since earlier output still names
                // the dropped guides.
                Assert.DoesNotContain("pg_RecentOrders", lOut.Substring(lOut.IndexOf("> list")));
                Assert.DoesNotContain("pg_RecentOrders", string.Join(" ", NamesOnServer("SRV1", "Sales")));

                // With the backup off, the guide is dropped and no file is written.
                lOut = lHarness.Send("select 0", "click btnDrop", "DefaultBackUpFullName=" + FileIn("off.qsosspg"), "IsBackUp=false", "ok");
                // One more guide dropped: 5 rows become 4.
                Assert.Contains("Total 4 Rows", lOut);
                Assert.False(File.Exists(FileIn("off.qsosspg")));
                Assert.DoesNotContain("pg_GetOrders", NamesOnServer("SRV1", "Sales"));
            }
        }

        [Fact]
        public void ExportWritesTheSelectedGuidesAndAnEmptyNameDisablesOk()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(CConnect);
                string lDefault = PGUtils.GetDefaultExportFileName();
                // A blank export name disables ok, so the first ok does nothing and the second,
                // with a real path, writes the file.
                string lOut = lHarness.Send("select 0 5", "click btnExport", "DefaultExportFullName= ", "ok",
                    "DefaultExportFullName=" + FileIn("export.qsosspg"), "ok");
                Assert.Contains("dialog: Export Plan Guides", lOut);
                Assert.Contains("DefaultExportFullName: " + lDefault.Substring(0, lDefault.Length - 14), lOut);
                Assert.Contains("IsOkEnable: False", lOut);
                Assert.Contains("ok: disabled", lOut);
                Assert.Contains("dialog: Export Plan Guides closed (ok)", lOut);
                // The file holds exactly the two selected rows, 0 and 5, by name.
                Assert.Equal(new[] { "pg_GetOrders", "pg_OrdersTemplate" }, NamesInFile(FileIn("export.qsosspg")));
            }
        }

        [Fact]
        public void ImportOverwritesWithBackupShowsTheCountsAndRefreshesOnClose()
        {
            // Three guides: pg_RecentOrders already exists on the server, pg_New does not, and
            // pg_NoProc is scoped to an object dbo.NoProc, which the last asserts show is never
            // created.
            File.WriteAllText(FileIn("in.qsosspg"), "<Sessions><Session ConnectionProfile=\"Server=SRV9\" Database=\"Sales\">"
                + "<PlanGuide Name=\"pg_RecentOrders\" ScopeType=\"SQL\"><QueryText>SELECT 1</QueryText><Hints>OPTION (MAXDOP 2)</Hints></PlanGuide>"
                + "<PlanGuide Name=\"pg_New\" ScopeType=\"SQL\"><QueryText>SELECT 2</QueryText><Hints>OPTION (RECOMPILE)</Hints></PlanGuide>"
                + "<PlanGuide Name=\"pg_NoProc\" ScopeType=\"OBJECT\" ScopeSchema=\"dbo\" ScopeObjectName=\"NoProc\"><QueryText>SELECT 3</QueryText></PlanGuide>"
                + "</Session></Sessions>");
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(CConnect);
                // The first ImportCommand names a file that does not exist and must not start an
                // import; the second overwrites existing guides (action 1) after backing them up.
                string lOut = lHarness.Send("click btnImport", "ImportPath=" + FileIn("missing.qsosspg"), "ImportCommand",
                    "ImportPath=" + FileIn("in.qsosspg"), "SelectedActionOnExistPG=1",
                    "BackupPath=" + FileIn("backup.qsosspg"), "ImportCommand", "close", "list");
                // Output before the second ImportPath command holds only the failed attempt and
                // the dialog's defaults.
                string lMissing = lOut.Substring(0, lOut.IndexOf("> ImportPath=" + FileIn("in.qsosspg")));
                Assert.Contains("dialog: Import Plan Guides", lMissing);
                Assert.Contains("SelectedActionOnExistPG: 0", lMissing);
                Assert.Contains("IsBackupPG: True", lMissing);
                Assert.DoesNotContain("Importing", lMissing);
                Assert.DoesNotContain("IsImported: True", lMissing);
                // Total=3 is Created 1 (pg_New) + Replaced 1 (pg_RecentOrders) + Failed 1
                // (pg_NoProc); Backup=1 because only the replaced guide was saved first.
                Assert.Contains("Result: Backup=1 Created=1 Deleted=0 Existing=0 Failed=1", lOut);
                Assert.Contains("Replaced=1 Skipped=0 Total=3", lOut);
                // Closing the dialog refreshes the grid, so pg_New appears in the later list.
                Assert.Contains("grid: 8 rows", lOut);
                Assert.Contains("pg_New", lOut.Substring(lOut.IndexOf("> list")));
                Assert.Equal(new[] { "pg_RecentOrders" }, NamesInFile(FileIn("backup.qsosspg")));
                // The server's pg_RecentOrders now carries the file's hints, showing it was
                // overwritten rather than skipped.
                Assert.Equal("OPTION (MAXDOP 2)", TSQLServerStandIn.GetPlanGuides("SRV1", "Sales").Single(g => g.Name == "pg_RecentOrders").Hints);
                Assert.DoesNotContain("pg_NoProc", NamesOnServer("SRV1", "Sales"));
            }
        }

        [Fact]
        public void MigrateRefusesBadTargetsCreatesOnTheTargetAndCopiesResultsBack()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(CConnect);
                // Four targets in turn: the source database itself, AZURE1 with no database, an
                // unreachable server NOPE, and finally SRV2's Sales with a backup path.
                string lOut = lHarness.Send("select 0 1", "click btnMigrate",
                    "SelectedProfile=Server=SRV1;User=sa", "SelectedDatabase=Sales", "MigrateCommand",
                    "SelectedProfile=Server=AZURE1;User=sa", "SelectedDatabase=", "MigrateCommand",
                    "SelectedProfile=Server=NOPE;User=sa", "MigrateCommand",
                    "SelectedProfile=Server=SRV2;User=sa", "SelectedDatabase=Sales",
                    "BackupPath=" + FileIn("target.qsosspg"), "MigrateCommand", "close", "list");
                // Output before the SRV2 target holds only the three refusals, none of which
                // starts migrating.
                string lRefused = lOut.Substring(0, lOut.IndexOf("> SelectedProfile=Server=SRV2"));
                Assert.Contains("dialog: Migrate Plan Guides", lRefused);
                Assert.Contains("[Error] Error: The target database is the same as the source database.", lRefused);
                Assert.Contains("[Error] Error: Plan guides are not supported on SQL Azure.", lRefused);
                Assert.Contains("[Error] Error: Connection is not valid.", lRefused);
                Assert.DoesNotContain("Migrating", lRefused);
                // Of the two selected guides, pg_GetOrders already exists on SRV2 (Existing=1, and
                // it is the one backed up), while the other fails because its scope object is
                // absent there.
                Assert.Contains("Result: Backup=1 Created=0 Deleted=0 Existing=1 Failed=1", lOut);
                // The failed guide was not created, so SRV2's Sales still holds only pg_GetOrders.
                Assert.Equal(new[] { "pg_GetOrders" }, NamesOnServer("SRV2", "Sales"));
                Assert.Equal(new[] { "pg_GetOrders" }, NamesInFile(FileIn("target.qsosspg")));
                // The per-guide results are copied back into the source session's list as a status
                // column followed by the message.
                string lList = lOut.Substring(lOut.IndexOf("> list"));
                Assert.Contains("Existing        A plan guide named 'pg_GetOrders' already exists in database 'Sales'.", lList);
                Assert.Contains("Created_Failed  The scope object dbo.GetCustomers does not exist in database 'Sales'.", lList);
            }
        }

        [Fact]
        public void ScriptsShowTheBatchAndTheObjectFromTheServerWithTheQueryHighlighted()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(CConnect);
                TSQLServerStandIn.FindDatabase("Server=SRV1", "Sales").FindObject("dbo", "GetOrders").Definition =
                    "CREATE PROCEDURE dbo.GetOrders /* v2 */ AS SELECT OrderID, OrderDate FROM dbo.Orders WHERE CustomerID = @CustomerID;";
                string lOut = lHarness.Send("select 3", "detail Scope Batch", "close", "select 0", "detail Scope Object Name", "close");
                Assert.Contains("dialog: Scope Batch", lOut);
                Assert.Contains("HeaderText: The query text of plan guide pg_RecentOrders is highlighted.", lOut);
                Assert.Contains("| DECLARE @d datetime = GETDATE() - 7;", lOut);
                // TScopeObjectScriptView.Render wraps the first case-insensitive match of the
                // query text in [[ and ]].
                Assert.Contains("| [[SELECT * FROM dbo.Orders WHERE OrderDate > @d]]", lOut);
                Assert.Contains("dialog: DLL Script - GetOrders", lOut);
                Assert.Contains("HeaderText: The query text of plan guide pg_GetOrders is highlighted.", lOut);
                // In the object script, the highlight covers the query inside the changed
                // procedure body.
                Assert.Contains("| CREATE PROCEDURE dbo.GetOrders /* v2 */ AS [[SELECT OrderID, OrderDate FROM dbo.Orders WHERE CustomerID = @CustomerID;]]", lOut);
            }
        }

        [Fact]
        public void SendHandsTheCurrentGuideToSQLRewriteAndPlanControl()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(CConnect);
                // Two sends come before any row is selected; carriage returns are removed so the
                // multi-line expected strings with \n match.
                string lOut = lHarness.Send("send rewrite", "send plancontrol", "select 0", "send rewrite", "send plancontrol", "select 3", "send plancontrol").Replace("\r", "");
                // With no guide selected nothing is sent, and nothing fails.
                string lNoGuide = lOut.Substring(0, lOut.IndexOf("> select 0"));
                Assert.DoesNotContain("received", lNoGuide);
                Assert.DoesNotContain("error: ", lNoGuide);
                // Guide 0, pg_GetOrders, goes to SQL Rewrite with its connection profile, database
                // and query text.
                Assert.Contains("SQL Rewrite received WorkFlowSendSQLToSQLText:\n  ConnectionProfile: Server=SRV1;User=sa\n  SetDatabase: Sales\n"
                    + "  SQLText: SELECT OrderID, OrderDate FROM dbo.Orders WHERE CustomerID = @CustomerID;", lOut);
                // Plan Control also gets the object's name parts and the hints; an object-scoped
                // guide has no batch script.
                Assert.Contains("Plan Control received WorkFlowSendSQLToPlanControl:\n  ConnectionProfile: Server=SRV1;User=sa\n  SetDatabase: Sales\n"
                    + "  SQLText: SELECT OrderID, OrderDate FROM dbo.Orders WHERE CustomerID = @CustomerID;\n  DatabaseObjectName: GetOrders\n"
                    + "  DatabaseSchemaName: dbo\n  ObjectName: dbo.GetOrders\n  BatchScript: (none)\n  PGHints: OPTION (MAXDOP 1)", lOut);
                // Guide 3 is batch-scoped, so the object fields are empty and its batch script is
                // passed instead.
                Assert.Contains("  SQLText: SELECT * FROM dbo.Orders WHERE OrderDate > @d\n  DatabaseObjectName: (none)\n  DatabaseSchemaName: (none)\n"
                    + "  ObjectName: (none)\n  BatchScript: DECLARE @d datetime = GETDATE() - 7;\n    SELECT * FROM dbo.Orders WHERE OrderDate > @d\n"
                    + "  PGHints: OPTION (RECOMPILE)", lOut);
            }
        }

        [Fact]
        public void OtherModulesSelectTheModuleOpenGuidesAndCreateAGuide()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                // With no module tab selected, the feature command must select the module's tab
                // itself.
                lHarness.Shell.ModuleTabs.SelectedTabItem = null;
                // Opening a connection with guide names puts the names into the filter text, each
                // followed by a space.
                string lOut = lHarness.Send("feature", "open Server=SRV1;User=sa Sales pg_GetOrders pg_BadHints", "list");
                Assert.Contains("module tabs: [Manage Plan Guides]", lOut.Substring(0, lOut.IndexOf("> open")));
                Assert.Contains("session tabs: + SRV1 (sa)", lOut);
                Assert.Contains("grid: 7 rows", lOut);
                Assert.Contains("filter panel: shown, filter text: \"pg_GetOrders pg_BadHints \"", lOut);

                // A second open on the same connection asks for confirmation; answered yes, the
                // existing tab switches to HR instead of a new tab being added.
                lOut = lHarness.Send("open Server=SRV1;User=sa HR pg_Payroll", "yes",
                    "engine <Command Name=\"CreatePlanGuide\"><Sessions><Session ConnectionProfile=\"Server=SRV1;User=sa\" Database=\"HR\">"
                    + "<PlanGuide Name=\"pg_FromRewrite\" ScopeType=\"SQL\"><QueryText>SELECT 1</QueryText><Hints>OPTION (MAXDOP 1)</Hints>"
                    + "</PlanGuide></Session></Sessions></Command>", "click btnRefresh", "list");
                Assert.Contains("[Question] Confirmation: ", lOut);
                Assert.DoesNotContain("session tabs: +", lOut);
                Assert.Contains("database: HR", lOut);
                Assert.Contains("filter text: \"pg_Payroll \"", lOut);
                // The CreatePlanGuide engine command creates the guide on HR, and the refresh then
                // shows it in the grid.
                Assert.Contains("pg_FromRewrite", NamesOnServer("SRV1", "HR"));
                Assert.Contains("grid: 4 rows", lOut);
                Assert.Contains("pg_FromRewrite", lOut.Substring(lOut.IndexOf("> list")));

                // A database the server lacks is refused with the engine's message and no tab. With
                // SRV2's tab selected, opening SRV1 on another database selects SRV1's tab and
                // changes its database, not SRV2's.
                lOut = lHarness.Send("open Server=SRV2;User=sa NoSuchDb pg_x", "new", "SelectedProfile=Server=SRV2;User=sa", "SelectedDatabase=Archive", "ok",
                    "open Server=SRV1;User=sa Sales pg_GetOrders", "yes", "list", "tab 2", "list");
                Assert.Contains("[Error] The database 'NoSuchDb' does not exist on server SRV2.", lOut);
                Assert.DoesNotContain("error: ", lOut);
                string lSwitched = lOut.Substring(lOut.IndexOf("> list"));
                Assert.Contains("session tabs: 1 [SRV1 (sa)]  2 SRV2 (sa)\ndatabase: Sales", lSwitched.Replace("\r", ""));
                Assert.Contains("grid: 7 rows", lSwitched);
                // The last list, after tab 2 is selected, shows SRV2 still on Archive.
                Assert.Contains("database: Archive", lOut.Substring(lOut.LastIndexOf("> list")));
            }
        }
    }
}
