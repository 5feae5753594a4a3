// Stand-in for the suite framework's toolbar data models: the buttons and separators a module's
// toolbar is drawn from.
using System.Waf.Applications;
using System.Windows.Input;

namespace Torritix.Tuning.Common.Applications.DataModels
{
    /// <summary>
    /// The glyph a toolbar item shows.
    /// </summary>
    public enum ToolBarGlyphType
    {
        Delete,
        Enable,
        Disable,
        Validate,
        Refresh,
        Migarte,
        Import,
        Export,
        Find,
        FindAndReplace
    }

    /// <summary>
    /// Base of toolbar items: name, text, hint and glyphs, with change notification.
    /// </summary>
    public abstract class BaseUIDataModel : DataModel
    {
        #region Fields

        private string FName;
        private string FDisplayName;
        private string FHints;
        private ToolBarGlyphType FGlyph;
        private ToolBarGlyphType FLargeGlyph;

        #endregion

        #region Properties

        /// <summary>
        /// The item's name, by which code finds it (e.g. "btnFilter").
        /// </summary>
        public string Name
        {
            get { return FName; }
            set
            {
                if (FName != value)
                {
                    FName = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string DisplayName
        {
            get { return FDisplayName; }
            set
            {
                if (FDisplayName != value)
                {
                    FDisplayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public string Hints
        {
            get { return FHints; }
            set
            {
                if (FHints != value)
                {
                    FHints = value;
                    RaisePropertyChanged("Hints");
                }
            }
        }

        public ToolBarGlyphType Glyph
        {
            get { return FGlyph; }
            set
            {
                if (FGlyph != value)
                {
                    FGlyph = value;
                    RaisePropertyChanged("Glyph");
                }
            }
        }

        public ToolBarGlyphType LargeGlyph
        {
            get { return FLargeGlyph; }
            set
            {
                if (FLargeGlyph != value)
                {
                    FLargeGlyph = value;
                    RaisePropertyChanged("LargeGlyph");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A toolbar button: runs CommandAction when pressed.
    /// </summary>
    public class BarButtonDataModel : BaseUIDataModel
    {
        #region Fields

        private string FShortCutKey;
        private ICommand FCommandAction;

        #endregion

        #region Properties

        public string ShortCutKey
        {
            get { return FShortCutKey; }
            set
            {
                if (FShortCutKey != value)
                {
                    FShortCutKey = value;
                    RaisePropertyChanged("ShortCutKey");
                }
            }
        }

        /// <summary>
        /// The command the button runs; the button is enabled while its CanExecute is true.
        /// </summary>
        public ICommand CommandAction
        {
            get { return FCommandAction; }
            set
            {
                if (FCommandAction != value)
                {
                    FCommandAction = value;
                    RaisePropertyChanged("CommandAction");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A separator between toolbar buttons.
    /// </summary>
    public class BarItemLinkSeparatorDataModel : BaseUIDataModel
    {
    }
}
