// Stand-in for the SQL Server suite's connection manager, as far as its preference store goes:
// preferences kept in memory for the process.
using System;
using System.Collections.Generic;
using System.IO;
using Torritix.Tuning.Preferences;

namespace Torritix.Tuning.SQLSvr.ConnectionPoolWrapper
{
    /// <summary>
    /// Preference values, in memory. A value never set reads as its default: the machine name as
    /// file name prefix, the current directory for folders, "#FFFF00" as highlight colour.
    /// </summary>
    public static class TConnectionManager
    {
        #region Fields

        private static readonly Dictionary<TParaBase.SSParameterKey, string> FValues = new Dictionary<TParaBase.SSParameterKey, string>();

        #endregion

        #region Methods

        /// <summary>
        /// The value of aKey, or its default when never set.
        /// </summary>
        public static string GetStrParameterValue(TParaBase.SSParameterKey aKey)
        {
            lock (FValues)
            {
                string lValue;
                if (FValues.TryGetValue(aKey, out lValue))
                {
                    return lValue;
                }
            }
            return DefaultValue(aKey);
        }

        /// <summary>
        /// Sets aKey's value for the rest of the process.
        /// </summary>
        public static void SetParameterValue(TParaBase.SSParameterKey aKey, string aValue)
        {
            lock (FValues)
            {
                FValues[aKey] = aValue;
            }
        }

        private static string DefaultValue(TParaBase.SSParameterKey aKey)
        {
            switch (aKey)
            {
                case TParaBase.SSParameterKey.DefaultMPGExportImportFileName:
                    return Environment.MachineName;
                case TParaBase.SSParameterKey.ManagePlanGuide_SelectRGB:
                    return "#FFFF00";
                default:
                    return Directory.GetCurrentDirectory();
            }
        }

        #endregion
    }
}
