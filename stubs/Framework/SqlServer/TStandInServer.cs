// Stand-in for SQL Server's catalog: a server, its databases, their objects (sys.objects with their
// definitions) and their plan guides (sys.plan_guides), as read from a stand-in server file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Torritix.Tuning.SQLSvr.ConnectionPoolWrapper
{
    /// <summary>
    /// One server of the SQL Server stand-in.
    /// </summary>
    public class TStandInServer
    {
        #region Private Instance Variables

        private readonly List<TStandInDatabase> FDatabases = new List<TStandInDatabase>();

        #endregion Private Instance Variables

        #region Public Properties

        /// <summary>
        /// The server name (its file name without ".xml").
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The server version.
        /// </summary>
        public DBVersions Version { get; set; }

        /// <summary>
        /// The database a connection starts in.
        /// </summary>
        public string CurrentDatabase { get; set; }

        /// <summary>
        /// The database names, in file order.
        /// </summary>
        public List<string> DatabaseNames
        {
            get { return FDatabases.Select(d => d.Name).ToList(); }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The database of that name (case-insensitive), or null.
        /// </summary>
        /// <param name="aName">The database name.</param>
        public TStandInDatabase FindDatabase(string aName)
        {
            if (string.IsNullOrWhiteSpace(aName))
            {
                return null;
            }
            return FDatabases.FirstOrDefault(d => string.Equals(d.Name, aName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads a server file: <c>&lt;Server Version=".." CurrentDatabase=".."&gt;&lt;Database Name=".."&gt;
        /// &lt;Object Schema=".." Name=".."&gt;definition&lt;/Object&gt; &lt;PlanGuide ID=".." Name=".." ...&gt;</c>.
        /// </summary>
        /// <param name="aFileName">The file; its name without extension is the server name.</param>
        public static TStandInServer Load(string aFileName)
        {
            XElement lRoot = XDocument.Load(aFileName).Root;
            TStandInServer lServer = new TStandInServer();
            lServer.Name = Path.GetFileNameWithoutExtension(aFileName);

            DBVersions lVersion;
            lServer.Version = Enum.TryParse<DBVersions>(Text(lRoot, "Version"), true, out lVersion) ? lVersion : DBVersions.Unknown;

            foreach (XElement lDatabaseElement in lRoot.Elements("Database"))
            {
                lServer.FDatabases.Add(TStandInDatabase.Load(lDatabaseElement));
            }

            string lCurrent = Text(lRoot, "CurrentDatabase");
            if (string.IsNullOrEmpty(lCurrent) && lServer.FDatabases.Count > 0)
            {
                lCurrent = lServer.FDatabases[0].Name;
            }
            lServer.CurrentDatabase = lCurrent;
            return lServer;
        }

        #endregion Public Methods

        #region Internal Static Methods

        /// <summary>
        /// An attribute's value, else a child element's value, trimmed; empty when neither exists.
        /// </summary>
        internal static string Text(XElement aElement, string aName)
        {
            XAttribute lAttribute = aElement.Attribute(aName);
            if (lAttribute != null)
            {
                return lAttribute.Value.Trim();
            }
            XElement lChild = aElement.Element(aName);
            return lChild == null ? string.Empty : lChild.Value.Trim();
        }

        #endregion Internal Static Methods
    }

    /// <summary>
    /// One database of a stand-in server.
    /// </summary>
    public class TStandInDatabase
    {
        #region Private Instance Variables

        private readonly List<TStandInObject> FObjects = new List<TStandInObject>();

        private readonly List<TStandInPlanGuide> FPlanGuides = new List<TStandInPlanGuide>();

        /// <summary>
        /// The ID the next created plan guide gets.
        /// </summary>
        private int FNextID = 1;

        #endregion Private Instance Variables

        #region Public Properties

        /// <summary>
        /// The database name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The plan guides, in ID order of creation. Change them through AddPlanGuide /
        /// RemovePlanGuide so that new guides get IDs.
        /// </summary>
        public List<TStandInPlanGuide> PlanGuides
        {
            get { return FPlanGuides; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The object of that schema and name (case-insensitive; an empty schema matches any), or null.
        /// </summary>
        /// <param name="aSchema">The schema, e.g. dbo.</param>
        /// <param name="aName">The object name.</param>
        public TStandInObject FindObject(string aSchema, string aName)
        {
            if (string.IsNullOrWhiteSpace(aName))
            {
                return null;
            }
            string lName = TStandInObject.Unquote(aName);
            string lSchema = TStandInObject.Unquote(aSchema);
            return FObjects.FirstOrDefault(o => string.Equals(o.Name, lName, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(lSchema) || string.Equals(o.Schema, lSchema, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The plan guide of that name (case-insensitive), or null.
        /// </summary>
        /// <param name="aName">The plan guide name.</param>
        public TStandInPlanGuide FindPlanGuide(string aName)
        {
            if (string.IsNullOrWhiteSpace(aName))
            {
                return null;
            }
            return FPlanGuides.FirstOrDefault(g => string.Equals(g.Name, aName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The plan guide of that ID, or null.
        /// </summary>
        /// <param name="aID">The plan guide ID.</param>
        public TStandInPlanGuide FindPlanGuideByID(string aID)
        {
            int lID;
            if (!int.TryParse(aID, NumberStyles.Integer, CultureInfo.InvariantCulture, out lID))
            {
                return null;
            }
            return FPlanGuides.FirstOrDefault(g => g.ID == lID);
        }

        /// <summary>
        /// Creates a plan guide: a copy of the given one with the next ID and the current time as
        /// its creation and modification dates.
        /// </summary>
        /// <param name="aPlanGuide">The plan guide to create.</param>
        /// <returns>The created plan guide.</returns>
        public TStandInPlanGuide AddPlanGuide(TStandInPlanGuide aPlanGuide)
        {
            TStandInPlanGuide lPlanGuide = aPlanGuide.Clone();
            lPlanGuide.ID = FNextID++;
            lPlanGuide.Created = DateTime.Now;
            lPlanGuide.Modified = lPlanGuide.Created;
            FPlanGuides.Add(lPlanGuide);
            return lPlanGuide;
        }

        /// <summary>
        /// Drops a plan guide.
        /// </summary>
        /// <param name="aPlanGuide">The plan guide.</param>
        /// <returns>True when it existed.</returns>
        public bool RemovePlanGuide(TStandInPlanGuide aPlanGuide)
        {
            return FPlanGuides.Remove(aPlanGuide);
        }

        /// <summary>
        /// Reads a Database element.
        /// </summary>
        internal static TStandInDatabase Load(XElement aElement)
        {
            TStandInDatabase lDatabase = new TStandInDatabase();
            lDatabase.Name = TStandInServer.Text(aElement, "Name");
            foreach (XElement lObjectElement in aElement.Elements("Object"))
            {
                TStandInObject lObject = new TStandInObject();
                lObject.Schema = lObjectElement.Attribute("Schema") == null ? "dbo" : lObjectElement.Attribute("Schema").Value.Trim();
                lObject.Name = TStandInServer.Text(lObjectElement, "Name");
                lObject.Definition = lObjectElement.Value.Trim();
                lDatabase.FObjects.Add(lObject);
            }
            foreach (XElement lGuideElement in aElement.Elements("PlanGuide"))
            {
                TStandInPlanGuide lPlanGuide = TStandInPlanGuide.Load(lGuideElement);
                lDatabase.FPlanGuides.Add(lPlanGuide);
            }
            int lMax = lDatabase.FPlanGuides.Count == 0 ? 0 : lDatabase.FPlanGuides.Max(g => g.ID);
            lDatabase.FNextID = lMax + 1;
            // guides with no (or a bad) ID get the next numbers
            foreach (TStandInPlanGuide lPlanGuide in lDatabase.FPlanGuides.Where(g => g.ID <= 0))
            {
                lPlanGuide.ID = lDatabase.FNextID++;
            }
            return lDatabase;
        }

        #endregion Public Methods
    }

    /// <summary>
    /// An object (procedure, function, trigger) of a stand-in database.
    /// </summary>
    public class TStandInObject
    {
        #region Public Properties

        /// <summary>
        /// The schema, e.g. dbo.
        /// </summary>
        public string Schema { get; set; }

        /// <summary>
        /// The object name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The object's definition (its CREATE script).
        /// </summary>
        public string Definition { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Whether the definition contains a statement text: compared ignoring case and with every
        /// run of white space taken as one space.
        /// </summary>
        /// <param name="aStatement">The statement text.</param>
        public bool ContainsStatement(string aStatement)
        {
            string lStatement = Normalize(aStatement);
            if (lStatement.Length == 0)
            {
                return false;
            }
            return Normalize(Definition).IndexOf(lStatement, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// A name without [ ] or " quotes.
        /// </summary>
        internal static string Unquote(string aName)
        {
            return aName == null ? string.Empty : aName.Trim().Trim('[', ']', '"');
        }

        #endregion Public Methods

        #region Private Static Methods

        private static string Normalize(string aText)
        {
            return aText == null ? string.Empty : Regex.Replace(aText, @"\s+", " ").Trim();
        }

        #endregion Private Static Methods
    }

    /// <summary>
    /// A plan guide of a stand-in database (a row of sys.plan_guides).
    /// </summary>
    public class TStandInPlanGuide
    {
        #region Public Properties

        /// <summary>
        /// The plan guide ID (plan_guide_id).
        /// </summary>
        public int ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// OBJECT, SQL or TEMPLATE.
        /// </summary>
        public string ScopeType { get; set; }

        public string ScopeSchema { get; set; }

        public string ScopeObjectName { get; set; }

        public bool Enable { get; set; }

        public string Hints { get; set; }

        public string QueryText { get; set; }

        public string ScopeBatch { get; set; }

        public string Parameters { get; set; }

        public DateTime Created { get; set; }

        public DateTime Modified { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A copy.
        /// </summary>
        public TStandInPlanGuide Clone()
        {
            return (TStandInPlanGuide)MemberwiseClone();
        }

        /// <summary>
        /// Reads a PlanGuide element (scalars as attributes, texts as attributes or child elements).
        /// </summary>
        internal static TStandInPlanGuide Load(XElement aElement)
        {
            TStandInPlanGuide lPlanGuide = new TStandInPlanGuide();
            int lID;
            lPlanGuide.ID = int.TryParse(TStandInServer.Text(aElement, "ID"), NumberStyles.Integer, CultureInfo.InvariantCulture, out lID) ? lID : 0;
            lPlanGuide.Name = TStandInServer.Text(aElement, "Name");
            lPlanGuide.ScopeType = TStandInServer.Text(aElement, "ScopeType").ToUpperInvariant();
            lPlanGuide.ScopeSchema = TStandInServer.Text(aElement, "ScopeSchema");
            lPlanGuide.ScopeObjectName = TStandInServer.Text(aElement, "ScopeObjectName");
            string lEnable = TStandInServer.Text(aElement, "Enable");
            lPlanGuide.Enable = !(string.Equals(lEnable, "False", StringComparison.OrdinalIgnoreCase) || lEnable == "0"
                || string.Equals(lEnable, "No", StringComparison.OrdinalIgnoreCase));
            lPlanGuide.Hints = TStandInServer.Text(aElement, "Hints");
            lPlanGuide.QueryText = TStandInServer.Text(aElement, "QueryText");
            lPlanGuide.ScopeBatch = TStandInServer.Text(aElement, "ScopeBatch");
            lPlanGuide.Parameters = TStandInServer.Text(aElement, "Parameters");
            lPlanGuide.Created = ParseDate(TStandInServer.Text(aElement, "Created"));
            string lModified = TStandInServer.Text(aElement, "Modified");
            lPlanGuide.Modified = string.IsNullOrEmpty(lModified) ? lPlanGuide.Created : ParseDate(lModified);
            return lPlanGuide;
        }

        #endregion Public Methods

        #region Private Static Methods

        private static DateTime ParseDate(string aText)
        {
            DateTime lDate;
            return DateTime.TryParse(aText, CultureInfo.InvariantCulture, DateTimeStyles.None, out lDate) ? lDate : DateTime.Now;
        }

        #endregion Private Static Methods
    }
}
