// Stand-in for the suite framework's DeletableTabService: a tab strip with selection and closable
// tabs, which also serves ITabService's members.
using System;
using System.Collections.ObjectModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Torritix.Tuning.Common.Applications.Services;

namespace Torritix.Tuning.Common.Applications.Tab
{
    /// <summary>
    /// A tab strip: tabs, the selected tab (raises "SelectedTabItem"; calls the old tab's
    /// unselected and the new tab's selected action) and DeleteCommand (raises TabDeleting, removes
    /// the tab unless cancelled, then selects a neighbour or null).
    /// </summary>
    public class DeletableTabService : Model, IDeletableTabService, ITabService
    {
        #region Fields

        private const string C_Prop_SelectedTabItem = "SelectedTabItem";

        private readonly ObservableCollection<ITabItem> FTabItems;
        private readonly ReadOnlyObservableCollection<ITabItem> FReadOnlyTabItems;
        private readonly DelegateCommand FDeleteCommand;
        private ITabItem FSelectedTabItem;

        #endregion

        #region Ctor

        public DeletableTabService()
        {
            FTabItems = new ObservableCollection<ITabItem>();
            FReadOnlyTabItems = new ReadOnlyObservableCollection<ITabItem>(FTabItems);
            FDeleteCommand = new DelegateCommand(DeleteTab, CanDeleteTab);
        }

        #endregion

        #region Properties

        public ReadOnlyObservableCollection<ITabItem> TabItems
        {
            get { return FReadOnlyTabItems; }
        }

        public ITabItem SelectedTabItem
        {
            get { return FSelectedTabItem; }
            set
            {
                if (FSelectedTabItem == value)
                {
                    return;
                }
                if (value != null && !FTabItems.Contains(value))
                {
                    throw new ArgumentException("The tab is not in this tab strip.", "value");
                }

                ITabItem lOldItem = FSelectedTabItem;
                FSelectedTabItem = value;
                if (lOldItem is TTabItem)
                {
                    ((TTabItem)lOldItem).RaiseUnselected();
                }
                RaisePropertyChanged(C_Prop_SelectedTabItem);
                if (value is TTabItem)
                {
                    ((TTabItem)value).RaiseSelected();
                }
                FDeleteCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand DeleteCommand
        {
            get { return FDeleteCommand; }
        }

        /// <summary>
        /// The delay the WPF tab strip waited before running selection actions; kept, not used
        /// (the stand-in runs them at once).
        /// </summary>
        public int SelectedTabItemDelay { get; set; }

        /// <summary>
        /// The UI-thread service the WPF tab strip marshalled through; kept, not used (one thread).
        /// </summary>
        public Lazy<ISynchronizationService> ISynchronizationService { get; set; }

        #endregion

        #region Events

        public event EventHandler<TabDeletingEventArgs> TabDeleting;

        #endregion

        #region Methods

        public ITabItem AddTabItem(string aHeader, DTabShowAction aSelectedAction, Action aUnselectedAction, object aTag)
        {
            TTabItem lItem = new TTabItem(aHeader, aHeader, aTag, FTabItems.Count, aSelectedAction, aUnselectedAction);
            FTabItems.Add(lItem);
            FDeleteCommand.RaiseCanExecuteChanged();
            return lItem;
        }

        public ITabItem AddTabItem(string aHeader, DTabShowAction aSelectedAction, Action aUnselectedAction, int aOrder, object aModule, bool aIsEnabled, string aToolTip)
        {
            TTabItem lItem = new TTabItem(aHeader, aToolTip, aModule, aOrder, aSelectedAction, aUnselectedAction);
            int lIndex = 0;
            while (lIndex < FTabItems.Count && OrderOf(FTabItems[lIndex]) <= aOrder)
            {
                lIndex++;
            }
            FTabItems.Insert(lIndex, lItem);
            FDeleteCommand.RaiseCanExecuteChanged();
            return lItem;
        }

        public void PerformSelectTabModule(object aModule)
        {
            ITabItem lItem = FindByTag(aModule);
            if (lItem == null)
            {
                throw new ArgumentException("No tab was added for " + aModule + ".", "aModule");
            }
            SelectedTabItem = lItem;
        }

        private static int OrderOf(ITabItem aItem)
        {
            TTabItem lItem = aItem as TTabItem;
            return lItem != null ? lItem.Order : 0;
        }

        private ITabItem FindByTag(object aTag)
        {
            foreach (ITabItem lItem in FTabItems)
            {
                if (Equals(lItem.Tag, aTag))
                {
                    return lItem;
                }
            }
            return null;
        }

        /// <summary>
        /// The tab a DeleteCommand parameter names: the tab itself, a tab's tag, or null for the selected tab.
        /// </summary>
        private ITabItem ResolveTab(object aParameter)
        {
            if (aParameter == null)
            {
                return FSelectedTabItem;
            }
            ITabItem lItem = aParameter as ITabItem;
            if (lItem != null)
            {
                return FTabItems.Contains(lItem) ? lItem : null;
            }
            return FindByTag(aParameter);
        }

        private bool CanDeleteTab(object aParameter)
        {
            return ResolveTab(aParameter) != null;
        }

        private void DeleteTab(object aParameter)
        {
            ITabItem lItem = ResolveTab(aParameter);

            TabDeletingEventArgs lArgs = new TabDeletingEventArgs(lItem.Tag);
            EventHandler<TabDeletingEventArgs> lHandler = TabDeleting;
            if (lHandler != null)
            {
                lHandler(this, lArgs);
            }
            if (lArgs.Cancel)
            {
                return;
            }

            // The tab leaves the strip first, so listeners of the removal see the selection change
            // after it.
            int lIndex = FTabItems.IndexOf(lItem);
            FTabItems.Remove(lItem);
            if (FSelectedTabItem == lItem)
            {
                SelectedTabItem = FTabItems.Count == 0 ? null : FTabItems[Math.Min(lIndex, FTabItems.Count - 1)];
            }
            FDeleteCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
