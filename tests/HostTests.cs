/*
 * Starts the host in-process from settings passed as a NameValueCollection, then calls its
 * AnalyticsDb and Utilities services over WCF basic HTTP, the way a client would. It checks one
 * round trip through iAnalyticsDb, and that the ConvertSiteSQL progress counters move while a long
 * script runs and end at the batch total. The progress counters are polled on a channel separate
 * from the conversion call. The finally block disposes whatever Program.Start returned.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using BELMEVEL.Analytics.Host;
using BELMEVEL.Analytics.Interfaces;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    [Collection("SqlServer")]
    public class HostTests
    {
        private readonly SqlServerFixture _sql;

        public HostTests(SqlServerFixture sql) { _sql = sql; }

        [Fact]
        public async Task HostAnswersCompanyDimensionAndConvertSiteProgressOverWcf()
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped right after
            // reading it, so the host can bind the same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/BELMEVEL/";
            free.Stop();
            // Both service addresses share the chosen port under "/BELMEVEL/", and the master
            // connection settings come from the fixture.
            IDisposable[] host = Program.Start(new NameValueCollection {
                { "AnalyticsDbAddress", url + "AnalyticsDb" }, { "UtilitiesAddress", url + "Utilities" },
                { "MasterSqlServer", _sql.Server }, { "MasterUseNTSecurity", "false" }, { "MasterSqlLoginId", _sql.Login },
                { "MasterSqlPassword", _sql.Password }, { "MasterDatabase", "master" }, { "EnableLogging", "false" } });
            try
            {
                // The default WCF limit is 65536 bytes, which returned DataSets can exceed.
                BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
                iAnalyticsDb analytics = new ChannelFactory<iAnalyticsDb>(binding, url + "AnalyticsDb").CreateChannel();
                ChannelFactory<iUtilities> factory = new ChannelFactory<iUtilities>(binding, url + "Utilities");
                iUtilities utilities = factory.CreateChannel();

                Assert.Equal(string.Empty, utilities.CreateSqlDatabase(_sql.Server, false, _sql.Login, _sql.Password, "HostSite", "Latin1_General_CI_AS"));
                Assert.Equal(string.Empty, analytics.InsertCompanyDimension(_sql.Server, false, _sql.Login, _sql.Password, "HostSite", "HC1", "Host Company"));
                // The company code here is "" where AnalyticsDbTests passes null.
                DataTable companies = analytics.SelectCompanyDimension(_sql.Server, false, _sql.Login, _sql.Password, "HostSite", 0, "").Tables[0];
                Assert.Equal("Host Company", companies.Rows[0]["Company_Name"]);

                // 1000 batches; the one marked with its status line writes the DiagTables row that ConvertSiteSQL checks.
                StringBuilder script = new StringBuilder("CREATE TABLE Sales (Id INT)\ngo\n-- IMPC7C Status: Sales\n"
                    + "INSERT INTO DiagTables (TableName, ConvStatus, ConvMessage) VALUES ('Sales', 9, 'converted')\ngo\n");
                // The header holds the first two batches, and indexes 2 to 999 add 998 more, for
                // 1000 "go"-separated batches in all.
                for (int index = 2; index < 1000; index++) { script.Append("INSERT INTO Sales (Id) VALUES (" + index + ")\ngo\n"); }
                // The conversion call gets a channel of its own, so the polling calls on utilities
                // do not share its channel.
                iUtilities converter = factory.CreateChannel();
                Task<string> convert = Task.Run(() => converter.ConvertSiteSQL("HostSite", _sql.Server, "HostSite", false, _sql.Login, _sql.Password, script.ToString()));
                int seen = 0;
                while (!convert.IsCompleted)
                {
                    int count = utilities.ConvertSiteCount();
                    // A count is kept only while the task is still running and below 1000, so seen
                    // holds only values taken mid-run.
                    if (!convert.IsCompleted && count < 1000) { seen = Math.Max(seen, count); }
                    await Task.Delay(50);
                }
                Assert.Equal(string.Empty, await convert);
                Assert.InRange(seen, 1, 999); // read while it ran
                // When the call finishes, both the maximum and the current count equal the 1000
                // batches.
                Assert.Equal(1000, utilities.ConvertSiteMax());
                Assert.Equal(1000, utilities.ConvertSiteCount());
            }
            finally
            {
                foreach (IDisposable part in host) { part.Dispose(); }
            }
        }
    }
}
