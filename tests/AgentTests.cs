/*
 * Drives the SQL Agent wrappers of UtilitiesClass against the msdb database of the server that the
 * shared SqlServer fixture supplies. Each call passes false with the fixture's login and password.
 * Write calls report success as an empty string and failure as message text, which the tests
 * assert on directly. Result sets go through Rows, which fails the test when a call came back as
 * an ErrorTable. Job and schedule names get a random suffix, so tests that share the one server do
 * not meet each other's rows.
 */
using System;
using System.Data;
using System.Linq;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    // SQL Agent jobs, schedules and history, and GetSQLServers, through UtilitiesClass against the SQL stand-in.
    [Collection("SqlServer")]
    public class AgentTests
    {
        /// <summary>
        /// Every call names this database, because SQL Server keeps Agent jobs, steps, schedules
        /// and history in msdb.
        /// </summary>
        private const string Db = "msdb";
        /// <summary>
        /// xUnit gives every class in the "SqlServer" collection the same fixture instance and does
        /// not run those classes in parallel with each other.
        /// </summary>
        private readonly SqlServerFixture sql;
        private readonly UtilitiesClass utilities = new UtilitiesClass();

        public AgentTests(SqlServerFixture sql) { this.sql = sql; }

        /// <summary>
        /// The "N" format is 32 hex digits with no hyphens, and eight of them are kept, so "Load"
        /// becomes a 12-character name such as "Load" followed by eight hex digits.
        /// </summary>
        private static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        private static DataRow[] Rows(DataSet data)
        {
            // A failed call returns a DataSet whose first table is "ErrorTable". Checking that
            // here turns the failure into an assertion instead of letting the error rows be read
            // as data.
            Assert.NotEqual("ErrorTable", data.Tables[0].TableName);
            return data.Tables[0].Rows.Cast<DataRow>().ToArray();
        }

        private string AddJob(string job)
        {
            // The empty argument before the name and the empty last argument make UpdateJob create
            // the job. The last argument is the new name in a rename, as the first test shows. The
            // result is "" on success, or text containing "already exists" for a duplicate.
            return utilities.UpdateJob(sql.Server, false, sql.Login, sql.Password, Db, "", job, true, "Loads the cubes", "Analytics", "");
        }

        private string AddSchedule(string schedule)
        {
            // The server reads these values back as freq_type 4 and active_start_time 20000, which
            // is 02:00:00 in Agent's hhmmss encoding. Callers mostly ignore the returned message.
            return utilities.AddSchedule(sql.Server, false, sql.Login, sql.Password, Db, schedule, true, 4, 1, 1, 0, 0, 0, 20240101, 99991231, 20000, 235959);
        }

        [Fact]
        public void UpdateJobAddsAndRenamesAJobAndDeleteJobRemovesIt()
        {
            string job = NewName("Load"), renamed = job + "Renamed";
            Assert.Equal("", AddJob(job));
            // The new job must show up in the list of all jobs, not only in a lookup by name.
            Assert.Contains(Rows(utilities.SelectAllJobs(sql.Server, false, sql.Login, sql.Password, Db)), r => (string)r["name"] == job);

            // A non-empty last argument renames the job. The same call also writes enabled,
            // description and category, so one call both renames and edits.
            Assert.Equal("", utilities.UpdateJob(sql.Server, false, sql.Login, sql.Password, Db, "", job, false, "Nightly load", "Nightly", renamed));
            DataRow row = Rows(utilities.SelectJob(sql.Server, false, sql.Login, sql.Password, Db, renamed)).Single();
            // Convert.ToInt32 keeps the comparison independent of the numeric type the enabled
            // column comes back as. A disabled job reads 0.
            Assert.Equal(new object[] { 0, "Nightly load", "Nightly" }, new[] { Convert.ToInt32(row["enabled"]), row["description"], row["category_name"] });
            // After the rename, a lookup by the old name finds nothing, so the job was renamed
            // rather than copied.
            Assert.Empty(Rows(utilities.SelectJob(sql.Server, false, sql.Login, sql.Password, Db, job)));

            string schedule = NewName("Sched");
            // A schedule, a step, a schedule link and a run are added before the delete, so the
            // delete has to remove a job that still has dependants.
            AddSchedule(schedule);
            utilities.UpdateJobStep(sql.Server, false, sql.Login, sql.Password, Db, renamed, "Step 1", "TSQL", "select 1", 1, 2);
            utilities.AttachSchedule(sql.Server, false, sql.Login, sql.Password, Db, renamed, schedule);
            utilities.StartJob(sql.Server, false, sql.Login, sql.Password, Db, renamed, "");
            Assert.Equal("", utilities.DeleteJob(sql.Server, false, sql.Login, sql.Password, Db, renamed));
            Assert.Empty(Rows(utilities.SelectJob(sql.Server, false, sql.Login, sql.Password, Db, renamed)));

            // A new job of the same name starts with no steps, schedules or history.
            AddJob(renamed);
            // These three lookups show that DeleteJob left no steps, schedule links or history
            // behind under the reused name.
            Assert.Empty(Rows(utilities.SelectAllJobStep(sql.Server, false, sql.Login, sql.Password, Db, renamed)));
            Assert.Empty(Rows(utilities.SelectJobSchedule(sql.Server, false, sql.Login, sql.Password, Db, renamed)));
            Assert.Empty(Rows(utilities.SelectJobHistory(sql.Server, false, sql.Login, sql.Password, Db, renamed)));
        }

        [Fact]
        public void ASecondJobOfTheSameNameIsRefused()
        {
            string job = NewName("Load");
            AddJob(job);
            // The second add returns the refusal text instead of throwing.
            Assert.Contains("already exists", AddJob(job));
            // Exactly one row remains, so the refused add did not create a partial second job.
            Assert.Single(Rows(utilities.SelectJob(sql.Server, false, sql.Login, sql.Password, Db, job)));
        }

        [Fact]
        public void UpdateJobStepAddsStepsWithAndWithoutServer()
        {
            string job = NewName("Load");
            AddJob(job);
            // This call leaves out the trailing server argument. The row then reads back with an
            // empty server, which puts a trailing space in the joined string below.
            Assert.Equal("", utilities.UpdateJobStep(sql.Server, false, sql.Login, sql.Password, Db, job, "Load", "TSQL", "exec LoadAll", 3, 2));
            // The optional last argument sets the step's server column.
            Assert.Equal("", utilities.UpdateJobStep(sql.Server, false, sql.Login, sql.Password, Db, job, "Process", "ANALYSISCOMMAND", "<Process/>", 1, 2, "OLAP1"));

            DataRow[] steps = Rows(utilities.SelectAllJobStep(sql.Server, false, sql.Login, sql.Password, Db, job));
            // Step ids are numbered 1 and 2 in the order the steps were added. The first string
            // ends in "3 2 " because its server is empty.
            Assert.Equal(new[] { "1 Load TSQL exec LoadAll 3 2 ", "2 Process ANALYSISCOMMAND <Process/> 1 2 OLAP1" },
                steps.Select(s => string.Join(" ", s["step_id"], s["step_name"], s["subsystem"], s["command"], s["on_success_action"], s["on_fail_action"], s["server"])));
        }

        [Fact]
        public void StartAndStopJobWriteHistoryAndDeleteJobHistoryEmptiesIt()
        {
            string job = NewName("Load");
            AddJob(job);
            utilities.UpdateJobStep(sql.Server, false, sql.Login, sql.Password, Db, job, "Load", "TSQL", "select 1", 3, 2);
            utilities.UpdateJobStep(sql.Server, false, sql.Login, sql.Password, Db, job, "Process", "TSQL", "select 2", 1, 2);

            // The step name passed to StartJob appears in the "Job started." history row.
            Assert.Equal("", utilities.StartJob(sql.Server, false, sql.Login, sql.Password, Db, job, "Process"));
            // The stop row has an empty step name, so the joined text holds two spaces between job
            // name and message.
            Assert.Equal("", utilities.StopJob(sql.Server, false, sql.Login, sql.Password, Db, job));
            DataRow[] history = Rows(utilities.SelectJobHistory(sql.Server, false, sql.Login, sql.Password, Db, job));
            Assert.Equal(new[] { job + " Process Job started.", job + "  Job stopped." }, history.Select(h => string.Join(" ", h["job_name"], h["step_name"], h["message"])));
            // run_date is compared with local DateTime.Now and must be less than a minute old.
            Assert.True(DateTime.Now - Convert.ToDateTime(history[0]["run_date"]) < TimeSpan.FromMinutes(1));

            // Deleting the history keeps the job but empties its history.
            Assert.Equal("", utilities.DeleteJobHistory(sql.Server, false, sql.Login, sql.Password, Db, job));
            Assert.Empty(Rows(utilities.SelectJobHistory(sql.Server, false, sql.Login, sql.Password, Db, job)));
        }

        [Fact]
        public void SchedulesAreAddedUpdatedRenamedAndDeleted()
        {
            string schedule = NewName("Nightly"), renamed = schedule + "Weekly";
            Assert.Equal("", AddSchedule(schedule));
            DataRow row = Rows(utilities.SelectAllSchedules(sql.Server, false, sql.Login, sql.Password, Db)).Single(r => (string)r["name"] == schedule);
            // Convert.ToInt32 covers whatever integer type these columns use. The values are the 4
            // and 20000 that AddSchedule sent.
            Assert.Equal(new object[] { 4, 20000 }, new object[] { Convert.ToInt32(row["freq_type"]), Convert.ToInt32(row["active_start_time"]) });

            // An empty new name keeps the schedule's name while enabled, freq_type and start time
            // change to false, 8 and 30000.
            Assert.Equal("", utilities.UpdateSchedule(sql.Server, false, sql.Login, sql.Password, Db, schedule, "", false, 8, 2, 1, 0, 0, 1, 20240101, 99991231, 30000, 235959));
            row = Rows(utilities.SelectAllSchedules(sql.Server, false, sql.Login, sql.Password, Db)).Single(r => (string)r["name"] == schedule);
            Assert.Equal(new object[] { 0, 8, 30000 }, new object[] { Convert.ToInt32(row["enabled"]), Convert.ToInt32(row["freq_type"]), Convert.ToInt32(row["active_start_time"]) });

            // The same call with a non-empty new name renames the schedule, so both name checks
            // follow.
            Assert.Equal("", utilities.UpdateSchedule(sql.Server, false, sql.Login, sql.Password, Db, schedule, renamed, false, 8, 2, 1, 0, 0, 1, 20240101, 99991231, 30000, 235959));
            string[] names = Rows(utilities.SelectAllSchedules(sql.Server, false, sql.Login, sql.Password, Db)).Select(r => (string)r["name"]).ToArray();
            Assert.Contains(renamed, names);
            Assert.DoesNotContain(schedule, names);

            // false means no force delete. This works because the schedule is attached to no job.
            Assert.Equal("", utilities.DeleteSchedule(sql.Server, false, sql.Login, sql.Password, Db, renamed, false));
            Assert.DoesNotContain(Rows(utilities.SelectAllSchedules(sql.Server, false, sql.Login, sql.Password, Db)), r => (string)r["name"] == renamed);
        }

        [Fact]
        public void AttachScheduleAndDetachScheduleLinkAndUnlinkAJob()
        {
            string job = NewName("Load"), schedule = NewName("Nightly");
            AddJob(job);
            AddSchedule(schedule);
            Assert.Equal("", utilities.AttachSchedule(sql.Server, false, sql.Login, sql.Password, Db, job, schedule));
            // The job lists exactly the one attached schedule.
            Assert.Equal(new[] { schedule }, Rows(utilities.SelectJobSchedule(sql.Server, false, sql.Login, sql.Password, Db, job)).Select(r => (string)r["name"]));

            Assert.Equal("", utilities.DetachSchedule(sql.Server, false, sql.Login, sql.Password, Db, job, schedule));
            Assert.Empty(Rows(utilities.SelectJobSchedule(sql.Server, false, sql.Login, sql.Password, Db, job)));
        }

        [Fact]
        public void DeleteScheduleRefusesAnAttachedScheduleUnlessForceDelete()
        {
            string job = NewName("Load"), schedule = NewName("Nightly");
            AddJob(job);
            AddSchedule(schedule);
            utilities.AttachSchedule(sql.Server, false, sql.Login, sql.Password, Db, job, schedule);

            // Without force, the delete returns text containing "is used by a job" instead of
            // deleting.
            Assert.Contains("is used by a job", utilities.DeleteSchedule(sql.Server, false, sql.Login, sql.Password, Db, schedule, false));
            // The refused delete leaves the job's schedule link in place.
            Assert.Single(Rows(utilities.SelectJobSchedule(sql.Server, false, sql.Login, sql.Password, Db, job)));

            // With force true, the attached schedule is deleted and its link to the job goes with
            // it.
            Assert.Equal("", utilities.DeleteSchedule(sql.Server, false, sql.Login, sql.Password, Db, schedule, true));
            Assert.Empty(Rows(utilities.SelectJobSchedule(sql.Server, false, sql.Login, sql.Password, Db, job)));
        }

        [Fact]
        public void GetSQLServersListsTheStandIn()
        {
            // tests/app.config sets SqlBrowserAddress to 127.0.0.1, where the stand-in answers.
            DataSet servers = utilities.GetSQLServers();
            // Names may be "MACHINE\INSTANCE", so only the part before the first backslash is
            // compared. For example, "HOST\INST" gives "HOST".
            Assert.Contains(Rows(servers), r => ((string)r["Name"]).Split('\\')[0] == Environment.MachineName);
        }
    }
}
