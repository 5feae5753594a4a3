using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using TextShell;
using Torritix.Tuning.Common.Applications.Controllers;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Business.Integration;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;

// The engine queue, the SQL Server and engine stand-ins and the integration register are
// process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ManagePlanGuide.Tests
{
    /// <summary>
    /// Composes the module as example/Program.cs does (module and text shell in one MEF container,
    /// Initialize, the module tab selected) over fresh copies of example/servers, and plays a person
    /// through the text shell: lines in, what the person sees out.
    /// <code>
    /// string lOut = ShellHarness.Run("new", "SelectedProfile=Server=SRV1;User=sa", "ok", "list");
    /// using (ShellHarness lShell = new ShellHarness()) { lShell.Send("new", ...); ... lShell.Quit(); }
    /// </code>
    /// </summary>
    public sealed class ShellHarness : IDisposable
    {
        #region Fields

        /// <summary>
        /// The module tab's header.
        /// </summary>
        public const string C_ModuleTab = "Manage Plan Guides";

        private readonly StringWriter FOut = new StringWriter();
        private readonly List<IIntegration> FIntegrationsBefore;

        #endregion

        #region Ctor

        /// <summary>
        /// Starts the module: the servers are read again from example/servers, the container is
        /// composed, the module initialized and its tab selected. The start's output is in Output.
        /// </summary>
        public ShellHarness()
        {
            DrainQueue();
            TSQLServerStandIn.Folder = ServersFolder();
            FIntegrationsBefore = IntegrationService.Instance.Integrations.ToList();

            Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(ModuleController).Assembly),
                new AssemblyCatalog(typeof(TTextShell).Assembly)));
            Container.ComposeExportedValue(Container);

            Shell = Container.GetExportedValue<TTextShell>();
            Shell.Out = FOut;
            Shell.Echo = true;
            Module = Container.GetExportedValue<IModuleController>();
            Shell.AddModule(Module);
            Module.Initialize();
            Module.Run();
            Shell.ModuleTabs.Select(C_ModuleTab);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The MEF container (for looking at the module's state).
        /// </summary>
        public CompositionContainer Container { get; private set; }

        /// <summary>
        /// The text shell.
        /// </summary>
        public TTextShell Shell { get; private set; }

        /// <summary>
        /// The module.
        /// </summary>
        public IModuleController Module { get; private set; }

        /// <summary>
        /// Everything the person saw so far (each line read is echoed as "> line").
        /// </summary>
        public string Output
        {
            get { return FOut.ToString(); }
        }

        /// <summary>
        /// True once the application closed.
        /// </summary>
        public bool Closed
        {
            get { return Shell.Closed; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The whole session: starts the module, plays the lines, then (as the end of the input
        /// does) runs the queued work and quits. Returns everything the person saw.
        /// </summary>
        public static string Run(params string[] aLines)
        {
            using (ShellHarness lHarness = new ShellHarness())
            {
                lHarness.Send(aLines);
                lHarness.Quit();
                return lHarness.Output;
            }
        }

        /// <summary>
        /// Plays the lines without quitting at their end (the queued work still runs after each line
        /// without " &amp;"). Returns what the person saw during them.
        /// </summary>
        public string Send(params string[] aLines)
        {
            int lStart = FOut.GetStringBuilder().Length;
            Shell.Run(new StringReader(string.Join("\n", aLines) + "\n"), FOut, false);
            return FOut.ToString().Substring(lStart);
        }

        /// <summary>
        /// Runs the queued work and quits as the end of the input does; true when it closed.
        /// </summary>
        public bool Quit()
        {
            Shell.RunQueuedWork();
            return Shell.Quit();
        }

        /// <summary>
        /// Leaves no queued work and no integration of this run behind.
        /// </summary>
        public void Dispose()
        {
            DrainQueue();
            foreach (IIntegration lIntegration in IntegrationService.Instance.Integrations.Except(FIntegrationsBefore).ToList())
            {
                IntegrationService.Instance.Unregister(lIntegration);
            }
            Container.Dispose();
        }

        /// <summary>
        /// example/servers, found from the test assembly's folder upwards.
        /// </summary>
        public static string ServersFolder()
        {
            DirectoryInfo lDirectory = new DirectoryInfo(AppContext.BaseDirectory);
            while (lDirectory != null)
            {
                string lFolder = Path.Combine(lDirectory.FullName, "example", "servers");
                if (Directory.Exists(lFolder))
                {
                    return lFolder;
                }
                lDirectory = lDirectory.Parent;
            }
            throw new DirectoryNotFoundException("example/servers not found above " + AppContext.BaseDirectory);
        }

        private static void DrainQueue()
        {
            while (EngineController.HasQueuedWork)
            {
                try
                {
                    EngineController.RunQueuedWork();
                }
                catch (Exception)
                {
                    // work of an earlier run: dropped
                }
            }
        }

        #endregion
    }
}
