using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    /// <summary>
    /// The export dialog: the file the selected plan guides are written to.
    /// </summary>
    public interface IExportView : IView
    {
    }
}
