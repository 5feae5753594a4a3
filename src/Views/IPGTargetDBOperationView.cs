using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The target part of the import and migrate dialogs: the action for existing plan guides and
    /// the backup file.
    /// </summary>
    public interface IPGTargetDBOperationView : IView
    {
    }
}
