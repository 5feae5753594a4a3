/*
 * Extends the module service with an untyped tab view and a content view that can be replaced.
 */
using Torritix.Tuning.Common.Applications.Interfaces;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces
{
    interface IManagePlanGuideMainService : IModuleService
    {
        object TabView { get; }
        object ContentView { get; set; }
    }
}
