// Stand-in for SQL Server itself: the servers the suite connects to, read once from a folder of
// XML files (one per server, named after it) and changed in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;

namespace Torritix.Tuning.SQLSvr.ConnectionPoolWrapper
{
    /// <summary>
    /// The SQL Server stand-in. Servers are read from <see cref="Folder"/> (environment variable
    /// SQLSVR_STANDIN_DIR, default "servers" in the current directory) on first use; every change
    /// (plan guides created, replaced, deleted, enabled...) stays in memory.
    /// </summary>
    public static class TSQLServerStandIn
    {
        #region Constants

        /// <summary>
        /// The environment variable naming the servers folder.
        /// </summary>
        public const string C_FolderVariable = "SQLSVR_STANDIN_DIR";

        /// <summary>
        /// The servers folder when the environment variable is not set.
        /// </summary>
        private const string C_DefaultFolder = "servers";

        #endregion Constants

        #region Private Static Variables

        /// <summary>
        /// The folder set by a caller; null = from the environment.
        /// </summary>
        private static string FFolder;

        /// <summary>
        /// The loaded servers by name; null until first use.
        /// </summary>
        private static Dictionary<string, TStandInServer> FServers;

        #endregion Private Static Variables

        #region Public Static Properties

        /// <summary>
        /// The folder the servers are read from. Setting it drops every in-memory change and reads
        /// the servers again from the new folder.
        /// </summary>
        public static string Folder
        {
            get
            {
                if (!string.IsNullOrEmpty(FFolder))
                {
                    return FFolder;
                }
                string lFolder = Environment.GetEnvironmentVariable(C_FolderVariable);
                return string.IsNullOrEmpty(lFolder) ? C_DefaultFolder : lFolder;
            }
            set
            {
                FFolder = value;
                FServers = null;
                EnsureLoaded();
            }
        }

        /// <summary>
        /// The server names, in order.
        /// </summary>
        public static IList<string> ServerNames
        {
            get { return EnsureLoaded().Keys.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList(); }
        }

        #endregion Public Static Properties

        #region Public Static Methods

        /// <summary>
        /// The server a connection profile names ("Server=SRV1;User=sa"), or null when it has no
        /// file (cannot be connected).
        /// </summary>
        /// <param name="aConnectionProfile">The connection profile.</param>
        public static TStandInServer FindServer(string aConnectionProfile)
        {
            return GetServer(ServerNameOf(aConnectionProfile));
        }

        /// <summary>
        /// The server of that name, or null.
        /// </summary>
        /// <param name="aServerName">The server name (its file name without ".xml").</param>
        public static TStandInServer GetServer(string aServerName)
        {
            if (string.IsNullOrWhiteSpace(aServerName))
            {
                return null;
            }
            TStandInServer lServer;
            return EnsureLoaded().TryGetValue(aServerName.Trim(), out lServer) ? lServer : null;
        }

        /// <summary>
        /// The database of a server, or null when the server or the database does not exist.
        /// </summary>
        /// <param name="aConnectionProfile">The connection profile.</param>
        /// <param name="aDatabase">The database name.</param>
        public static TStandInDatabase FindDatabase(string aConnectionProfile, string aDatabase)
        {
            TStandInServer lServer = FindServer(aConnectionProfile);
            return lServer == null ? null : lServer.FindDatabase(aDatabase);
        }

        /// <summary>
        /// The plan guides of a server's database (the live list), or an empty list.
        /// </summary>
        /// <param name="aServerName">The server name.</param>
        /// <param name="aDatabase">The database name.</param>
        public static IList<TStandInPlanGuide> GetPlanGuides(string aServerName, string aDatabase)
        {
            TStandInServer lServer = GetServer(aServerName);
            TStandInDatabase lDatabase = lServer == null ? null : lServer.FindDatabase(aDatabase);
            return lDatabase == null ? new List<TStandInPlanGuide>() : lDatabase.PlanGuides;
        }

        /// <summary>
        /// The server a connection profile names: its Server (or Data Source) value; a text with no
        /// "=" is taken as the server name itself.
        /// </summary>
        /// <param name="aConnectionProfile">The connection profile.</param>
        public static string ServerNameOf(string aConnectionProfile)
        {
            if (string.IsNullOrWhiteSpace(aConnectionProfile))
            {
                return null;
            }
            if (aConnectionProfile.IndexOf('=') < 0)
            {
                return aConnectionProfile.Trim();
            }
            string lServer = ConnectionValue(aConnectionProfile, "Server", "Data Source");
            return lServer == null ? null : lServer.Trim();
        }

        /// <summary>
        /// The value of the first of aKeys a connection profile has, or null (also when the
        /// profile is not a connection string).
        /// </summary>
        /// <param name="aConnectionProfile">The connection profile.</param>
        /// <param name="aKeys">The keys, e.g. User, User ID.</param>
        public static string ConnectionValue(string aConnectionProfile, params string[] aKeys)
        {
            try
            {
                DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
                lBuilder.ConnectionString = aConnectionProfile;
                object lValue;
                foreach (string lKey in aKeys)
                {
                    if (lBuilder.TryGetValue(lKey, out lValue))
                    {
                        return Convert.ToString(lValue);
                    }
                }
            }
            catch (ArgumentException)
            {
                // not a connection string
            }
            return null;
        }

        #endregion Public Static Methods

        #region Private Static Methods

        /// <summary>
        /// Reads the servers once.
        /// </summary>
        private static Dictionary<string, TStandInServer> EnsureLoaded()
        {
            if (FServers == null)
            {
                Dictionary<string, TStandInServer> lServers = new Dictionary<string, TStandInServer>(StringComparer.OrdinalIgnoreCase);
                string lFolder = Path.GetFullPath(Folder);
                if (Directory.Exists(lFolder))
                {
                    foreach (string lFile in Directory.GetFiles(lFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        TStandInServer lServer = TStandInServer.Load(lFile);
                        lServers[lServer.Name] = lServer;
                    }
                }
                FServers = lServers;
            }
            return FServers;
        }

        #endregion Private Static Methods
    }
}
