/*
 * A view contract with a Closing event whose handlers can set Cancel to stop the close.
 */
using System.Waf.Applications;
using System.ComponentModel;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views
{
    public interface IPGImportView : IView
    {
        event CancelEventHandler Closing;
    }
}
