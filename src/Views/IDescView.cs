using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The description page, shown as the module content while no session is open.
    /// </summary>
    public interface IDescView : IView
    {
    }
}
