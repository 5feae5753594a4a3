// Stand-in for the suite's database access helper (Torritix.Tuning.SQLSvr.Business.Common.TDBAccessHelper):
// answers from the SQL Server stand-in (TSQLServerStandIn) instead of a live connection.
using System;
using System.Collections.Generic;
using Torritix.Tuning.SQLSvr.ConnectionPoolWrapper;

namespace Torritix.Tuning.SQLSvr.Business.Common
{
    /// <summary>
    /// Reads a server's version, databases and current database for a connection profile.
    /// A profile whose server cannot be connected answers no databases, a null current
    /// database and DBVersions.Unknown.
    /// </summary>
    public class TDBAccessHelper : IDisposable
    {
        #region Private Instance Variables

        /// <summary>
        /// The connection profile.
        /// </summary>
        private readonly string FConnectionProfile;

        /// <summary>
        /// The server the profile names; null when it cannot be connected.
        /// </summary>
        private TStandInServer FServer;

        #endregion Private Instance Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance for a connection profile ("Server=SRV1;User=sa").
        /// </summary>
        /// <param name="aConnectionProfile">The connection profile.</param>
        public TDBAccessHelper(string aConnectionProfile)
        {
            FConnectionProfile = aConnectionProfile;
            FServer = TSQLServerStandIn.FindServer(aConnectionProfile);
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// The database the profile connects to.
        /// </summary>
        public string CurrentDatabase
        {
            get { return FServer == null ? null : FServer.CurrentDatabase; }
        }

        /// <summary>
        /// The server's version.
        /// </summary>
        public DBVersions SQLSvrVersion
        {
            get { return FServer == null ? DBVersions.Unknown : FServer.Version; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The names of the server's databases.
        /// </summary>
        public List<string> GetDatabases()
        {
            return FServer == null ? new List<string>() : FServer.DatabaseNames;
        }

        /// <summary>
        /// Whether the profile's server can be connected.
        /// </summary>
        public bool CheckConnection()
        {
            FServer = TSQLServerStandIn.FindServer(FConnectionProfile);
            return FServer != null;
        }

        /// <summary>
        /// Releases the connection.
        /// </summary>
        public void Dispose()
        {
            FServer = null;
        }

        #endregion Public Methods
    }
}
