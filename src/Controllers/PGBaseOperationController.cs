/*
 * Base for the plan guide operation dialogs. It holds the composition container and two lazily
 * exported view models: the target database options and the operation result. The constructor sets
 * up the options view model: Skip for existing plan guides, backup turned on, a default backup
 * file name and a browse command that opens a save dialog. Derived controllers call OpenFileDialog
 * and BackupFileDialog to pick files and call Shutdown last, which releases the target database
 * export.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.Waf.Applications;
using System.Waf.Applications.Services;

using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

using System.Collections.ObjectModel;
using Torritix.Tuning.Common.Applications.Services;
using Torritix.Tuning.Common.Business;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    internal class PGBaseOperationController : Controller
    {
        /// <summary>
        /// Shared with derived controllers, which resolve dialogs, message boxes and other services
        /// from it on each use.
        /// </summary>
        protected readonly CompositionContainer FContainer;

        /// <summary>
        /// The constructor reads Value at once, so both view models exist as soon as the controller
        /// is built.
        /// </summary>
        protected internal Lazy<PGTargetDBOperationViewModel> FPGTargetDBOperationViewModel;
        protected internal Lazy<PGOperationResultViewModel> FPGOperationResultViewModel;

        /// <summary>
        /// Browse command for the backup path; it is bound to the options view model's
        /// OpenFileCommand.
        /// </summary>
        private DelegateCommand FOpenFileCommand = null;

        public PGBaseOperationController(CompositionContainer aContainer)
        {
            FContainer = aContainer;
            FOpenFileCommand = new DelegateCommand(BackupFileCommand);
            FPGTargetDBOperationViewModel = FContainer.GetExport<PGTargetDBOperationViewModel>();
            // Defaults the dialog to Skip with backup turned on, so by default existing plan
            // guides are skipped.
            FPGTargetDBOperationViewModel.Value.SelectedActionOnExistPG = (int)TActionForExistPGS.Skip;
            FPGTargetDBOperationViewModel.Value.IsBackupPG = true;
            FPGTargetDBOperationViewModel.Value.BackupPath = PGUtils.GetDefaultBackupName();
            FPGTargetDBOperationViewModel.Value.OpenFileCommand = FOpenFileCommand;
            FPGOperationResultViewModel = FContainer.GetExport<PGOperationResultViewModel>();
        }

        /// <summary>
        /// Derived overrides release their own exports first and then call this. Afterwards the
        /// field is null, so any later read of FPGTargetDBOperationViewModel throws.
        /// </summary>
        public virtual void Shutdown()
        {
            FContainer.ReleaseExport(FPGTargetDBOperationViewModel);
            FPGTargetDBOperationViewModel = null;
        }

        /// <summary>
        /// Starts the dialog at the current backup path and writes back only when the user
        /// confirms, so a cancel keeps the old value.
        /// </summary>
        private void BackupFileCommand()
        {
            string path = FPGTargetDBOperationViewModel.Value.BackupPath;

            if(BackupFileDialog(ref path))
            {
                FPGTargetDBOperationViewModel.Value.BackupPath = path;
            }
        }

        /// <summary>
        /// Shows a save dialog with the plan guide filter preselected and All Files second. On
        /// success it writes the chosen file into aPath and returns true. On cancel aPath is
        /// untouched and it returns false.
        /// </summary>
        protected bool BackupFileDialog(ref string aPath)
        {
            IFileDialogService FileDialog = FContainer.GetExport<IFileDialogService>().Value;
            var fileTypes = new ObservableCollection<FileType>();
            var QSOSSFileType = new FileType("Plan Guide DAT files", ".qsosspg");
            var AllFileType = new FileType("All Files", ".*");
            fileTypes.Add(QSOSSFileType);
            fileTypes.Add(AllFileType);

            var result = FileDialog.ShowSaveFileDialog(fileTypes, QSOSSFileType, aPath);

            if(result.IsValid)
            {
                aPath = result.FileName;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Same filters and contract as BackupFileDialog, but uses an open dialog; the import
        /// controller uses it to choose the source file.
        /// </summary>
        protected bool OpenFileDialog(ref string aPath)
        {
            IFileDialogService FileDialog = FContainer.GetExport<IFileDialogService>().Value;
            var fileTypes = new ObservableCollection<FileType>();
            var QSOSSFileType = new FileType("Plan Guide DAT files", ".qsosspg");
            var AllFileType = new FileType("All Files", ".*");
            fileTypes.Add(QSOSSFileType);
            fileTypes.Add(AllFileType);

            var result = FileDialog.ShowOpenFileDialog(fileTypes, QSOSSFileType, aPath);

            if (result.IsValid)
            {
                aPath = result.FileName;
                return true;
            }

            return false;
        }
    }
}
