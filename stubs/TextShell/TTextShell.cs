// Stand-in for the suite's WPF shell window (the shell program that hosts the modules): a text-mode
// shell that reads a person's gestures, one a line, from a TextReader and writes what the person
// would see (tabs, views, message boxes, dialogs, the status bar) to a TextWriter.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Torritix.Tuning.Common.Applications.Controllers;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Business.Integration;

namespace TextShell
{
    /// <summary>
    /// The text shell. The host composes the MEF container, hands the shell its modules
    /// (<see cref="AddModule"/>), initializes them, selects the module tab through
    /// <see cref="ModuleTabs"/> and calls <see cref="Run(TextReader, TextWriter)"/>. The shell
    /// services the modules import (IShellService, ITabService, IShowMessageService...) all write
    /// through this one shared part.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TTextShell
    {
        #region Fields

        /// <summary>
        /// The modules the shell hosts; asked in turn when the person quits.
        /// </summary>
        private readonly List<IModuleController> FModules = new List<IModuleController>();

        /// <summary>
        /// The module tab strip (ITabService).
        /// </summary>
        private readonly TModuleTabStrip FModuleTabs;

        /// <summary>
        /// The person's lines.
        /// </summary>
        private TextReader FIn = TextReader.Null;

        /// <summary>
        /// What the person sees.
        /// </summary>
        private TextWriter FOut = TextWriter.Null;

        /// <summary>
        /// True once the reader has no more lines.
        /// </summary>
        private bool FEndOfInput;

        /// <summary>
        /// True once the application has been closed (CanClosing, Closing, Shutdown).
        /// </summary>
        private bool FClosed;

        /// <summary>
        /// The suite's other modules, as integration partners of the module.
        /// </summary>
        private readonly TOtherModulesIntegration FOtherModules;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates the shell with an empty module tab strip.
        /// </summary>
        public TTextShell()
        {
            FModuleTabs = new TModuleTabStrip(this);
            ShellView = new TShellView();
            FOtherModules = new TOtherModulesIntegration(this);
            IntegrationService.Instance.RegisterIntergration(FOtherModules);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The writer for what the person sees.
        /// </summary>
        public TextWriter Out
        {
            get { return FOut; }
            set { FOut = value ?? TextWriter.Null; }
        }

        /// <summary>
        /// Writes each line read back as "> line" (for transcripts and redirected input).
        /// </summary>
        public bool Echo { get; set; }

        /// <summary>
        /// The module tab strip: the host selects the module tab through it.
        /// </summary>
        public TModuleTabStrip ModuleTabs
        {
            get { return FModuleTabs; }
        }

        /// <summary>
        /// The shell window (the owner of message boxes and dialogs).
        /// </summary>
        public TShellView ShellView { get; private set; }

        /// <summary>
        /// True once the application has been closed.
        /// </summary>
        public bool Closed
        {
            get { return FClosed; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a module the shell hosts; quitting asks it CanClosing, then Closing and Shutdown.
        /// </summary>
        public void AddModule(IModuleController aModule)
        {
            FModules.Add(aModule);
        }

        /// <summary>
        /// Reads the person's gestures until quit (or the end of the input, which quits too).
        /// Returns true when the application was closed.
        /// </summary>
        public bool Run(TextReader aIn, TextWriter aOut)
        {
            return Run(aIn, aOut, true);
        }

        /// <summary>
        /// Reads the person's gestures until quit or the end of the input. At the end of the input
        /// the queued engine work runs, then, with <paramref name="aQuitAtEnd"/>, the shell quits as
        /// "quit" does. Returns true when the application was closed.
        /// </summary>
        public bool Run(TextReader aIn, TextWriter aOut, bool aQuitAtEnd)
        {
            FIn = aIn ?? TextReader.Null;
            FEndOfInput = false;
            Out = aOut;
            while (!FClosed)
            {
                string lLine = ReadLine();
                if (lLine == null)
                {
                    RunQueuedWork();
                    if (aQuitAtEnd)
                    {
                        Quit();
                    }
                    break;
                }
                bool lRunQueued;
                lLine = SplitBackground(lLine, out lRunQueued);
                if (lLine.Length == 0 || lLine.StartsWith("#"))
                {
                    continue;
                }
                try
                {
                    // "quit" asks the modules at once, before the queued work runs.
                    if (Perform(lLine))
                    {
                        Quit();
                    }
                }
                catch (Exception lEx)
                {
                    WriteError(lEx);
                }
                if (lRunQueued && !FClosed)
                {
                    RunQueuedWork();
                }
            }
            FOut.Flush();
            return FClosed;
        }

        /// <summary>
        /// Writes a line the person sees.
        /// </summary>
        public void WriteLine(string aText)
        {
            FOut.WriteLine(aText);
        }

        /// <summary>
        /// Reads the person's next line (null at the end of the input), echoing it when asked.
        /// </summary>
        public string ReadLine()
        {
            if (FEndOfInput)
            {
                return null;
            }
            string lLine = FIn.ReadLine();
            if (lLine == null)
            {
                FEndOfInput = true;
                return null;
            }
            if (Echo)
            {
                FOut.WriteLine("> " + lLine);
            }
            return lLine;
        }

        /// <summary>
        /// Runs the queued engine work (as the dispatcher would in the background). Returns how
        /// many work items ran.
        /// </summary>
        public int RunQueuedWork()
        {
            int lCount = 0;
            while (EngineController.HasQueuedWork)
            {
                try
                {
                    lCount += EngineController.RunQueuedWork();
                }
                catch (Exception lEx)
                {
                    // The failed item is gone; the rest still run.
                    lCount++;
                    WriteError(lEx);
                }
            }
            return lCount;
        }

        /// <summary>
        /// Quits as a person closing the window: every module is asked CanClosing; when all agree,
        /// Closing and Shutdown follow. Returns true when the application closed.
        /// </summary>
        public bool Quit()
        {
            if (FClosed)
            {
                return true;
            }
            foreach (IModuleController lModule in FModules)
            {
                if (!lModule.CanClosing())
                {
                    WriteLine("application: close refused, it stays open");
                    return false;
                }
            }
            foreach (IModuleController lModule in FModules)
            {
                lModule.Closing();
            }
            foreach (IModuleController lModule in FModules)
            {
                lModule.Shutdown();
            }
            FClosed = true;
            IntegrationService.Instance.Unregister(FOtherModules);
            WriteLine("application: closed");
            return true;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Strips a trailing " &amp;" (meaning: leave the queued engine work waiting) and trims.
        /// </summary>
        internal static string SplitBackground(string aLine, out bool aRunQueued)
        {
            string lLine = aLine.Trim();
            aRunQueued = true;
            if (lLine == "&" || lLine.EndsWith(" &"))
            {
                aRunQueued = false;
                lLine = lLine.Substring(0, lLine.Length - 1).TrimEnd();
            }
            return lLine;
        }

        /// <summary>
        /// Writes an exception the way a person would see an unhandled error box.
        /// </summary>
        internal void WriteError(Exception aEx)
        {
            Exception lEx = aEx;
            while (lEx is System.Reflection.TargetInvocationException && lEx.InnerException != null)
            {
                lEx = lEx.InnerException;
            }
            WriteLine("error: " + lEx.GetType().Name + ": " + lEx.Message);
            string lTrace = lEx.StackTrace;
            if (!string.IsNullOrEmpty(lTrace))
            {
                WriteLine("  " + lTrace.Split('\n')[0].Trim());
            }
        }

        #endregion
    }
}
