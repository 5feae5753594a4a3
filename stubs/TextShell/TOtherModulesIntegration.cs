// Stand-in for the suite's other modules (SQL Rewrite, Plan Control) as integration partners: prints
// what the Manage Plan Guides module sends them.
using System.Linq;
using System.Reflection;
using Torritix.Tuning.Common.Business.Integration;
using Torritix.Tuning.SQLSvr.Business.Common;

namespace TextShell
{
    /// <summary>
    /// Takes WorkFlowSendSQLToSQLText (SQL Rewrite) and WorkFlowSendSQLToPlanControl (Plan Control)
    /// and prints their data, one property a line.
    /// </summary>
    public class TOtherModulesIntegration : IIntegration
    {
        private readonly TTextShell FShell;

        public TOtherModulesIntegration(TTextShell aShell)
        {
            FShell = aShell;
        }

        public bool IsSupportedCommand(object aCommand)
        {
            return aCommand is WorkflowControllerCommandType
                && ((WorkflowControllerCommandType)aCommand == WorkflowControllerCommandType.WorkFlowSendSQLToSQLText
                    || (WorkflowControllerCommandType)aCommand == WorkflowControllerCommandType.WorkFlowSendSQLToPlanControl);
        }

        public object IntegrateProcess(object aCommand, object aMessage)
        {
            string lModule = (WorkflowControllerCommandType)aCommand == WorkflowControllerCommandType.WorkFlowSendSQLToSQLText
                ? "SQL Rewrite" : "Plan Control";
            FShell.WriteLine(lModule + " received " + aCommand + ":");
            if (aMessage != null)
            {
                foreach (PropertyInfo lProperty in aMessage.GetType().GetProperties().OrderBy(p => p.MetadataToken))
                {
                    object lValue = lProperty.GetValue(aMessage, null);
                    string lText = lValue == null ? "(none)" : lValue.ToString().Replace("\r\n", "\n").Replace("\n", "\n    ");
                    FShell.WriteLine("  " + lProperty.Name + ": " + lText);
                }
            }
            return null;
        }
    }
}
