// Stand-in for the SQL Server suite's shared business types: module identifiers, the workflow
// commands modules send each other and the data those commands carry.
using System.Collections.Generic;

namespace Torritix.Tuning.SQLSvr.Business.Common
{
    /// <summary>
    /// The suite's modules.
    /// </summary>
    public enum LabModules
    {
        PlanGuideManagement,
        ManagePlanGuide
    }

    /// <summary>
    /// Workflow commands modules send each other through the integration service.
    /// </summary>
    public enum WorkflowControllerCommandType
    {
        OpenPlanGuidesInManagementModule,
        OpenInManagePlanGuide,
        WorkFlowSendSQLToSQLText,
        WorkFlowSendSQLToPlanControl
    }

    /// <summary>
    /// Data of OpenPlanGuidesInManagementModule: open these plan guides of that connection and database.
    /// </summary>
    public class WFSOpenPGInMgrPGs
    {
        public string ConnectionProfile { get; set; }

        public string SetDatabase { get; set; }

        public List<string> PlanGuideList { get; set; }
    }

    /// <summary>
    /// Data of WorkFlowSendSQLToSQLText: an SQL text for SQL Rewrite.
    /// </summary>
    public class WFSSQLToLab
    {
        public string ConnectionProfile { get; set; }

        public string SetDatabase { get; set; }

        public string SQLText { get; set; }
    }

    /// <summary>
    /// Data of WorkFlowSendSQLToPlanControl: an SQL text with its plan guide scope and hints.
    /// </summary>
    public class WFSSQLTOPlanControl
    {
        public string ConnectionProfile { get; set; }

        public string SetDatabase { get; set; }

        public string SQLText { get; set; }

        public string DatabaseObjectName { get; set; }

        public string DatabaseSchemaName { get; set; }

        public string ObjectName { get; set; }

        public string BatchScript { get; set; }

        public string PGHints { get; set; }
    }
}
