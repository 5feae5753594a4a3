/*
 * Exposes command execution as a delegate that maps a ManagePlanGuideCommandStructure to an
 * untyped object result.
 */
using System;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces
{
    interface IEngineControllerService
    {
        Func<ManagePlanGuideCommandStructure, object> ExecuteCommand { get; }
    }
}
