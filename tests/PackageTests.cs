using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    [Collection("SqlServer")]
    public class PackageTests
    {
        private readonly SqlServerFixture _sql;
        public PackageTests(SqlServerFixture sql) { _sql = sql; }

        private string Conn(string database) => $"Data Source={_sql.Server};Initial Catalog={database};User Id={_sql.Login};Password={_sql.Password};";

        /// <summary>
        /// Creates the Stage_Orders package with fixed arguments; only the SSIS server and the
        /// re-create flag vary between calls.
        /// </summary>
        private string Create(string ssisServer, bool reCreate) => new UtilitiesClass().CreatePackage(12, Conn("master"), Conn("BELMEVEL"), Conn("Site1"),
            "Orders", 1, "North Site", 7, 3, "C01", "North Company", _sql.Server, ssisServer, reCreate, true, "CompanyCode", "OrderNo, Amount");

        // The id and XML of \BELMEVEL Analytics\North Site\North Company\Stage_Orders in msdb, or nulls.
        private (string id, XElement xml) Stored()
        {
            // The joins walk from the package's folder up to its parent and grandparent, so each
            // level of the path is matched by name.
            using (var cn = new SqlConnection(Conn("msdb")))
            using (var cmd = new SqlCommand("SELECT p.id, p.packagedata FROM sysssispackages p JOIN sysssispackagefolders c ON c.folderid = p.folderid "
                + "JOIN sysssispackagefolders s ON s.folderid = c.parentfolderid JOIN sysssispackagefolders r ON r.folderid = s.parentfolderid "
                + "WHERE r.foldername = 'BELMEVEL Analytics' AND s.foldername = 'North Site' AND c.foldername = 'North Company' AND p.name = 'Stage_Orders'", cn))
            {
                cn.Open();
                // When no row matches, the result is (null, null), which the last assertion relies
                // on to show the package is gone.
                using (var reader = cmd.ExecuteReader())
                    return reader.Read() ? (reader.GetString(0), XElement.Parse(reader.GetString(1))) : (null, null);
            }
        }

        [Fact]
        public void CreatePackageStoresItInItsFolderAndDeletePackageRemovesIt()
        {
            Assert.Equal(string.Empty, Create(_sql.Server, false));
            var (id, xml) = Stored();
            Assert.Equal("Required", (string)xml.Attribute("TransactionOption"));
            Assert.Equal(new[] { "MasterDb", "BELMEVELDb", "SiteDb" }, xml.Elements("ConnectionManager").Select(c => (string)c.Attribute("Name")));
            // The source query filters on the CompanyCode column through a parameter marker.
            Assert.Contains("FROM [Site1].dbo.[Orders] WHERE CompanyCode = ?", xml.ToString());

            // Creating again without re-create leaves the stored package alone, so its id is
            // unchanged.
            Assert.Equal(string.Empty, Create(_sql.Server, false));
            Assert.Equal(id, Stored().id);
            // With re-create set, the package is stored anew under a different id.
            Assert.Equal(string.Empty, Create(_sql.Server, true));
            Assert.NotEqual(id, Stored().id);

            // DeletePackage takes no server arguments, so it relies on the static master
            // connection settings this constructor sets.
            new MasterDb(_sql.Server, false, _sql.Login, _sql.Password, "master", false);
            Assert.Equal(string.Empty, new UtilitiesClass().DeletePackage("North Site", "North Company"));
            Assert.Null(Stored().id);
        }

        [Fact]
        public void UnreachableSsisServerIsAnError()
        {
            // Nothing listens on loopback port 1, so the SSIS step fails and the error comes back
            // as ErrorTable text.
            Assert.StartsWith("<ErrorTable>", Create("127.0.0.1,1", false));
        }
    }
}
