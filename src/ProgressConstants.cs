/*
 * Maps a plan-guide command to status-bar text. GetOperationMessage_Working returns a per-command
 * progress string, while GetOperationMessage_Completed formats one shared summary template with
 * the session's counts of disabled and invalid plan guides. Any command outside the eight handled
 * cases throws NotImplementedException in both lookups.
 */
using System;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide
{
	public static class ProgressConstants
	{
		public static string GetOperationMessage_Working(ManagePlanGuideCommand aCommand)
		{
			string aMessage = null;

			switch(aCommand)
			{
				case ManagePlanGuideCommand.Delete:
					aMessage = rcString.StatusBar_DeletingPlanGuides;
					break;
				case ManagePlanGuideCommand.Enable:
					aMessage = rcString.StatusBar_EnablingPlanGuides;
					break;
				case ManagePlanGuideCommand.Disable:
					aMessage = rcString.StatusBar_DisablingPlanGuides;
					break;
				case ManagePlanGuideCommand.Get:
					aMessage = rcString.StatusBar_GettingPlanGuides;
					break;
				case ManagePlanGuideCommand.Validate:
					aMessage = rcString.StatusBar_ValidatingPlanGuides;
					break;
				case ManagePlanGuideCommand.Export:
					aMessage = rcString.StatusBar_ExportingPlanGuides;
					break;
				case ManagePlanGuideCommand.Import:
					aMessage = rcString.StatusBar_ImportingPlanGuides;
					break;
				case ManagePlanGuideCommand.Convert:
					// Convert reports the migrating text.
					aMessage = rcString.StatusBar_MigratingPlanGuides;
					break;
				default:
					throw new NotImplementedException();
			}

			return aMessage;
		}

		private static string GetOperationMessage_Completed_Unformat(ManagePlanGuideCommand aCommand)
		{
			string aMessage = null;

			switch(aCommand)
			{
				case ManagePlanGuideCommand.Delete:
				case ManagePlanGuideCommand.Enable:
				case ManagePlanGuideCommand.Disable:
				case ManagePlanGuideCommand.Get:
				case ManagePlanGuideCommand.Validate:
				case ManagePlanGuideCommand.Import:
				case ManagePlanGuideCommand.Convert:
				case ManagePlanGuideCommand.Export:
					// Every handled command shares this template, so the completed text differs
					// only by the session counts.
					aMessage = rcString.StatusBar_Summery;
					break;
				default:
					throw new NotImplementedException();
			}

			return aMessage;
		}

		public static string GetOperationMessage_Completed(ManagePlanGuideCommand aCommand, PGSession aSession)
		{
			// The template receives NumberOfDisabledPlanGuides as argument 0 and
			// NumberOfInvalidPlanGuides as argument 1; the command only selects or rejects the
			// template.
			return string.Format(GetOperationMessage_Completed_Unformat(aCommand), aSession.NumberOfDisabledPlanGuides(), aSession.NumberOfInvalidPlanGuides());
		}
	}
}
