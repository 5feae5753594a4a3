// Stand-in for the suite framework's tab types: tab items, the tab strip interfaces (ITabService is
// implemented by the shell for its module tab strip) and the tab deleting event.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Torritix.Tuning.Common.Applications.Tab
{
    /// <summary>
    /// Called when a tab is selected: aIsFirstTime is true on its first selection; aTag is its tag.
    /// </summary>
    public delegate void DTabShowAction(bool aIsFirstTime, object aTag);

    /// <summary>
    /// A tab.
    /// </summary>
    public interface ITabItem
    {
        /// <summary>The text on the tab.</summary>
        string Header { get; }

        /// <summary>The tab's tooltip.</summary>
        string ToolTip { get; }

        /// <summary>What the tab stands for (a module key, a session's connection profile…).</summary>
        object Tag { get; }
    }

    /// <summary>
    /// A tab with its selected and unselected actions.
    /// </summary>
    public class TTabItem : ITabItem
    {
        #region Fields

        private readonly string FHeader;
        private readonly string FToolTip;
        private readonly object FTag;
        private readonly int FOrder;
        private readonly DTabShowAction FSelectedAction;
        private readonly Action FUnselectedAction;
        private bool FWasSelected;

        #endregion

        public TTabItem(string aHeader, string aToolTip, object aTag, int aOrder, DTabShowAction aSelectedAction, Action aUnselectedAction)
        {
            FHeader = aHeader;
            FToolTip = aToolTip;
            FTag = aTag;
            FOrder = aOrder;
            FSelectedAction = aSelectedAction;
            FUnselectedAction = aUnselectedAction;
        }

        #region Properties

        public string Header
        {
            get { return FHeader; }
        }

        public string ToolTip
        {
            get { return FToolTip; }
        }

        public object Tag
        {
            get { return FTag; }
        }

        /// <summary>
        /// Tabs are ordered by this value.
        /// </summary>
        public int Order
        {
            get { return FOrder; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calls the selected action, with isFirstTime true on the first call only.
        /// </summary>
        public void RaiseSelected()
        {
            bool lIsFirstTime = !FWasSelected;
            FWasSelected = true;
            if (FSelectedAction != null)
            {
                FSelectedAction(lIsFirstTime, FTag);
            }
        }

        /// <summary>
        /// Calls the unselected action.
        /// </summary>
        public void RaiseUnselected()
        {
            if (FUnselectedAction != null)
            {
                FUnselectedAction();
            }
        }

        #endregion
    }

    /// <summary>
    /// Arguments of a tab's deleting: set Cancel to keep the tab.
    /// </summary>
    public class TabDeletingEventArgs : CancelEventArgs
    {
        private readonly object FTabTag;

        public TabDeletingEventArgs(object aTabTag)
        {
            FTabTag = aTabTag;
        }

        /// <summary>
        /// The tag of the tab being deleted.
        /// </summary>
        public object TabTag
        {
            get { return FTabTag; }
        }
    }

    /// <summary>
    /// The shell's module tab strip (implemented by the shell; DeletableTabService also implements it).
    /// </summary>
    public interface ITabService
    {
        /// <summary>Adds a tab (ordered by aOrder) for module aModule; selecting it calls aSelectedAction(isFirstTime, aModule), leaving it calls aUnselectedAction; returns the tab.</summary>
        ITabItem AddTabItem(string aHeader, DTabShowAction aSelectedAction, Action aUnselectedAction, int aOrder, object aModule, bool aIsEnabled, string aToolTip);

        /// <summary>Selects the tab added for aModule as a person clicking it would (unselected action of the old tab, then selected action of the new one).</summary>
        void PerformSelectTabModule(object aModule);
    }

    /// <summary>
    /// A tab strip whose tabs the person can close.
    /// </summary>
    public interface IDeletableTabService
    {
        /// <summary>The tabs, in order.</summary>
        ReadOnlyObservableCollection<ITabItem> TabItems { get; }

        /// <summary>The selected tab, or null.</summary>
        ITabItem SelectedTabItem { get; set; }
    }
}
