/*
 * Exercises the database helpers of UtilitiesClass against a SQL Server instance shared through
 * the "SqlServer" fixture. xUnit builds a new instance per test, so the constructor creates a
 * fresh, uniquely named database before every test. Tests then build objects with scripts and read
 * them back through the listing and query helpers. The helpers report results as strings: an empty
 * string means success, and any other text carries the message.
 */
using System;
using System.Data;
using System.Linq;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share a single fixture instance and do not run in parallel
    /// with each other.
    /// </summary>
    [Collection("SqlServer")]
    public class UtilitiesSqlTests
    {
        private readonly SqlServerFixture sql;
        private readonly UtilitiesClass utilities = new UtilitiesClass();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the name is "Site" plus eight hex
        /// characters, for example "Site3f2a9c1b". That keeps each test's database apart from the
        /// others.
        /// </summary>
        private readonly string db = "Site" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public UtilitiesSqlTests(SqlServerFixture sql)
        {
            this.sql = sql;
            // Runs before every test, so each test starts with its own empty database.
            Assert.Equal("", utilities.CreateSqlDatabase(sql.Server, false, sql.Login, sql.Password, db, "Latin1_General_CI_AS"));
        }

        /// <summary>
        /// Fills a DataSet under the table name "Result" and returns that table.
        /// </summary>
        private DataTable Query(string text) =>
            utilities.CallFillDataSet(sql.Server, db, false, sql.Login, sql.Password, "Result", text).Tables["Result"];

        /// <summary>
        /// Reads the first result table and casts every cell in the column to string; a DBNull cell
        /// would throw InvalidCastException.
        /// </summary>
        private static string[] Column(DataSet result, string column) =>
            result.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r[column]).ToArray();

        private string Run(string script, bool split) => utilities.RunSqlScript(sql.Server, false, sql.Login, sql.Password, db, script, split);

        [Fact]
        public void CreateSqlDatabaseThenCheckIt()
        {
            Assert.Equal("true", utilities.CheckValidSqlDatabase(sql.Server, false, sql.Login, sql.Password, db));
            Assert.Equal("false", utilities.CheckValidSqlDatabase(sql.Server, false, sql.Login, sql.Password, "NoSuchSite"));
            Assert.Equal("Latin1_General_CI_AS", utilities.CheckSqlDatabaseCollation(sql.Server, false, sql.Login, sql.Password, db, "Latin1_General_CI_AS"));
            // Creating the same name a second time returns a message rather than an empty string.
            Assert.Contains("already exists", utilities.CreateSqlDatabase(sql.Server, false, sql.Login, sql.Password, db, "Latin1_General_CI_AS"));

            // A name with a space, and a password with a semicolon and an equals sign, are plain values.
            Assert.Equal("", utilities.CreateSqlDatabase(sql.Server, false, sql.Login, sql.Password, db + " 2024", "Latin1_General_CI_AS"));
            Assert.Equal("true", utilities.CheckValidSqlDatabase(sql.Server, false, sql.Login, "pa;ss=word", db + " 2024"));
        }

        [Fact]
        public void ListsDatabasesTablesViewsFunctionsAndProcedures()
        {
            // The GO lines matter here because T-SQL requires CREATE VIEW, PROCEDURE and FUNCTION
            // to be the first statement in their batch.
            Assert.Equal("", Run("CREATE TABLE Category (Id INT)\r\nGO\r\nCREATE VIEW CategoryIds AS SELECT Id FROM Category\r\nGO\r\n" +
                "CREATE PROCEDURE GetCategories AS SELECT Id FROM Category\r\nGO\r\n" +
                "CREATE FUNCTION CategoryCount() RETURNS INT AS BEGIN RETURN (SELECT COUNT(*) FROM Category) END\r\nGO\r\n", true));
            Assert.Contains(db, Column(utilities.GetSqlDatabases(sql.Server, false, sql.Login, sql.Password), "name"));
            Assert.Contains("Category", Column(utilities.GetTables(sql.Server, db, false, sql.Login, sql.Password), "TABLE_NAME"));
            // The database is fresh, so exactly one view and one function are expected in the
            // results.
            Assert.Equal(new[] { "CategoryIds" }, Column(utilities.GetViews(sql.Server, db, false, sql.Login, sql.Password), "TABLE_NAME"));
            Assert.Equal(new[] { "CategoryCount" }, Column(utilities.GetFunctions(sql.Server, db, false, sql.Login, sql.Password), "ROUTINE_NAME"));
            // Single() throws if more than one procedure is listed.
            Assert.StartsWith("CREATE PROCEDURE GetCategories", Column(utilities.GetStoredProcedures(sql.Server, db, false, sql.Login, sql.Password), "ROUTINE_DEFINITION").Single());
        }

        [Fact]
        public void ServerVersionCollationsAndRecoveryModel()
        {
            Assert.StartsWith("12.0.", utilities.GetServerMajorVersion(sql.Server, false, sql.Login, sql.Password));
            Assert.Equal("SQL_Latin1_General_CP1_CI_AS", utilities.GetSqlServerCollation(sql.Server, false, sql.Login, sql.Password));
            Assert.Contains("Latin1_General_CI_AS", Column(utilities.GetSqlServerCollations(sql.Server, false, sql.Login, sql.Password), "name"));
            Assert.Equal("FULL", utilities.GetRecoveryMethod(sql.Server, db, false, sql.Login, sql.Password));
        }

        [Fact]
        public void CallFillDataSetReturnsTheQueryRows()
        {
            // Concatenating db into the query is workable because the generated name holds only
            // letters and hex digits.
            DataTable result = Query("SELECT name, collation_name FROM master..sysdatabases WHERE name = '" + db + "'");
            Assert.Equal("Latin1_General_CI_AS", ((DataRow)Assert.Single(result.Rows))["collation_name"]);
        }

        [Fact]
        public void RunSqlScriptSplitAndWholeAndRunSqlTransScript()
        {
            // Lowercase "go" and a padded "  Go  " are expected to work as batch separators too.
            Assert.Equal("", Run("CREATE TABLE CATEGORY (Id INT)\ngo\nINSERT INTO CATEGORY VALUES (1)\n  Go  \n", true));
            // With split false, the whole text runs as one batch, with semicolons separating the
            // statements.
            Assert.Equal("", Run("INSERT INTO CATEGORY VALUES (2); INSERT INTO CATEGORY VALUES (3);", false));
            Assert.Equal("", utilities.RunSqlTransScript(sql.Server, false, sql.Login, sql.Password, db, "INSERT INTO CATEGORY VALUES (4)\r\nGO\r\nINSERT INTO CATEGORY VALUES (5)\r\nGO\r\n"));
            // The count of 5 adds up as row 1 from the split run, rows 2 and 3 from the whole run,
            // and rows 4 and 5 from the transactional run.
            Assert.Equal(5, Convert.ToInt32(Query("SELECT COUNT(*) FROM CATEGORY").Rows[0][0]));
        }

        [Fact]
        public void RunSqlTransScriptRollsBackOnAFailingPiece()
        {
            // The third piece fails, so the expectation is that the earlier CREATE and INSERT are
            // rolled back with it.
            string result = utilities.RunSqlTransScript(sql.Server, false, sql.Login, sql.Password, db, "CREATE TABLE Orders (Id INT)\r\nGO\r\nINSERT INTO Orders VALUES (1)\r\nGO\r\nINSERT INTO Missing VALUES (1)\r\nGO\r\n");
            Assert.Contains("no such table: Missing", result);
            Assert.DoesNotContain("Orders", Column(utilities.GetTables(sql.Server, db, false, sql.Login, sql.Password), "TABLE_NAME"));
        }

        [Fact]
        public void ConvertSiteSqlRunsEachBatch()
        {
            // The script is a comment header followed by two GO-separated batches. Both
            // ConvertSiteMax and ConvertSiteCount are expected to equal that batch count, 2.
            Assert.Equal("", utilities.ConvertSiteSQL("Convert" + db, sql.Server, db, false, sql.Login, sql.Password,
                "-- IMPC7C Status: Orders\r\nCREATE TABLE Orders (Id INT)\r\nGO\r\nINSERT INTO DiagTables VALUES ('Orders', 9, 'Done')\r\nGO\r\n"));
            Assert.Equal(2, utilities.ConvertSiteMax());
            Assert.Equal(2, utilities.ConvertSiteCount());
            Assert.Contains("Orders", Column(utilities.GetTables(sql.Server, db, false, sql.Login, sql.Password), "TABLE_NAME"));
        }

        [Fact]
        public void ConvertSiteSqlStopsOnADiagTablesMessage()
        {
            // After this DiagTables row, processing is expected to halt: only one batch counts as
            // run, and the Later table is never created.
            string result = utilities.ConvertSiteSQL("Convert" + db, sql.Server, db, false, sql.Login, sql.Password,
                "-- IMPC7C Status: Orders\r\nINSERT INTO DiagTables VALUES ('Orders', 1, 'Orders could not be converted')\r\nGO\r\nCREATE TABLE Later (Id INT)\r\nGO\r\n");
            Assert.Contains("Orders could not be converted", result);
            Assert.Equal(1, utilities.ConvertSiteCount());
            Assert.DoesNotContain("Later", Column(utilities.GetTables(sql.Server, db, false, sql.Login, sql.Password), "TABLE_NAME"));
        }
    }
}
