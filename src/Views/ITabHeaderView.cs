using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The session tab strip, with the new session button and the database list.
    /// </summary>
    public interface ITabHeaderView : IView
    {
    }
}
