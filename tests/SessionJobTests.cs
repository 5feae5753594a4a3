/*
 * Drives the module end to end through ShellHarness. Each test types the lines a person would into
 * the text shell, then checks the echoed output, the IDataService state taken from the MEF
 * container, and the guides held by TSQLServerStandIn. Every test starts a fresh harness, which
 * reads the servers again, so changes made in one test do not reach the next. Most tests begin
 * with Connect, whose session on SRV1 lists seven guides, two of them disabled. A line ending in "
 * &" leaves its work queued; this is how the tests make close and quit run into pending work. A
 * later line without it lets that work run.
 */
using System;
using System.Linq;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using Xunit;

namespace ManagePlanGuide.Tests
{
    /// <summary>
    /// The session jobs, each from the start as a person plays them through the text shell.
    /// </summary>
    public class SessionJobTests
    {
        /// <summary>
        /// The warning shown when an action is refused because queued work is still pending; the
        /// close and quit tests look for it.
        /// </summary>
        private const string C_Busy = "[Warning] Execution Failed: Application detects there are some concurrent errors";

        /// <summary>
        /// New Session, connection dialog, OK: a session on aServer's default database.
        /// </summary>
        private static string Connect(ShellHarness aShell, string aServer)
        {
            // Three lines: "new" opens the connection dialog, the second sets its SelectedProfile,
            // and "ok" confirms. The returned text is only what these lines printed.
            return aShell.Send("new", "SelectedProfile=Server=" + aServer + ";User=sa", "ok");
        }

        /// <summary>
        /// A plan guide of SRV1's Sales database on the SQL Server stand-in.
        /// </summary>
        private static TStandInPlanGuide Sales(string aName)
        {
            // Reads the guide from the server's data rather than the grid, so a test can check
            // that a button changed the server itself. Single throws if the name is missing or
            // appears twice.
            return TSQLServerStandIn.GetPlanGuides("SRV1", "Sales").Single(g => g.Name == aName);
        }

        [Fact]
        public void NewSessionOpensTabListsGuidesAndRefusesSameOrDeadConnection()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                // From the description view's New Session.
                string lNew = Connect(lShell, "SRV1");
                Assert.Contains("dialog: Connect to SQL Server closed (ok)", lNew);
                Assert.Contains("session tabs: 1 [SRV1 (sa)]", lNew);
                // These numbers, seven guides with two disabled, recur across the other tests.
                Assert.Contains("status: (Disabled 2/Invalid 0) | Total 7 Rows", lNew);
                Assert.Contains("pg_BadHints", lShell.Send("list"));

