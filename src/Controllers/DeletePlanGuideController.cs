/*
 * Shows the delete-plan-guide dialog and turns its outcome into a list of plan guides to delete
 * plus an optional backup file name. Run fills the view model with the plan guides related to the
 * selection, a default backup name and a file-name check, then shows the dialog modally; on OK it
 * merges the selected and related guides without duplicates. While the dialog is open, a property
 * listener keeps OK enabled only when backup is off or a non-blank backup name is set, and the
 * browse command writes a chosen path back into that name. Run releases the view model on exit, so
 * each controller instance serves one Run.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Waf.Applications;
using System.Waf.Applications.Services;
using Torritix.Tuning.Preferences;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.Common.Applications;
using Torritix.Tuning.Common.Applications.DataModels;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Foundation;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System.Collections.Generic;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class DeletePlanGuideController : Controller
	{
		#region Private members

		private readonly CompositionContainer FContainer;
		/// <summary>
		/// Not readonly because Run sets it to null after releasing the export, so any later use of
		/// it on this instance throws.
		/// </summary>
		private System.Lazy<DeletePlanGuideViewModel> FDeletePlanGuideViewModel;
		private DelegateCommand FBackUpFileCommand;
		private readonly System.Lazy<IShellService> FShellSvr;

		#endregion

		#region Construction
 
		[ImportingConstructor]
		public DeletePlanGuideController(CompositionContainer aContainer, System.Lazy<DeletePlanGuideViewModel> aDeleteViewModel)
		{
			FContainer = aContainer;
			FDeletePlanGuideViewModel = aDeleteViewModel;
			FShellSvr = FContainer.GetExport<IShellService>();

			// Created once and handed to the view model by Initialize, so the dialog's browse
			// command runs BackupFileCommand.
			FBackUpFileCommand = new DelegateCommand(BackupFileCommand);
			Initialize();
			// Removed again in Run's finally block.
			AddWeakEventListener(FDeletePlanGuideViewModel.Value, DeletePlanGuideViewModel_PropertyChanged);
		}
 
		private void DeletePlanGuideViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the two inputs of the rule are handled: with backup on, OK needs a name that is
			// non-empty after trimming (for example "  " disables OK); with backup off, OK is
			// always enabled.
			if(e.PropertyName == "IsBackUp" || e.PropertyName == "DefaultBackUpFullName")
			{
				if(FDeletePlanGuideViewModel.Value.IsBackUp)
				{
					string aName = FDeletePlanGuideViewModel.Value.DefaultBackUpFullName.Trim();
					FDeletePlanGuideViewModel.Value.IsOKEnable = !string.IsNullOrEmpty(aName);
				}
				else
				{
					FDeletePlanGuideViewModel.Value.IsOKEnable = true;
				}
			}
		}
		#endregion
 
		#region Methods


		public void Initialize()
		{
			FDeletePlanGuideViewModel.Value.BackUpFileCommand = FBackUpFileCommand;
		}

		/// <summary>
		/// Opens a save dialog offering the plan guide file type as default and all files, starting
		/// at the current backup name; only a valid result replaces DefaultBackUpFullName, so
		/// cancelling keeps the old name.
		/// </summary>
		private void BackupFileCommand()
		{
			IFileDialogService fileDialogSvr = FContainer.GetExport<IFileDialogService>().Value;

			ObservableCollection<FileType> aFileTypeList = new ObservableCollection<FileType>();

			FileType aFileType = new FileType("Plan Guide DAT files", ".qsosspg");
			FileType allType = new FileType("All Files", ".*");

			aFileTypeList.Add(aFileType);
			aFileTypeList.Add(allType);

			FileDialogResult openResult = fileDialogSvr.ShowSaveFileDialog(aFileTypeList, aFileType, FDeletePlanGuideViewModel.Value.DefaultBackUpFullName);

			if(openResult.IsValid)
			{
				FDeletePlanGuideViewModel.Value.DefaultBackUpFullName = openResult.FileName;
			}
		}

		/// <summary>
		/// Runs this instance.
		/// </summary>
		/// 
		/// <returns>Return true button is ok , false button is cancle </returns>
		public bool Run(ObservableCollection<PlanGuide> aSelectPlanGuide, out string aBackupFileName, out ObservableCollection<PlanGuide> aDeletePlanGuides)
		{ 
			// The out parameters are set first so that cancel returns a null backup name and an
			// empty list.
			try
			{
				aBackupFileName = null;
				aDeletePlanGuides = new ObservableCollection<PlanGuide>();
				// Plan guides related to the selection in the current session; when any exist, the
				// dialog shows the backup view and the related-delete header.
				var aRelatedPlanGuides = ManagePlanGuideUtil.DetachSameQueryTextPlanGuide(aSelectPlanGuide, FContainer.GetExport<IDataService>().Value.CurrentSession);

				FDeletePlanGuideViewModel.Value.IsViewBackUpPlanGuide = aRelatedPlanGuides.Count > 0 ? true : false;
				FDeletePlanGuideViewModel.Value.DeleteHeaderContent = aRelatedPlanGuides.Count > 0 ? rcString.DeleteRelatePlanGuideHeader : rcString.DeletePlanGuideHeader;
				FDeletePlanGuideViewModel.Value.RelatedPlanGuides = aRelatedPlanGuides;
				FDeletePlanGuideViewModel.Value.DefaultBackUpFullName = PGUtils.GetDefaultBackupName();

				var dialogSvc = FContainer.GetExport<IDialogService>();

				// Installed before ShowDialog so the dialog model can check the backup path
				// through ValidateFileName.
				FDeletePlanGuideViewModel.Value.OpenCloseDataModel.EvaluateInputData = new DialogBaseDataModel.EvaluateInput(ValidateFileName);
				dialogSvc.Value.ShowDialog(FShellSvr.Value.ShellView as IView, FDeletePlanGuideViewModel.Value);

				// Compared with true, so a false or null result both count as cancel and return
				// false.
				if(FDeletePlanGuideViewModel.Value.OpenCloseDataModel.WindowCloseResult == true)
				{
					// The backup name is returned only when IsBackUp is true (null: no backup file).
					aBackupFileName = FDeletePlanGuideViewModel.Value.IsBackUp ? FDeletePlanGuideViewModel.Value.DefaultBackUpFullName : null;
					if(FDeletePlanGuideViewModel.Value.IsBackUp)
					{
						// Stores only the folder of the backup path, e.g. C:\Backups\pg.qsosspg
						// stores C:\Backups.
						TConnectionManager.SetParameterValue(TParaBase.SSParameterKey.LatestPlanGuideBackUpFolder, Path.GetDirectoryName(FDeletePlanGuideViewModel.Value.DefaultBackUpFullName));
					}

					// Selected guides come first, then related ones not already present; e.g.
					// selected {A, B} and related {B, C} give {A, B, C}.
					foreach(PlanGuide p in aSelectPlanGuide)
					{
						if(!aDeletePlanGuides.Contains(p))
						{
							aDeletePlanGuides.Add(p);
						}
					}
					
					foreach(PlanGuide p in aRelatedPlanGuides)
					{
						if(!aDeletePlanGuides.Contains(p))
						{
							aDeletePlanGuides.Add(p);
						}
					}

					return true;
				}
				return false;

			}
			finally
			{
				// Runs on every exit, including exceptions: unsubscribes the listener, releases
				// the view model export and clears the field.
				RemoveWeakEventListener(FDeletePlanGuideViewModel.Value, DeletePlanGuideViewModel_PropertyChanged);
				FContainer.ReleaseExport<DeletePlanGuideViewModel>(FDeletePlanGuideViewModel);
				FDeletePlanGuideViewModel = null;
			}
		}

		private void ShowWaitCursor()
		{
			ISynchroniseCursorService aService = FContainer.GetExportedValue<ISynchroniseCursorService>();
			aService.ShowWaitCursor(true);
		}

		private void HideWaitCursor()
		{
			ISynchroniseCursorService aService = FContainer.GetExportedValue<ISynchroniseCursorService>();
			aService.HideWaitCursor();
		}

		/// <summary>
		/// Returns true at once when backup is off; otherwise it checks the backup path through
		/// IFileHelper while a wait cursor shows.
		/// </summary>
		private bool ValidateFileName(out List<UserMessage> outMsg)
		{
			outMsg = new List<UserMessage>();
			if(!FDeletePlanGuideViewModel.Value.IsBackUp)
			{
				return true;
			}

			ShowWaitCursor();
			try
			{
				string retMsg = null;
				var aShellSvc = FContainer.GetExportedValue<IShellService>();
				var aFileHelper = FContainer.GetExportedValue<IFileHelper>();

				var aMsgCategory = aFileHelper.CheckDirectoryAndFileNameInvalid(FDeletePlanGuideViewModel.Value.DefaultBackUpFullName, CheckDirectory.FileIsAvailable, aShellSvc.ShellView, out retMsg);
				// Invalid adds the message and fails without a message box; Error and Warning show
				// a box and then fail the same way; Valid passes; Continue falls through to the
				// final return true; any other result fails with the message.
				if(aMsgCategory == PathValidateResult.Invalid)
				{
					UserMessage aUserMessage = new UserMessage(retMsg, UserMessage.MsgCategory.File);
					outMsg.Add(aUserMessage);
					HideWaitCursor();

					return false;
				}
				else
				{
					if(aMsgCategory != PathValidateResult.Continue)
					{
						switch(aMsgCategory)
						{
							case PathValidateResult.Valid:
								return true;
							case PathValidateResult.Error:
								FContainer.GetExportedValue<IShowMessageService>().ShowError(aShellSvc.ShellView, "Error", retMsg);
								break;
							case PathValidateResult.Warning:
								FContainer.GetExportedValue<IShowMessageService>().ShowWarning(aShellSvc.ShellView, "Warning", retMsg);
								break;
						}

						UserMessage aUserMessage = new UserMessage(retMsg, UserMessage.MsgCategory.File);
						outMsg.Add(aUserMessage);
						HideWaitCursor();

						return false;
					}
				}
			}
			finally
			{
				// Hides the wait cursor on every path, including the early returns.
				HideWaitCursor();
			}

			return true;
		}
		#endregion
	}
}
