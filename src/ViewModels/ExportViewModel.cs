using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Torritix.Tuning.Common.Applications.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{

   /// <summary>
   /// ExportPG window viewModel.
   /// </summary>
   [PartCreationPolicy(CreationPolicy.NonShared)]
   [Export]
   internal class ExportViewModel : DialogViewModelBase<IExportView>
   {
      ICommand FExportFileCommand;
      string FDefaultExportFullName;
      /// <summary>
      /// Starts true, so the OK button is enabled until a controller turns it off.
      /// </summary>
      Boolean FIsOkEnable = true;

      /// <summary>
      /// Instantiates a new instance of <see cref="ExportViewModel"/>.
      /// </summary>
      /// <param name="aExportView">The <see cref="IExportView"/>.</param>
      [ImportingConstructor]
      public ExportViewModel([NotNull] IExportView aExportView) : base(aExportView)
      { }

      /// <summary>
      /// Gets or sets the export file command.
      /// </summary>
      /// <value>The get file command.</value>
      public ICommand ExportFileCommand
      {
         get { return FExportFileCommand; }
         set
         {
            // Commands are compared by reference; only a different instance raises
            // PropertyChanged.
            if (FExportFileCommand != value)
            {
               FExportFileCommand = value;
               RaisePropertyChanged(() => ExportFileCommand);
            }
         }
      }

      /// <summary>
      /// Gets or sets the default export full name.
      /// </summary>
      /// <value>The default export full name.</value>
      public string DefaultExportFullName
      {
         get { return FDefaultExportFullName; }
         set
         {
            // String inequality here is by value, so setting an equal path again raises no
            // notification.
            if (FDefaultExportFullName != value)
            {
               FDefaultExportFullName = value;
               RaisePropertyChanged(() => DefaultExportFullName);
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is ok enable.
      /// </summary>
      /// <value><c>true</c> if this instance is ok enable; otherwise, <c>false</c>.</value>
      public Boolean IsOkEnable
      {
         get { return FIsOkEnable; }
         set
         {
            // The notification fires only on a real true/false flip, which keeps bindings from
            // refreshing needlessly.
            if (FIsOkEnable != value)
            {
               FIsOkEnable = value;
               RaisePropertyChanged(() => IsOkEnable);
            }
         }
      }
   }
}
