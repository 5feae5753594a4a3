using System.ComponentModel.Composition;
using Torritix.Tuning.Common.Applications.ViewModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
   /// <summary>
   /// Scope object script Window viewModel.
   /// </summary>
   [Export]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   internal class ScopeObjectScriptViewModel : DialogViewModelBase<IScopeObjectScriptView>
   {
      /// <summary>
      /// Initializes a new instance of <see cref="ScopeObjectScriptViewModel"/>.
      /// </summary>
      /// <param name="aScopeScriptView">The <see cref="IScopeObjectScriptView"/>.</param>
      [ImportingConstructor]
      public ScopeObjectScriptViewModel([NotNull] IScopeObjectScriptView aScopeScriptView)
         : base(aScopeScriptView)
      { }

      /// <summary>
      /// Gets or sets the caption string.
      /// </summary>
      /// <value>The caption string.</value>
      public string CaptionString
      {
         // Each setter raises a change only when the new string differs by value, so repeated
         // identical text does not refresh the editor.
         get { return FCaptionString; }
         set
         {
            if (FCaptionString != value)
            {
               FCaptionString = value;
               RaisePropertyChanged(() => CaptionString);
            }
         }
      }

      /// <summary>
      /// Gets or sets the header text.
      /// </summary>
      /// <value>The header text.</value>
      public string HeaderText
      {
         get { return FHeaderText; }
         set
         {
            if (FHeaderText != value)
            {
               FHeaderText = value;
               RaisePropertyChanged(() => HeaderText);
            }
         }
      }

      /// <summary>
      /// Gets or sets the SQL text.
      /// </summary>
      /// <value>The SQL text.</value>
      public string SQLText
      {
         get { return FSQLText; }
         set
         {
            if (FSQLText != value)
            {
               FSQLText = value;
               RaisePropertyChanged(() => SQLText);
            }
         }
      }

      /// <summary>
      /// Gets or sets the highlight SQL text.
      /// </summary>
      /// <value>The highlight SQL text.</value>
      public string HighlighSQLText
      {
         // Kept separate from SQLText so the view can highlight part of the script.
         get { return FHighlighSQLText; }
         set
         {
            if (FHighlighSQLText != value)
            {
               FHighlighSQLText = value;
               RaisePropertyChanged(() => HighlighSQLText);
            }
         }
      }

      /// <summary>
      /// Gets or sets the highlight RGB.
      /// </summary>
      /// <value>The highlight RGB.</value>
      public string HighlightRGB
      {
         // Stored as text, so the view is responsible for reading it as a colour.
         get { return FHighlightRGB; }
         set
         {
            if (FHighlightRGB != value)
            {
               FHighlightRGB = value;
               RaisePropertyChanged(() => HighlightRGB);
            }
         }
      }

      #region FieldDefinition
      /// <summary>
      /// Fields are declared at the end of the class; the properties above read them, and all start
      /// null.
      /// </summary>
      string FCaptionString;
      string FHeaderText;
      string FSQLText;
      string FHighlighSQLText;
      string FHighlightRGB;
      #endregion
   }
}
