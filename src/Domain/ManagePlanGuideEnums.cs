namespace Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide
{
    /// <summary>
    /// The commands of the module. One operation is named differently in different places (a
    /// button, a concurrency check, an engine command), so the names of one operation share one
    /// value and every switch reaches the same case whichever name the caller used. ToString of
    /// such a value gives any one of its names; readers parse the name back with Enum.Parse and act
    /// on the value.
    /// </summary>
    public enum ManagePlanGuideCommand
    {
        #region List
        ListPlanGuide = 1,
        Get = ListPlanGuide,
        Refresh = ListPlanGuide,
        Reflush = ListPlanGuide,
        #endregion

        #region Delete
        DeletePlanGuides = 2,
        Delete = DeletePlanGuides,
        Drop = DeletePlanGuides,
        DeletePlanGuide = DeletePlanGuides,
        #endregion

        #region Enable
        EnablePlanGuides = 3,
        Enable = EnablePlanGuides,
        EnablePlanGuide = EnablePlanGuides,
        #endregion

        #region Disable
        DisablePlanGuides = 4,
        Disable = DisablePlanGuides,
        DisablePlanGuide = DisablePlanGuides,
        #endregion

        #region Validate
        CheckPlanGuideValidity = 5,
        Validate = CheckPlanGuideValidity,
        ValidatePlanGuide = CheckPlanGuideValidity,
        #endregion

        #region Export
        ExportPlanGuide = 6,
        Export = ExportPlanGuide,
        #endregion

        #region Import
        ImportPlanGuide = 7,
        Import = ImportPlanGuide,
        #endregion

        #region Migrate
        PGMigrate = 8,
        Convert = PGMigrate,
        Migrate = PGMigrate,
        MigratePlanGuide = PGMigrate,
        #endregion

        #region Close
        DisconnectFromDatabase = 9,
        ConnectServer = DisconnectFromDatabase,
        CloseSession = DisconnectFromDatabase,
        CloseApplication = DisconnectFromDatabase,
        #endregion

        #region Session
        ConnectToDatabase = 10,
        MergeSession = 11,
        GetSessionScript = 12,
        #endregion

        #region Create and replace
        CreatePlanGuide = 13,
        CreatePlanGuideSQL = 14,
        ReplacePlanGuide = 15,
        ReplacePlanGuideNoIntrusive = 16,
        #endregion

        #region Compare and sort
        CompareAll = 17,
        CompareMissing = 18,
        CompareExtraneous = 19,
        CompareChanged = 20,
        SortPlanGuideName = 21,
        SortSQLText = 22,
        SortSQLHandle = 23,
        #endregion

        DeleteOrphanStatements = 24,

        #region Grid
        SelectPlanGuide = 25,
        ViewPlanGuide = 26,
        DeleteSelectPlanGuides = 27
        #endregion
    }

    /// <summary>
    /// The actions the concurrency rules of ManagePlanGuideMainService name. A command is turned
    /// into one of them by ManagePlanGuideUtil.PGCommandToProcessing.
    /// </summary>
    public enum Processing
    {
        Initialize = 0,
        ConnectServer,
        Refresh,
        DeletePlanGuide,
        BackUpPlanGuides,
        CompareAll,
        CompareMissing,
        CompareExtraneous,
        CompareChanged,
        SortSQLText,
        SortPlanGuideName,
        SortSQLHandle,
        SelectPlanGuide,
        ViewPlanGuide,
        DeleteSelectPlanGuides,
        DeleteOrphanStatements
    }

    /// <summary>
    /// The outcome the engine reports for one plan guide. Null means nothing is reported, and
    /// such a guide is not counted.
    /// </summary>
    public enum TPlanGuideStatus
    {
        Null = 0,
        Created,
        Created_Failed,
        Replaced,
        Existing,
        NotFound,
        Deleted,
        Deleted_Failed,
        Validate_Failed,
        DBChanged,
        ObjectChanged,
        NotAMember,
        UnknowErr,
        DotNetErr,
        SQLErr,
        BackupJanusData,
        NoAuditDetail
    }

    /// <summary>
    /// A flag of a plan guide: True/False for Enable, YES/NO for IsValid. Every name has its own
    /// value, because the name is what the detail rows show.
    /// </summary>
    public enum TPGBoolStatus
    {
        Unkonw = 0,
        True,
        False,
        YES,
        NO
    }

    /// <summary>
    /// The scope of a plan guide.
    /// </summary>
    public enum TScopeType
    {
        OBJECT = 0,
        SQL,
        TEMPLATE,
        BATCH
    }

    /// <summary>
    /// The state the engine reports for a session. Failed is another name of Error.
    /// </summary>
    public enum TSessionStatus
    {
        Normal = 0,
        Error = 1,
        Failed = Error
    }

    /// <summary>
    /// What import and migrate do with a plan guide that already exists in the target. The values
    /// are the positions in the dialog's combo box, whose first entry is "skipped".
    /// </summary>
    public enum TActionForExistPGS
    {
        Skip = 0,
        OverWrite = 1
    }
}
