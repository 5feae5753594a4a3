// Stand-in for the suite's connection pool wrapper version types (Torritix.Tuning.SQLSvr.ConnectionPoolWrapper):
// the SQL Server versions a connection reports, the version categories and the category match.
namespace Torritix.Tuning.SQLSvr.ConnectionPoolWrapper
{
    /// <summary>
    /// The SQL Server versions a server reports (the Version attribute of a stand-in server file).
    /// </summary>
    public enum DBVersions
    {
        /// <summary>
        /// No version known: the server cannot be connected.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// SQL Server 7.0.
        /// </summary>
        Sphinx,

        SQL2000,

        SQL2008,

        /// <summary>
        /// SQL Azure.
        /// </summary>
        Azure
    }

    /// <summary>
    /// Groups of versions a caller tests a version against.
    /// </summary>
    public enum DBVersionCategories
    {
        /// <summary>
        /// SQL Azure.
        /// </summary>
        IsAzure,

        /// <summary>
        /// The versions with no plan guide support (SQL Server 7.0 and 2000).
        /// </summary>
        SelectDBVersionCategory
    }

    /// <summary>
    /// Connection profile helpers.
    /// </summary>
    public static class ConnectionProfile
    {
        #region Public Methods

        /// <summary>
        /// Whether a version belongs to a category.
        /// </summary>
        /// <param name="aVersion">The server version.</param>
        /// <param name="aCategory">The category.</param>
        /// <returns>True when the version is in the category.</returns>
        public static bool MatchVersionCategory(DBVersions aVersion, DBVersionCategories aCategory)
        {
            switch (aCategory)
            {
                case DBVersionCategories.IsAzure:
                    return aVersion == DBVersions.Azure;
                case DBVersionCategories.SelectDBVersionCategory:
                    return aVersion == DBVersions.SQL2000 || aVersion == DBVersions.Sphinx;
                default:
                    return false;
            }
        }

        #endregion Public Methods
    }
}
