using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The dialog that shows a scope batch or a scope object script with the query text highlighted.
    /// </summary>
    public interface IScopeObjectScriptView : IView
    {
    }
}
