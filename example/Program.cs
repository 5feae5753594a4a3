// The start: the host's part of the suite's shell program. It composes the module and the text shell
// with MEF, initializes the module, selects its tab and runs the text shell on the console.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using TextShell;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers;

namespace Example
{
    /// <summary>
    /// Start with: SQLSVR_STANDIN_DIR=example/servers dotnet run --project example
    /// </summary>
    public static class TProgram
    {
        /// <summary>
        /// The module tab's header, as the person sees it.
        /// </summary>
        private const string C_ModuleTab = "Manage Plan Guides";

        public static int Main(string[] aArgs)
        {
            // The catalog: the module's parts and the text shell's views and services. The
            // container exports itself: the module's parts import it.
            AggregateCatalog lCatalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(ModuleController).Assembly),
                new AssemblyCatalog(typeof(TTextShell).Assembly));
            using (CompositionContainer lContainer = new CompositionContainer(lCatalog))
            {
                lContainer.ComposeExportedValue(lContainer);

                TTextShell lShell = lContainer.GetExportedValue<TTextShell>();
                lShell.Out = Console.Out;
                lShell.Echo = Console.IsInputRedirected;

                IModuleController lModule = lContainer.GetExportedValue<IModuleController>();
                // Quitting asks the module CanClosing, then Closing and Shutdown.
                lShell.AddModule(lModule);
                lModule.Initialize();
                lModule.Run();

                // The person clicks the module's tab.
                lShell.ModuleTabs.Select(C_ModuleTab);

                bool lClosed = lShell.Run(Console.In, Console.Out);
                return lClosed ? 0 : 1;
            }
        }
    }
}
