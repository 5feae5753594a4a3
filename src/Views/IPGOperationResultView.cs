using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The result part of the import and migrate dialogs: the counts of an operation.
    /// </summary>
    public interface IPGOperationResultView : IView
    {
    }
}
