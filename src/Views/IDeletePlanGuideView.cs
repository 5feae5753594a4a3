using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The delete plan guide dialog: the guides to drop, their related guides and the backup file.
    /// </summary>
    public interface IDeletePlanGuideView : IView
    {
    }
}
