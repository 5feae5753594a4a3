/*
 * Checks that a running list command, registered with ConcurrentAdd under one session's keys,
 * raises CurrentConcurrentAction and blocks refresh, drop, close-session and guide selection on
 * those keys. Export on the same keys stays allowed, and so does any action on a second session's
 * keys. ConcurrentRemove with the same keys and processing action lifts the block again.
 */
using System.Collections.Generic;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Xunit;

namespace ManagePlanGuide.Tests
{
    /// <summary>
    /// The concurrency rules of ManagePlanGuideMainService, with the keys and actions the data
    /// service registers for a running command.
    /// </summary>
    public class ConcurrencyTests
    {
        [Fact]
        public void WorkOnASessionBlocksItsRefreshAndClosingUntilReleased()
        {
            ManagePlanGuideMainService lService = new ManagePlanGuideMainService(new TStatusBarNotificationService());
            PGSession lBusy = new PGSession() { ID = "a" };
            // Both key lists come from GetKeysToCheck for the same command on two sessions that
            // differ only in ID, so the asserts below show that blocking is per session.
            List<string> lBusyKeys = ManagePlanGuideUtil.GetKeysToCheck(ManagePlanGuideCommand.ListPlanGuide, lBusy);
            List<string> lOtherKeys = ManagePlanGuideUtil.GetKeysToCheck(ManagePlanGuideCommand.ListPlanGuide, new PGSession() { ID = "b" });
            List<string> lChanges = new List<string>();
            lService.PropertyChanged += (s, e) => lChanges.Add(e.PropertyName);

            // The same keys and PGCommandToProcessing value are passed to ConcurrentRemove later,
            // which pairs this registration with its release.
            lService.ConcurrentAdd(lBusyKeys, ManagePlanGuideUtil.PGCommandToProcessing(ManagePlanGuideCommand.ListPlanGuide));

            Assert.Contains("CurrentConcurrentAction", lChanges);
            Assert.False(lService.IsActionAllowed(ManagePlanGuideCommand.Refresh, lBusyKeys));
            Assert.False(lService.IsActionAllowed(ManagePlanGuideCommand.Drop, lBusyKeys));
            Assert.False(lService.IsActionAllowed(ManagePlanGuideCommand.CloseSession, lBusyKeys));
            Assert.False(lService.IsActionAllowed(ManagePlanGuideCommand.SelectPlanGuide, lBusyKeys));
            // Not every command is blocked: export on the busy session's keys is still allowed
            // while the list runs.
            Assert.True(lService.IsActionAllowed(ManagePlanGuideCommand.Export, lBusyKeys));
            // Session b's keys are untouched by session a's work, so refresh and even closing the
            // application are allowed on them.
            Assert.True(lService.IsActionAllowed(ManagePlanGuideCommand.Refresh, lOtherKeys));
            Assert.True(lService.IsActionAllowed(ManagePlanGuideCommand.CloseApplication, lOtherKeys));

            lService.ConcurrentRemove(lBusyKeys, ManagePlanGuideUtil.PGCommandToProcessing(ManagePlanGuideCommand.ListPlanGuide));

            Assert.True(lService.IsActionAllowed(ManagePlanGuideCommand.Refresh, lBusyKeys));
            Assert.True(lService.IsActionAllowed(ManagePlanGuideCommand.CloseSession, lBusyKeys));
        }
    }
}
