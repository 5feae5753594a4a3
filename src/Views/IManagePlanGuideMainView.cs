using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The module's main view, holding the tab header and the current content view.
    /// </summary>
    public interface IManagePlanGuideMainView : IView
    {
    }
}
