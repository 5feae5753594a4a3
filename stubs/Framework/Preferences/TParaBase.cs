// Stand-in for the suite's preference keys.
namespace Torritix.Tuning.Preferences
{
    /// <summary>
    /// Preference parameters.
    /// </summary>
    public static class TParaBase
    {
        /// <summary>
        /// The SQL Server preference keys the plan guide module reads and writes.
        /// </summary>
        public enum SSParameterKey
        {
            /// <summary>Prefix of export and backup file names (default: the machine name).</summary>
            DefaultMPGExportImportFileName,

            /// <summary>Default export folder (default: the current directory).</summary>
            DefaultMPGExportPath,

            /// <summary>Default backup folder (default: the current directory).</summary>
            DefaultMPGBackupPath,

            /// <summary>Folder of the latest export.</summary>
            LatestPlanGuideExportFolder,

            /// <summary>Folder of the latest backup before a drop.</summary>
            LatestPlanGuideBackUpFolder,

            /// <summary>Folder of the latest backup before an import.</summary>
            ManagePlanGuideLastBackupPath,

            /// <summary>Folder of the latest backup before a migrate.</summary>
            Path_PlanGuide,

            /// <summary>Colour the script viewer highlights the query text with.</summary>
            ManagePlanGuide_SelectRGB
        }
    }
}
