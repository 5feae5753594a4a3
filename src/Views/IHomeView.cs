/*
 * A view contract that can show or hide a filter panel and report whether it is actually shown.
 */
using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    public interface IHomeView : IView
    {
        void ShowFilterPanel();

        void HideFilterPanel();

        bool ActualShowFilterPanel { get; }
    }
}
