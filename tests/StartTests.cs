using TextShell;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Xunit;

namespace ManagePlanGuide.Tests
{
    /// <summary>
    /// The start: composed as the example composes it, the module adds its tab; selecting
    /// the tab shows the description view and the tab header and attaches the module's status bar.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ModuleAddsItsTabShowsDescriptionAndTabHeaderAndAttachesItsStatusBar()
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                string lStart = lHarness.Output;
                Assert.Contains("module tabs: + Manage Plan Guides", lStart);
                Assert.Contains("module tabs: [Manage Plan Guides]", lStart);
                Assert.Contains("shell content: Manage Plan Guides", lStart);
                Assert.Contains("tab header: shown", lStart);
                Assert.Contains("content: description", lStart);
                Assert.Contains("status bar: attached", lStart);

                // What the person sees is what the module handed the shell.
                IManagePlanGuideMainService lMain = lHarness.Container.GetExportedValue<IManagePlanGuideMainService>();
                Assert.Single(lHarness.Shell.ModuleTabs.TabItems);
                Assert.IsType<TManagePlanGuideMainView>(lHarness.Shell.ContentView);
                Assert.IsType<TDescView>(lMain.ContentView);
                Assert.IsType<TTabHeaderView>(lMain.TabView);
                Assert.Same(lMain.StatusBarNotificationService, lHarness.Shell.StatusBar);

                string lList = lHarness.Send("list");
                Assert.Contains("session tabs: (none)", lList);
                Assert.Contains("content: description", lList);

                Assert.True(lHarness.Quit());
                Assert.Contains("application: closed", lHarness.Output);
            }
        }
    }
}
