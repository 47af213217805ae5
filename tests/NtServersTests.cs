/*
 * Checks that GetNtServers reads the server list file named by the NETAPI32_SERVERS environment
 * variable and returns a table whose first column holds names. The expected names are ALPHA, BETA
 * and this machine's name, in that order, so the DESK1 line is not among them.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    public class NtServersTests
    {
        [Fact]
        public void GetNtServersListsTheServersAndThisMachine()
        {
            string list = Path.GetTempFileName();
            File.WriteAllText(list, "ALPHA 9003\nBETA 0x2\nDESK1 1001\n");
            Environment.SetEnvironmentVariable("NETAPI32_SERVERS", list);
            try
            {
                DataSet servers = new UtilitiesClass().GetNtServers();
                string[] names = servers.Tables[0].Rows.Cast<DataRow>().Select(row => row[0].ToString()).ToArray();
                Assert.Equal(new[] { "ALPHA", "BETA", Environment.MachineName }, names);
            }
            finally
            {
                // Clearing the variable and deleting the file in finally keeps the list from
                // reaching other tests even when an assertion fails.
                Environment.SetEnvironmentVariable("NETAPI32_SERVERS", null);
                File.Delete(list);
            }
        }
    }
}
