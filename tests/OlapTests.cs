using System;
using System.Data;
using System.IO;
using System.Linq;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    // The OLAP jobs of UtilitiesClass against stubs/AnalysisServices servers made in a temporary OLAP_STANDIN_ROOT.
    public class OlapTests : IDisposable
    {
        /// <summary>
        /// Namespace attribute shared by both XMLA scripts.
        /// </summary>
        private const string Engine = "xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\"";
        /// <summary>
        /// Defines one database with one data source, a Company dimension and a Sales cube. Later
        /// reads find the database under the name passed to RunOlapScript or CreateOlap, Site1,
        /// rather than the name written here.
        /// </summary>
        private const string CreateScript = "<Create " + Engine + "><ObjectDefinition><Database><ID>BELMEVEL Analytics</ID><Name>BELMEVEL Analytics</Name>"
            + "<DataSources><DataSource><ID>DW</ID><Name>DW</Name><ConnectionString>Data Source=(Local);Initial Catalog=SA61_DW_DB;Integrated Security=SSPI</ConnectionString></DataSource></DataSources>"
            + "<Dimensions><Dimension><ID>Company</ID><Name>Company</Name></Dimension></Dimensions>"
            + "<Cubes><Cube><ID>Sales</ID><Name>Sales</Name></Cube></Cubes></Database></ObjectDefinition></Create>";
        /// <summary>
        /// Fully processes the database. In the error test the message names the database argument
        /// Missing rather than the ID in this script.
        /// </summary>
        private const string ProcessScript = "<Batch " + Engine + "><Parallel><Process><Object><DatabaseID>BELMEVEL Analytics</DatabaseID></Object><Type>ProcessFull</Type></Process></Parallel></Batch>";

        /// <summary>
        /// xUnit creates a new OlapTests for every test, so each test gets its own unique folder
        /// and no servers or databases carry over.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "olap-" + Guid.NewGuid().ToString("N"));
        private readonly UtilitiesClass _utilities = new UtilitiesClass();

        public OlapTests()
        {
            AddServer("OLAP11", "Version=11.0.2100.60\nServerMode=Tabular\nCollationName=Latin1_General_CI_AS\n");
            AddServer("OLAP9", "Version=9.00.1399.06\n");
            // The variable is process-wide, which works because test parallelization is disabled
            // for the assembly.
            Environment.SetEnvironmentVariable("OLAP_STANDIN_ROOT", _root);
        }

        public void Dispose()
        {
            // The recursive delete removes the servers and every database definition the test
            // wrote under them.
            Directory.Delete(_root, true);
        }

        private void AddServer(string name, string properties)
        {
            Directory.CreateDirectory(Path.Combine(_root, name));
            File.WriteAllText(Path.Combine(_root, name, "server.properties"), properties);
        }

        [Fact]
        public void ServerVersionCollationAndMode()
        {
            Assert.Equal("11.0.2100.60", _utilities.GetOLAPServerVersion("OLAP11"));
            Assert.Equal("Latin1_General_CI_AS", _utilities.GetOLAPServerCollation("OLAP11"));
            Assert.Equal("Tabular", _utilities.GetOLAPServerMode("OLAP11"));
            Assert.Equal("9.00.1399.06", _utilities.GetOLAPServerVersion("OLAP9"));
            // OLAP9 has no collation or mode lines, and for those the methods return empty strings
            // rather than an error.
            Assert.Equal(string.Empty, _utilities.GetOLAPServerCollation("OLAP9"));
            Assert.Equal(string.Empty, _utilities.GetOLAPServerMode("OLAP9"));
        }

        [Fact]
        public void DatabasesObjectsAndId()
        {
            // An empty string means success; on failure the same methods return error text
            // instead.
            Assert.Equal(string.Empty, _utilities.RunOlapScript("OLAP9", "Site1", CreateScript));
            // With true, the result holds an OlapCubes table beside OlapDatabases.
            DataSet all = _utilities.GetOlapDatabases("OLAP9", true);
            Assert.Equal("Site1", all.Tables["OlapDatabases"].Rows[0]["DatabaseName"]);
            Assert.Equal("Sales", all.Tables["OlapCubes"].Rows[0]["Name"]);
            DataSet objects = _utilities.GetOlapDatabaseObjects("OLAP9", "Site1");
            Assert.Equal("Company", objects.Tables["OlapDimensions"].Rows[0]["Name"]);
            Assert.Equal("Site1", _utilities.GetDatabaseId("OLAP9", "Site1"));
        }

        [Fact]
        public void CreateProcessCloneAndDrop()
        {
            // With the flag false, the user and password go into the data source connection string
            // of the definition, which is stored as the only .xml file in the server's folder.
            Assert.Equal(string.Empty, _utilities.CreateOlap("sqlhost", "Site1DW", false, "user", "p;w", "OLAP11", "Site1", CreateScript));
            string definition = File.ReadAllText(Directory.GetFiles(Path.Combine(_root, "OLAP11"), "*.xml").Single());
            // The password contains a semicolon, so it must come back quoted for the connection
            // string to parse as one value.
            Assert.Contains("Data Source=sqlhost;Initial Catalog=Site1DW;User Id=user;Password=\"p;w\"", definition);
            Assert.Equal(string.Empty, _utilities.RunOlapScript("OLAP11", "Site1", ProcessScript));
            // The clone gets its own id, Site2, and survives the drop of its source.
            Assert.Equal(string.Empty, _utilities.CloneDatabase("OLAP11", "Site1", "Site2"));
            Assert.Equal("Site2", _utilities.GetDatabaseId("OLAP11", "Site2"));
            Assert.Equal(string.Empty, _utilities.DropDatabase("OLAP11", "Site1"));
            DataTable left = _utilities.GetOlapDatabases("OLAP11", false).Tables["OlapDatabases"];
            // After the drop, exactly one database is left on OLAP11.
            Assert.Equal("Site2", left.Rows.Cast<DataRow>().Single()["DatabaseName"]);
        }

        [Fact]
        public void UnknownServerIsAnError()
        {
            // Failures come back as text in the return value, not as exceptions.
            Assert.Contains("Could not get Analysis Server version for server 'NOSUCH'", _utilities.GetOLAPServerVersion("NOSUCH"));
        }

        [Fact]
        public void XmlaErrorComesBackFromRunOlapScript()
        {
            string result = _utilities.RunOlapScript("OLAP11", "Missing", ProcessScript);
            // The XMLA error from the server is wrapped in the same ErrorTable text the other
            // methods return.
            Assert.Contains("<ErrorTable>", result);
            Assert.Contains("The Database with the ID of 'Missing' does not exist", result);
        }
    }
}
