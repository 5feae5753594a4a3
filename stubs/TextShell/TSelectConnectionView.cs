// Stand-in for the suite's WPF connection picker dialog (ISelectConnectionView) and its connection
// profile service (IConnectionProcService): pick a server that connects and one of its databases.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Torritix.Tuning.SQLSvr.Applications.Common.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.Common.Views;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;

namespace TextShell
{
    /// <summary>
    /// The connection dialog. Lines: SelectedProfile=Server=SRV1;User=sa (accepted only when the
    /// server connects), SelectedDatabase=NAME (one of the server's databases, or empty), ok
    /// (refused with a message when the module says a session of that profile is already open),
    /// cancel / close. On OK the DataContext's SelectedProfile, SelectedDatabase and DisplayProfile
    /// hold the choice.
    /// </summary>
    [Export(typeof(ISelectConnectionView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TSelectConnectionView : TTextView, ISelectConnectionView
    {
        #region Fields

        [Import]
        private TTextShell FShell;

        [Import]
        private IConnectionProcService FConnectionProc;

        #endregion

        #region Properties

        public override string Title
        {
            get { return "Connect to SQL Server"; }
        }

        #endregion

        #region Public Methods

        public bool ShowDialog(object aOwner, LabModules aLabModule, Func<string, bool> aIsSessionOpen)
        {
            FShell.WriteLine("  servers: " + string.Join(", ", TSQLServerStandIn.ServerNames));
            TDialogRunner lRunner = new TDialogRunner(FShell, DataContext, this, Title);
            lRunner.CheckSet = CheckSet;
            lRunner.CheckOk = () => CheckOk(aIsSessionOpen);
            return lRunner.Run();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// As a picker: only a server that connects, only one of its databases (or none).
        /// </summary>
        private string CheckSet(string aName, string aValue)
        {
            if (string.Equals(aName, "SelectedProfile", StringComparison.OrdinalIgnoreCase))
            {
                using (TDBAccessHelper lAccess = new TDBAccessHelper(aValue))
                {
                    if (!lAccess.CheckConnection())
                    {
                        return "cannot connect to '" + aValue + "'";
                    }
                }
                // The picker shows the chosen connection's name and starts with no database.
                TViewModelReflector.SetProperty(DataContext, "DisplayProfile", FConnectionProc.ReverseConnectionString(aValue));
                TViewModelReflector.SetProperty(DataContext, "SelectedDatabase", string.Empty);
                return null;
            }
            if (string.Equals(aName, "SelectedDatabase", StringComparison.OrdinalIgnoreCase))
            {
                string lDatabase = aValue.Trim();
                if (lDatabase.Length == 0)
                {
                    return null;
                }
                string lProfile = GetProfile();
                if (string.IsNullOrWhiteSpace(lProfile))
                {
                    return "pick a connection first";
                }
                List<string> lDatabases;
                using (TDBAccessHelper lAccess = new TDBAccessHelper(lProfile))
                {
                    lDatabases = lAccess.GetDatabases();
                }
                if (!lDatabases.Any(d => string.Equals(d, lDatabase, StringComparison.OrdinalIgnoreCase)))
                {
                    return "no database '" + lDatabase + "' on that server (" + string.Join(", ", lDatabases) + ")";
                }
            }
            return null;
        }

        /// <summary>
        /// OK needs a connection, and none the module already has open.
        /// </summary>
        private string CheckOk(Func<string, bool> aIsSessionOpen)
        {
            string lProfile = GetProfile();
            if (string.IsNullOrWhiteSpace(lProfile))
            {
                return "pick a connection first (SelectedProfile=...)";
            }
            if (aIsSessionOpen != null && aIsSessionOpen(lProfile))
            {
                FShell.ShowMessageBox("Warning", "Connect to SQL Server",
                    "A session for " + FConnectionProc.ReverseConnectionString(lProfile) + " is already open.");
                return "a session for that connection is already open";
            }
            return null;
        }

        private string GetProfile()
        {
            object lOwner;
            System.Reflection.PropertyInfo lProperty = TViewModelReflector.FindProperty(DataContext, "SelectedProfile", out lOwner);
            return lProperty == null ? null : lProperty.GetValue(lOwner, null) as string;
        }

        #endregion
    }

    /// <summary>
    /// Connection profile texts: "Server=SRV1;User=sa" is shown as "SRV1 (sa)".
    /// </summary>
    [Export(typeof(IConnectionProcService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TConnectionProcService : IConnectionProcService
    {
        public string ReverseConnectionString(string aConnectionProfile)
        {
            string lServer = TSQLServerStandIn.ServerNameOf(aConnectionProfile) ?? aConnectionProfile ?? string.Empty;
            string lUser = TSQLServerStandIn.ConnectionValue(aConnectionProfile, "User", "User ID", "UID");
            return string.IsNullOrEmpty(lUser) ? lServer : lServer + " (" + lUser + ")";
        }
    }
}
