// Stand-in for the shell program's services that the modules import (WPF shell window, message boxes,
// modal dialogs, file dialogs, status bar, UI-thread dispatcher, wait cursor, path checks): thin MEF
// parts that show and ask everything through the text shell.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Waf.Applications;
using System.Waf.Applications.Services;
using Torritix.Tuning.Common.Applications;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Applications.Services;
using Torritix.Tuning.Common.Business.StatusBar;

namespace TextShell
{
    /// <summary>
    /// The shell window as the module sees it: the dialogs' owner, the content area, the status bar.
    /// </summary>
    [Export(typeof(IShellService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TShellService : IShellService
    {
        [Import]
        private TTextShell FShell;

        public object ShellView
        {
            get { return FShell.ShellView; }
        }

        public object ContentView
        {
            get { return FShell.ContentView; }
            set { FShell.ContentView = value; }
        }

        public void ActivateStatusBarNotificationService(IStatusBarNotificationService aService)
        {
            FShell.ActivateStatusBar(aService);
        }
    }

    /// <summary>
    /// The shell window itself (owner of message boxes and dialogs).
    /// </summary>
    public class TShellView : TTextView
    {
        public override string Title
        {
            get { return "shell window"; }
        }
    }

    /// <summary>
    /// Message boxes: printed with their kind, title and text; a yes/no question reads "yes" or "no".
    /// </summary>
    [Export(typeof(IShowMessageService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TShowMessageService : IShowMessageService
    {
        [Import]
        private TTextShell FShell;

        public void ShowError(object aOwner, string aMessage)
        {
            FShell.ShowMessageBox("Error", null, aMessage);
        }

        public void ShowError(object aOwner, string aCaption, string aMessage)
        {
            FShell.ShowMessageBox("Error", aCaption, aMessage);
        }

        public void ShowWarning(object aOwner, string aCaption, string aMessage)
        {
            FShell.ShowMessageBox("Warning", aCaption, aMessage);
        }

        public bool ShowYesNoQuestion(object aOwner, string aCaption, string aMessage)
        {
            return FShell.AskYesNo(aCaption, aMessage);
        }
    }

    /// <summary>
    /// Modal dialogs of DialogViewModelBase view models (see TDialogRunner).
    /// </summary>
    [Export(typeof(IDialogService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TDialogService : IDialogService
    {
        [Import]
        private TTextShell FShell;

        public bool? ShowDialog(IView aOwner, object aViewModel)
        {
            System.Reflection.PropertyInfo lViewProperty = aViewModel.GetType().GetProperty("View");
            TTextView lView = lViewProperty == null ? null : lViewProperty.GetValue(aViewModel, null) as TTextView;
            string lTitle = lView != null ? lView.Title : aViewModel.GetType().Name;
            TDialogRunner lRunner = new TDialogRunner(FShell, aViewModel, lView, lTitle);
            lRunner.Run();
            System.Reflection.PropertyInfo lOpenClose = aViewModel.GetType().GetProperty("OpenCloseDataModel");
            Torritix.Tuning.Common.Applications.DataModels.DialogBaseDataModel lModel = lOpenClose == null ? null
                : lOpenClose.GetValue(aViewModel, null) as Torritix.Tuning.Common.Applications.DataModels.DialogBaseDataModel;
            return lModel != null ? lModel.WindowCloseResult : null;
        }
    }

    /// <summary>
    /// File dialogs: print the file types and the proposed name, read one line (empty = cancel).
    /// </summary>
    [Export(typeof(IFileDialogService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TFileDialogService : IFileDialogService
    {
        [Import]
        private TTextShell FShell;

        public FileDialogResult ShowOpenFileDialog(IEnumerable<FileType> aFileTypes, FileType aDefaultFileType, string aDefaultFileName)
        {
            return Show("Open", aFileTypes, aDefaultFileName);
        }

        public FileDialogResult ShowSaveFileDialog(IEnumerable<FileType> aFileTypes, FileType aDefaultFileType, string aDefaultFileName)
        {
            return Show("Save", aFileTypes, aDefaultFileName);
        }

        private FileDialogResult Show(string aKind, IEnumerable<FileType> aFileTypes, string aDefaultFileName)
        {
            string lTypes = aFileTypes == null ? string.Empty
                : string.Join(", ", aFileTypes.Select(t => t.Description + " (*" + t.FileExtension + ")"));
            FShell.WriteLine("[" + aKind + " file] " + lTypes);
            FShell.WriteLine("  file name (empty line = cancel), proposed: " + (aDefaultFileName ?? string.Empty));
            string lLine = FShell.ReadLine();
            if (lLine == null || lLine.Trim().Length == 0)
            {
                FShell.WriteLine("  cancelled");
                return new FileDialogResult();
            }
            return new FileDialogResult(lLine.Trim());
        }
    }

    /// <summary>
    /// The status bar (progress, "Total n Rows", "Selected n Rows"); the shell prints it while it is
    /// the activated one.
    /// </summary>
    [Export(typeof(IStatusBarNotificationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TStatusBarService : TStatusBarNotificationService
    {
        /// <summary>
        /// The status bar as one line: the non-empty texts joined by " | ".
        /// </summary>
        public string Line
        {
            get
            {
                string lLine = string.Join(" | ", new[] { ProgressText, TotalText, SelectedText }.Where(t => !string.IsNullOrEmpty(t)));
                return lLine.Length == 0 ? "(empty)" : lLine;
            }
        }
    }

    /// <summary>
    /// The UI-thread dispatcher: the text shell runs everything on one thread.
    /// </summary>
    [Export(typeof(ISynchronizationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TSynchronizationService : ISynchronizationService
    {
        public bool CheckAccess()
        {
            return true;
        }

        public void Invoke(Action aAction)
        {
            aAction();
        }
    }

    /// <summary>
    /// The wait cursor: not shown (a text shell has no cursor to change).
    /// </summary>
    [Export(typeof(ISynchroniseCursorService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TSynchroniseCursorService : ISynchroniseCursorService
    {
        public void ShowWaitCursor(bool aImmediately)
        {
        }

        public void HideWaitCursor()
        {
        }
    }

    /// <summary>
    /// Path checks: bad folder or file name, missing file, and the yes/no question
    /// before an existing file is replaced.
    /// </summary>
    [Export(typeof(IFileHelper))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TFileHelper : IFileHelper
    {
        /// <summary>
        /// Characters Windows refuses in a file name (refused here too, so paths behave alike).
        /// </summary>
        private static readonly char[] CInvalidNameChars = "<>:\"|?*/\\".ToCharArray().Concat(Path.GetInvalidFileNameChars()).Distinct().ToArray();

        [Import]
        private TTextShell FShell;

        public PathValidateResult CheckDirectoryAndFileNameInvalid(string aPath, CheckDirectory aCheck, object aOwner, out string aMessage)
        {
            aMessage = null;
            string lFolder;
            string lName;
            bool lNameValid = SplitPath(aPath, out lFolder, out lName);
            bool lFolderValid = lNameValid && (lFolder.Length == 0 || Directory.Exists(lFolder));
            if (!lNameValid)
            {
                aMessage = string.Format("The file name '{0}' is not valid.", aPath ?? string.Empty);
            }
            else if (!lFolderValid)
            {
                aMessage = string.Format("The folder '{0}' does not exist.", lFolder);
            }
            switch (aCheck)
            {
                case CheckDirectory.FileIsAvailable:
                    if (!lNameValid || !lFolderValid)
                    {
                        return PathValidateResult.Invalid;
                    }
                    if (File.Exists(aPath) && !FShell.AskYesNo("Confirm", string.Format("The file '{0}' already exists. Replace it?", aPath)))
                    {
                        aMessage = string.Format("The file '{0}' already exists.", aPath);
                        return PathValidateResult.Invalid;
                    }
                    return PathValidateResult.Continue;
                case CheckDirectory.CheckDirectoryOnly:
                    if (!lNameValid)
                    {
                        return PathValidateResult.InvalidFileName;
                    }
                    if (!lFolderValid)
                    {
                        return PathValidateResult.InvalidPath;
                    }
                    if (!File.Exists(aPath))
                    {
                        aMessage = string.Format("The file '{0}' does not exist.", aPath);
                        return PathValidateResult.FileNotExists;
                    }
                    return PathValidateResult.Valid;
                case CheckDirectory.CheckDirectoryAndDirectoryMustExisted:
                    if (!lNameValid)
                    {
                        return PathValidateResult.InvalidFileName;
                    }
                    return lFolderValid ? PathValidateResult.Valid : PathValidateResult.InvalidPath;
                default:
                    return lNameValid && lFolderValid ? PathValidateResult.Success : PathValidateResult.Error;
            }
        }

        /// <summary>
        /// Splits a path into its folder ("" = the current one) and file name; false when the
        /// name is empty or has characters a file name cannot have.
        /// </summary>
        private static bool SplitPath(string aPath, out string aFolder, out string aName)
        {
            aFolder = string.Empty;
            aName = string.Empty;
            if (string.IsNullOrWhiteSpace(aPath) || aPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            int lSlash = aPath.LastIndexOfAny(new[] { '/', '\\' });
            aFolder = lSlash < 0 ? string.Empty : aPath.Substring(0, lSlash + 1);
            aName = aPath.Substring(lSlash + 1);
            if (aFolder.Length > 1)
            {
                aFolder = aFolder.TrimEnd('/', '\\');
            }
            return aName.Trim().Length > 0 && aName.IndexOfAny(CInvalidNameChars) < 0;
        }
    }
}