                // From the tab header's New Session: the same connection, then a dead server.
                string lRefused = lShell.Send("new", "SelectedProfile=Server=SRV1;User=sa", "ok",
                    "SelectedProfile=Server=NOSRV;User=sa", "cancel", "list");
                // The same server and user a second time is refused with a warning and opens no
                // tab. A server that cannot be reached is refused inside the dialog, which is then
                // cancelled.
                Assert.Contains("[Warning] Connect to SQL Server: A session for SRV1 (sa) is already open.", lRefused);
                Assert.Contains("refused: cannot connect to 'Server=NOSRV;User=sa'", lRefused);
                // Carriage returns are stripped and a newline is expected right after SRV1, so the
                // tab list must end there with no second tab.
                Assert.Contains("session tabs: 1 [SRV1 (sa)]\n", lRefused.Replace("\r", ""));
                // The data service holds one session, not two.
                Assert.Single(lShell.Container.GetExportedValue<IDataService>().PGSessions);
            }
        }

        [Fact]
        public void DatabaseListSwitchesTheSessionAndBack()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // "db HR" switches the open session to SRV1's HR database, which holds three
                // guides. It changes the session's Database in place rather than opening a new
                // session.
                string lHR = lShell.Send("db HR", "list");
                Assert.Contains("database: HR", lHR);
                Assert.Contains("grid: 3 rows", lHR);
                Assert.Contains("pg_Payroll", lHR);
                Assert.Equal("HR", lShell.Container.GetExportedValue<IDataService>().CurrentSession.Database);

                // "db -" returns to the default database: the seven rows come back and HR's guide
                // is gone.
                string lBack = lShell.Send("db -", "list");
                Assert.Contains("database: (default)", lBack);
                Assert.Contains("grid: 7 rows", lBack);
                Assert.DoesNotContain("pg_Payroll", lBack);
            }
        }

        [Fact]
        public void TabShowsThatSessionsGuides()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                Connect(lShell, "SRV2");
                string lFirst = lShell.Send("tab 1", "list");
                // The selected tab is shown in brackets, and switching tabs swaps the grid to that
                // session's guides.
                Assert.Contains("session tabs: 1 [SRV1 (sa)]  2 SRV2 (sa)", lFirst);
                Assert.Contains("grid: 7 rows", lFirst);
                Assert.Contains("pg_BadHints", lFirst);

                string lSecond = lShell.Send("tab 2", "list");
                Assert.Contains("session tabs: 1 SRV1 (sa)  2 [SRV2 (sa)]", lSecond);
                // SRV2 holds a single guide.
                Assert.Contains("grid: 1 rows", lSecond);
                Assert.DoesNotContain("pg_BadHints", lSecond);
                // Output covers the whole run, so this checks that no step printed an error.
                Assert.DoesNotContain("error:", lShell.Output);
            }
        }

        [Fact]
        public void CloseTabDisconnectsRefusedWhileItsRefreshIsQueued()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                Connect(lShell, "SRV2");
                IDataService lData = lShell.Container.GetExportedValue<IDataService>();

                // The refresh is queued with " &" and not run, so closing tab 2 meets pending work
                // and is refused. Both sessions stay open.
                string lRefused = lShell.Send("click btnRefresh &", "close 2");
                Assert.Contains(C_Busy, lRefused);
                Assert.DoesNotContain("session tabs: -", lRefused);
                Assert.Equal(2, lData.PGSessions.Count);

                // The tab not selected, then the last one.
                string lClosed = lShell.Send("close 1", "list");
                // The queued refresh has run after the refused line, so this close goes through.
                // Closing tab 1 while tab 2 is selected removes SRV1 and renumbers SRV2 as tab 1,
                // still selected.
                Assert.Contains("session tabs: - SRV1 (sa)", lClosed);
                Assert.Contains("session tabs: 1 [SRV2 (sa)]", lClosed);
                Assert.Equal("SRV2 (sa)", lData.PGSessions.Single().SessionName);

                // Closing the last tab empties the data service and brings back the description
                // view.
                string lLast = lShell.Send("close 1");
                Assert.Contains("session tabs: - SRV2 (sa)", lLast);
                Assert.Contains("content: description", lLast);
                Assert.Empty(lData.PGSessions);
            }
        }

        [Fact]
        public void RefreshReloadsTheServersGuides()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // The guide is added to the server after the session loaded, so only a refresh can
                // show it.
                TSQLServerStandIn.FindDatabase("Server=SRV1", "Sales").AddPlanGuide(new TStandInPlanGuide
                {
                    Name = "pg_Added", ScopeType = "SQL", Enable = false, Hints = "OPTION (MAXDOP 2)",
                    QueryText = "SELECT 1", ScopeBatch = "SELECT 1", Parameters = string.Empty
                });
                string lOut = lShell.Send("click btnRefresh", "list");
                Assert.Contains("status: Getting plan guides...", lOut);
                // The added guide is disabled, so the totals become eight rows with three
                // disabled.
                Assert.Contains("status: (Disabled 3/Invalid 0) | Total 8 Rows", lOut);
                // The added guide lands at row index 7, after the seven loaded ones.
                Assert.Matches(@"7  pg_Added +SQL +False", lOut);
            }
        }

        [Fact]
        public void SelectShowsCountAndTheFirstGuidesDetail()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // Selection takes row indexes. Carriage returns are stripped so that splitting on
                // newline gives clean lines.
                string lOut = lShell.Send("select 0 2").Replace("\r", "");
                Assert.Contains("| Selected 2 Rows", lOut);
                // The expected date is formatted with the current culture, which the detail view
                // must match.
                string lDate = new DateTime(2012, 3, 1, 9, 0, 0).ToString();
                string[] lRows =
                {
                    "Name: pg_GetOrders", "ID: 1", "Scope Type: OBJECT",
                    "Query Text: SELECT OrderID, OrderDate FROM dbo.Orders WHERE CustomerID = @CustomerID;",
                    "Scope Batch: ", "Scope Object Name: GetOrders  [detail]", "Parameters: ", "Hints: OPTION (MAXDOP 1)",
                    "Enabled: True", "Valid/Invalid: Unknown", "Message: ", "Create Date: " + lDate, "Modify Data: " + lDate
                };
                // Detail lines are the ones indented two spaces and containing ": ". They must
                // appear exactly in this order, and only the first selected guide, row 0, is
                // shown.
                Assert.Equal(lRows.Select(r => "  " + r), lOut.Split('\n').Where(l => l.StartsWith("  ") && l.Contains(": ")));
            }
        }

        [Fact]
        public void EnableSetsTheSelectedGuidesEnabled()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // With nothing selected, the Enable button is disabled and the click is refused.
                Assert.Contains("click btnEnable: disabled", lShell.Send("click btnEnable"));

                string lOut = lShell.Send("select 2 4", "click btnEnable", "select 2 4", "list");
                Assert.Contains("status: Enabling plan guides...", lOut);
                // Only the text after the last select is searched, so the detail printed before
                // the click does not count.
                Assert.Contains("  Enabled: True", lOut.Substring(lOut.LastIndexOf("> select", StringComparison.Ordinal)));
                Assert.Matches(@"2  pg_OldReport +OBJECT +True", lOut);
                Assert.Matches(@"4  pg_RecentOrders_Hash +SQL +True", lOut);
                // Checks the server's own guides as well as the grid.
                Assert.True(Sales("pg_OldReport").Enable && Sales("pg_RecentOrders_Hash").Enable);
            }
        }

        [Fact]
        public void DisableClearsTheSelectedGuidesEnabled()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                Assert.Contains("click btnDisable: disabled", lShell.Send("click btnDisable"));

                string lOut = lShell.Send("select 0 3", "click btnDisable", "select 0 3", "list");
                Assert.Contains("status: Disabling plan guides...", lOut);
                Assert.Contains("  Enabled: False", lOut.Substring(lOut.LastIndexOf("> select", StringComparison.Ordinal)));
                Assert.Matches(@"0  pg_GetOrders +OBJECT +False", lOut);
                Assert.Matches(@"3  pg_RecentOrders +SQL +False", lOut);
                Assert.False(Sales("pg_GetOrders").Enable || Sales("pg_RecentOrders").Enable);
                // A guide that was not selected keeps Enable true.
                Assert.True(Sales("pg_GetCustomers").Enable);
            }
        }

        [Fact]
        public void ValidateMarksValidAndInvalidAndIsRefusedOnSql2000()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // Rows 0 and 6 are validated. "select 6 0" then puts row 6 first, so its detail,
                // with the failure message, is the one shown.
                string lOut = lShell.Send("select 0 6", "click btnValidate", "list", "select 6 0");
                // One guide is now invalid, so Invalid becomes 1 while Disabled stays at 2.
                Assert.Contains("status: (Disabled 2/Invalid 1) | Total 7 Rows", lOut);
                Assert.Matches(@"0  pg_GetOrders +OBJECT +True +YES", lOut);
                Assert.Matches(@"6  pg_BadHints +SQL +True +NO +Validate_Failed +The hints must begin with OPTION", lOut);
                Assert.Contains("  Valid/Invalid: Invalid", lOut);
                Assert.Contains("    - Validate_Failed: The hints must begin with OPTION", lOut);

                Connect(lShell, "OLDSRV");
                // On OLDSRV, validation is refused with an error before any working text appears.
                string lOld = lShell.Send("select 0", "click btnValidate");
                Assert.Contains("[Error] Error: Plan guide is not support this server", lOld);
                Assert.DoesNotContain("Validating", lOld);
            }
        }

        [Fact]
        public void FilterButtonShowsAndHidesThePanel()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // The button's label toggles between Show and Hide Filter Panel; here it is first
                // clicked by its name.
                Assert.Contains("filter panel: shown", lShell.Send("click btnFilter"));
                // The button is found by its label only once it turned.
                string lHide = lShell.Send("click Hide Filter Panel", "list");
                Assert.Contains("filter panel: hidden, filter text", lHide);
                Assert.Contains("filter panel: shown", lShell.Send("click Show Filter Panel"));
            }
        }

        [Fact]
        public void QuitRefusedWhileWorkIsQueuedThenShutsDown()
        {
            using (ShellHarness lShell = new ShellHarness())
            {
                Connect(lShell, "SRV1");
                // Quit meets the queued refresh and is refused, and the application stays open.
                string lRefused = lShell.Send("click btnRefresh &", "quit");
                Assert.Contains(C_Busy, lRefused);
                Assert.Contains("application: close refused, it stays open", lRefused);
                Assert.False(lShell.Closed);

                // After "wait" the queued work has run, so quit closes the application.
                Assert.Contains("application: closed", lShell.Send("wait", "quit"));
                Assert.True(lShell.Closed);
            }
        }
    }
}
