/*
 * Shared MEF part holding one delegate slot that maps a ManagePlanGuideCommandStructure to an
 * object result; it stays null until assembly-internal code assigns it.
 */
using System;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System.ComponentModel.Composition;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services
{
    [Export(typeof(IEngineControllerService))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class EngineControllerService : IEngineControllerService
    {
        public Func<ManagePlanGuideCommandStructure, object> ExecuteCommand { get; internal set; }
    }
}
