/*
 * Shows the export dialog and returns the file the plan guides are to be written to. Run sets a
 * default export name and a file-name check, shows the dialog modally, and on OK stores the chosen
 * folder and returns the full path; cancel returns null. While the dialog is open, a property
 * listener enables OK only for a non-blank name, and the browse command writes a picked path back
 * into the view model. Run releases the view model on exit, so each instance serves one Run.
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
using System.Collections.Generic;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	class ExportController : Controller
	{
		#region Private members

		private readonly CompositionContainer FContainer;
		/// <summary>
		/// Cleared by Run's finally block after the export is released, so later use of it on this
		/// instance throws.
		/// </summary>
		private System.Lazy<ExportViewModel> FExportViewModel;
		private DelegateCommand FExportFileCommand;
		private readonly System.Lazy<IShellService> FShellSvr;

		#endregion

		#region Construction
		[ImportingConstructor]
		public ExportController(CompositionContainer aContainer, System.Lazy<ExportViewModel> aExportViewModel)
		{
			FContainer = aContainer;
			FExportViewModel = aExportViewModel;
			FShellSvr = FContainer.GetExport<IShellService>();

			FExportFileCommand = new DelegateCommand(ExportToFileCommand);

			// Removed again in Run's finally block.
			AddWeakEventListener(FExportViewModel.Value, ExportViewModel_PropertyChanged);

			Initialize();
		}

		private void ExportViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// OK depends only on the export name being non-empty after trimming: "  " disables it,
			// "a.qsosspg" enables it.
			if(e.PropertyName == "DefaultExportFullName")
			{
				string aName = FExportViewModel.Value.DefaultExportFullName.Trim();
				FExportViewModel.Value.IsOkEnable = !string.IsNullOrEmpty(aName);
			}
		}

		#endregion

		#region Methods

		public void Initialize()
		{
			FExportViewModel.Value.ExportFileCommand = FExportFileCommand;
		}
		/// <summary>
		/// Save dialog with the plan guide file type as default and all files as second choice,
		/// starting at the current name; a cancelled or invalid result leaves the name unchanged.
		/// </summary>
		private void ExportToFileCommand()
		{
			IFileDialogService fileDialogSvr = FContainer.GetExport<IFileDialogService>().Value;

			ObservableCollection<FileType> aFileTypeList = new ObservableCollection<FileType>();

			FileType aFileType = new FileType("Plan Guide DAT files", ".qsosspg");
			FileType allType = new FileType("All Files", ".*");

			aFileTypeList.Add(aFileType);
			aFileTypeList.Add(allType);

			FileDialogResult openResult = fileDialogSvr.ShowSaveFileDialog(aFileTypeList, aFileType, FExportViewModel.Value.DefaultExportFullName);

			if(openResult.IsValid)
			{
				FExportViewModel.Value.DefaultExportFullName = openResult.FileName;
			}
		}

		/// <summary>
		/// Runs this instance.
		/// </summary>
		/// 
		/// <returns>The chosen export file name when ok, null when cancelled</returns>
		public string Run()
		{
			try
			{
				// Each Run starts from the default export name, overwriting whatever the view
				// model held.
				FExportViewModel.Value.DefaultExportFullName = PGUtils.GetDefaultExportFileName();

				var dialogSvc = FContainer.GetExport<IDialogService>();
				// Set before ShowDialog so the dialog model can consult ValidateFileName.
				FExportViewModel.Value.OpenCloseDataModel.EvaluateInputData = new DialogBaseDataModel.EvaluateInput(ValidateFileName);
				dialogSvc.Value.ShowDialog(FShellSvr.Value.ShellView as IView, FExportViewModel.Value);

				// Only an explicit true counts as OK; false or null return null.
				if(FExportViewModel.Value.OpenCloseDataModel.WindowCloseResult == true)
				{
					// Stores the folder of the chosen path, e.g. C:\Exports\pg.qsosspg gives
					// C:\Exports.
					TConnectionManager.SetParameterValue(TParaBase.SSParameterKey.LatestPlanGuideExportFolder, Path.GetDirectoryName(FExportViewModel.Value.DefaultExportFullName));
					return FExportViewModel.Value.DefaultExportFullName;
				}

				return null;
			}
			finally
			{
				// Runs on every exit, also after exceptions, so the listener and the view model
				// export are released.
				RemoveWeakEventListener(FExportViewModel.Value, ExportViewModel_PropertyChanged);
				FContainer.ReleaseExport<ExportViewModel>(FExportViewModel);
				FExportViewModel = null;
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
		/// There is no opt-out here: every export path is checked through IFileHelper while a wait
		/// cursor shows. Invalid fails with the message only; Error and Warning show a message box
		/// and then fail; Valid passes; Continue falls through to return true; any other result
		/// fails.
		/// </summary>
		private bool ValidateFileName(out List<UserMessage> outMsg)
		{
			outMsg = new List<UserMessage>();
			try
			{
				string retMsg = null;
				ShowWaitCursor();

				var aShellSvc = FContainer.GetExportedValue<IShellService>();
				var aFileHelper = FContainer.GetExportedValue<IFileHelper>();

				var aMsgCategory = aFileHelper.CheckDirectoryAndFileNameInvalid(FExportViewModel.Value.DefaultExportFullName, CheckDirectory.FileIsAvailable, aShellSvc.ShellView, out retMsg);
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
				// Hides the cursor on every exit path.
				HideWaitCursor();
			}

			return true;
		}
		#endregion		
	}
}
