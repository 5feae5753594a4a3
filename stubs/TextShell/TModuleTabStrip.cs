// Stand-in for the shell window's module tab strip (the suite's WPF tab control of modules) and its
// ITabService: modules add their tab; selecting a tab runs its show action.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Torritix.Tuning.Common.Applications.Tab;

namespace TextShell
{
    /// <summary>
    /// The module tab strip: a tab strip (ordered tabs, selection running the tabs' actions) that
    /// prints its changes.
    /// </summary>
    public class TModuleTabStrip : DeletableTabService
    {
        #region Fields

        private readonly TTextShell FShell;

        #endregion

        #region Ctor

        public TModuleTabStrip(TTextShell aShell)
        {
            FShell = aShell;
            ((INotifyCollectionChanged)TabItems).CollectionChanged += TabItems_CollectionChanged;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Selects the tab whose header is aHeader, as a person clicking it.
        /// </summary>
        public void Select(string aHeader)
        {
            ITabItem lItem = TabItems.FirstOrDefault(t => string.Equals(t.Header, aHeader, StringComparison.OrdinalIgnoreCase));
            if (lItem == null)
            {
                throw new ArgumentException("No module tab " + aHeader + ".", "aHeader");
            }
            SelectedTabItem = lItem;
        }

        /// <summary>
        /// The strip as one line: the tabs, the selected one between brackets.
        /// </summary>
        public string Line
        {
            get
            {
                return string.Join("  ", TabItems.Select(t => t == SelectedTabItem ? "[" + t.Header + "]" : t.Header));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Prints the selection before the selected tab's action runs (the person clicked it).
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "SelectedTabItem")
            {
                FShell.WriteLine("module tabs: " + Line);
            }
        }

        private void TabItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ITabItem lItem in e.NewItems)
                {
                    FShell.WriteLine("module tabs: + " + lItem.Header + " (" + lItem.ToolTip + ")");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// The ITabService the modules import: the shell's module tab strip.
    /// </summary>
    [Export(typeof(ITabService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TModuleTabService : ITabService
    {
        [Import]
        private TTextShell FShell;

        public ITabItem AddTabItem(string aHeader, DTabShowAction aSelectedAction, Action aUnselectedAction, int aOrder, object aModule, bool aIsEnabled, string aToolTip)
        {
            return FShell.ModuleTabs.AddTabItem(aHeader, aSelectedAction, aUnselectedAction, aOrder, aModule, aIsEnabled, aToolTip);
        }

        public void PerformSelectTabModule(object aModule)
        {
            FShell.ModuleTabs.PerformSelectTabModule(aModule);
        }
    }
}
