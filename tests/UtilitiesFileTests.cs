/*
 * Tests the UtilitiesClass methods that touch the local machine: the connection check, writing and
 * deleting files in the temp folder, switching the log on and off, and saving SQL scripts to files
 * before they run. Success is expected as an empty string and failure as text starting with
 * ErrorTable. Logging is a static setting, so the logging test turns it off again in finally.
 */
using System;
using System.IO;
using BELMEVEL.Analytics.BusinessObjects;
using BELMEVEL.Analytics.Logging;
using Xunit;

// The services keep their settings (logging, script saving, master connection) in static fields,
// as one server process does: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BELMEVEL.Analytics.Tests
{
    public class UtilitiesFileTests
    {
        [Fact]
        public void CheckConnectionAnswersTrue()
        {
            Assert.True(new UtilitiesClass().CheckConnection());
        }

        [Fact]
        public void CopyBCPFilesToTempWritesTheFileAndDeleteFileRemovesIt()
        {
            UtilitiesClass utilities = new UtilitiesClass();
            string path = utilities.CopyBCPFilesToTemp("bcp-test-" + Guid.NewGuid() + ".dat", new byte[] { 1, 2, 3 });

            // The file must sit directly in the temp folder. GetTempPath ends with a separator and
            // GetDirectoryName drops it, so the separator is added back before comparing.
            Assert.Equal(Path.GetFullPath(Path.GetTempPath()), Path.GetDirectoryName(path) + Path.DirectorySeparatorChar);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
            Assert.Equal(string.Empty, utilities.DeleteFile(path));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void FileNamesThatAreEmptyOrLeaveTheTempFolderAreErrors()
        {
            UtilitiesClass utilities = new UtilitiesClass();

            // An empty name and a name that climbs out of the temp folder with .. are both
            // rejected.
            Assert.StartsWith("<ErrorTable>", utilities.CopyBCPFilesToTemp("", new byte[] { 1 }));
            Assert.StartsWith("<ErrorTable>", utilities.CopyBCPFilesToTemp(Path.Combine("..", "escaped.dat"), new byte[] { 1 }));
            Assert.StartsWith("<ErrorTable>", utilities.DeleteFile(""));

            // A real file in the user's personal folder shows that DeleteFile refuses paths
            // outside temp and leaves the file in place.
            string outside = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "outside-" + Guid.NewGuid() + ".dat");
            File.WriteAllBytes(outside, new byte[] { 1 });
            try
            {
                Assert.StartsWith("<ErrorTable>", utilities.DeleteFile(outside));
                Assert.True(File.Exists(outside));
            }
            finally
            {
                File.Delete(outside);
            }
        }

        [Fact]
        public void EnableLoggingWritesStartAndEndEntriesUntilItIsTurnedOff()
        {
            UtilitiesClass utilities = new UtilitiesClass();
            try
            {
                Assert.Equal(string.Empty, utilities.EnableLogging(true));
                // The return value is ignored; only the Start and End entries logged for this call
                // matter.
                utilities.DeleteFile("logged.dat");
                string[] lines = File.ReadAllLines(LogClass.LogFileName);
                Assert.Contains(lines, l => l.Contains("DeleteFile") && l.Contains("Start"));
                Assert.Contains(lines, l => l.Contains("DeleteFile") && l.Contains("End"));

                utilities.EnableLogging(false);
                utilities.DeleteFile("not-logged.dat");
                // Once logging is off, a call naming a different file leaves no trace in the log.
                Assert.DoesNotContain(File.ReadAllLines(LogClass.LogFileName), l => l.Contains("not-logged.dat"));

                // Enabling logging through AnalyticsDb sets the same static flag on LogClass, so
                // the setting is shared across services.
                new AnalyticsDb().EnableLogging(true);
                Assert.True(LogClass.ServerLogRequired);
            }
            finally
            {
                // Logging is static, so it is turned off again even when an assertion fails.
                utilities.EnableLogging(false);
            }
        }

        [Fact]
        public void SaveSqlScriptsWritesTheScriptBeforeItRuns()
        {
            UtilitiesClass utilities = new UtilitiesClass();
            Assert.Equal(string.Empty, utilities.SaveSqlScripts(true));
            string script = "select 'saved " + Guid.NewGuid() + "'";

            // No server listens on port 1: the script is saved, then the run fails.
            Assert.StartsWith("<ErrorTable>", utilities.RunSqlScript("127.0.0.1,1", false, "sa", "sa", "master", script, false));

            // Saved scripts go to a BELMEVELAnalytics folder under temp, one file per script. The
            // check searches every matching file for this run's unique text.
            string folder = Path.Combine(Path.GetTempPath(), "BELMEVELAnalytics");
            Assert.Contains(Directory.GetFiles(folder, "SQL Script file *.txt"), f => File.ReadAllText(f).Contains(script));
        }
    }
}
