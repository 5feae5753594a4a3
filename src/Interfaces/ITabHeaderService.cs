/*
 * Combines the deletable-tab and tab services with change notification, and adds commands for
 * creating a new tab and for deleting.
 */
using System.ComponentModel;
using System.Windows.Input;
using Torritix.Tuning.Common.Applications.Tab;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces
{
    public interface ITabHeaderService : IDeletableTabService, ITabService, INotifyPropertyChanged
    {
        ICommand NewTabCommand { get; }

        ICommand DeleteCommand { get; }
    }
}
