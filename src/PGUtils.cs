/*
 * Builds timestamped default file names for plan-guide export and backup. Each name starts with a
 * configured prefix and is placed under a configured export or backup folder. Both path methods
 * call DefaultBackUpFileName, so each call reads the clock again and can produce a different name.
 */
using System;
using System.IO;
using System.Text;

using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;
using TParaSSKey = Torritix.Tuning.Preferences.TParaBase.SSParameterKey;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide
{
    public static class PGUtils
    {
        /// <summary>
        /// Instance name-yyyymmdd
        /// Example: MYSERVER-20091204
        /// </summary>
        public static string DefaultBackUpFileName()
        {
            StringBuilder sNameBuilder = new StringBuilder();
            sNameBuilder.Append(TConnectionManager.GetStrParameterValue(
                TParaSSKey.DefaultMPGExportImportFileName));

            // The clock is read once, so every field comes from the same instant.
            DateTime lNow = DateTime.Now;
            sNameBuilder.Append("-");
            // Year is appended unpadded and the other fields are padded to two digits, so
            // 2009-12-04 09:05:07 gives "-20091204-090507.qsosspg" after the prefix.
            sNameBuilder.Append(lNow.Year);
            sNameBuilder.Append(lNow.Month.ToString("D2"));
            sNameBuilder.Append(lNow.Day.ToString("D2"));
            sNameBuilder.Append("-");
            sNameBuilder.Append(lNow.Hour.ToString("D2"));
            sNameBuilder.Append(lNow.Minute.ToString("D2"));
            sNameBuilder.Append(lNow.Second.ToString("D2"));
            sNameBuilder.Append(".qsosspg");
            return sNameBuilder.ToString();
        }


        public static string GetDefaultExportFileName()
        {
            return Path.Combine(TConnectionManager.GetStrParameterValue(
                TParaSSKey.DefaultMPGExportPath), DefaultBackUpFileName());
        }


        public static string GetDefaultBackupName()
        {
            // This works like the export path, but uses the backup folder setting.
            return Path.Combine(TConnectionManager.GetStrParameterValue(
                TParaSSKey.DefaultMPGBackupPath), DefaultBackUpFileName());
        }
    }
}
