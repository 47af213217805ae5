/*
 * Tests AnalyticsDb's per-site tables for company, date range and fiscal periods. Each test gets a
 * database created through UtilitiesClass.CreateSqlDatabase in the constructor, so ids and row
 * counts start from empty. Query reads those tables directly through CallFillDataSet, to check
 * what the AnalyticsDb calls actually stored.
 */
using System;
using System.Data;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    [Collection("SqlServer")]
    public class AnalyticsDbTests
    {
        private readonly SqlServerFixture sql;
        private readonly AnalyticsDb analytics = new AnalyticsDb();
        /// <summary>
        /// xUnit builds a new class instance for each test, so this field gives each test its own
        /// database: "Site" plus eight hex digits.
        /// </summary>
        private readonly string db = "Site" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public AnalyticsDbTests(SqlServerFixture sql)
        {
            this.sql = sql;
            // Asserting "" here stops a test from running against a database that was not created.
            Assert.Equal("", new UtilitiesClass().CreateSqlDatabase(sql.Server, false, sql.Login, sql.Password, db, "Latin1_General_CI_AS"));
        }

        /// <summary>
        /// CallFillDataSet takes the database name second, before the false flag, unlike the other
        /// calls. The rows land in a table named "Result".
        /// </summary>
        private DataTable Query(string text) =>
            new UtilitiesClass().CallFillDataSet(sql.Server, db, false, sql.Login, sql.Password, "Result", text).Tables["Result"];

        [Fact]
        public void CompanyDimensionInsertUpdateSelect()
        {
            Assert.Equal("", analytics.InsertCompanyDimension(sql.Server, false, sql.Login, sql.Password, db, "C1", "First"));
            Assert.Equal("", analytics.InsertCompanyDimension(sql.Server, false, sql.Login, sql.Password, db, "C2", "Second"));
            // Passing id 0 with code "C2" looks the company up by code.
            DataRow byCode = analytics.SelectCompanyDimension(sql.Server, false, sql.Login, sql.Password, db, 0, "C2").Tables["SiteCompanyDetails"].Rows[0];
            int id = (int)byCode["Company_Id"];
            // Ids in the new database follow insert order from 1, so the second company gets 2.
            Assert.Equal(2, id);
            Assert.Equal("", analytics.UpdateCompanyDimension(sql.Server, false, sql.Login, sql.Password, db, id, "C2", "Renamed"));
            // The lookup by id passes null for the code.
            DataTable byId = analytics.SelectCompanyDimension(sql.Server, false, sql.Login, sql.Password, db, id, null).Tables["SiteCompanyDetails"];
            Assert.Equal("Renamed", ((DataRow)Assert.Single(byId.Rows))["Company_Name"]);
            // The update changed a row without adding one, so the table still holds two.
            Assert.Equal(2, Query("SELECT Company_Code FROM Dim_Company").Rows.Count);
        }

        [Fact]
        public void DateDimensionHoldsOneRowADayOfTheLastRange()
        {
            // Ten years go in two five-year calls; a second range replaces the first.
            Assert.Equal("", analytics.SetDateDimensionRange(sql.Server, false, sql.Login, sql.Password, db, new DateTime(2000, 1, 1), new DateTime(2009, 12, 31)));
            // Ten years with three leap years (2000, 2004, 2008) give 10 × 365 + 3 = 3653 days.
            // DISTINCT checks that every day is covered, whatever rows the two inner calls wrote.
            Assert.Equal(3653, Convert.ToInt32(Query("SELECT COUNT(DISTINCT The_Date) FROM Dim_Date").Rows[0][0]));
            Assert.Equal("", analytics.SetDateDimensionRange(sql.Server, false, sql.Login, sql.Password, db, new DateTime(2010, 1, 1), new DateTime(2010, 12, 31)));
            DataRow range = analytics.SelectDateDimensionRange(sql.Server, false, sql.Login, sql.Password, db).Tables["SiteDateDetails"].Rows[0];
            Assert.Equal(new DateTime(2010, 1, 1), range["StartDate"]);
            Assert.Equal(new DateTime(2010, 12, 31), range["EndDate"]);
            // COUNT(*) without DISTINCT is exactly 365, the days of non-leap 2010. So the first
            // range's rows were removed and no day is doubled.
            Assert.Equal(365, Convert.ToInt32(Query("SELECT COUNT(*) FROM Dim_Date").Rows[0][0]));
        }

        [Fact]
        public void FiscalPeriodsInsertSelectUpdate()
        {
            Assert.Equal("", analytics.InsertFiscalPeriod(sql.Server, false, sql.Login, sql.Password, db, 1, "July"));
            Assert.Equal("", analytics.UpdateFiscalPeriod(sql.Server, false, sql.Login, sql.Password, db, 1, "Jul"));
            // Id 0 with second argument 1 selects the period by its number rather than by its id.
            DataRow first = (DataRow)Assert.Single(analytics.SelectFiscalPeriod(sql.Server, false, sql.Login, sql.Password, db, 0, 1).Tables["FiscalPeriodDetails"].Rows);
            Assert.Equal("Jul", first["The_Month"]);
            Assert.Equal("", analytics.UpdateAllFiscalPeriod(sql.Server, false, sql.Login, sql.Password, db,
                "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8", "P9", "P10", "P11", "P12"));
            DataTable all = analytics.SelectAllFiscalPeriod(sql.Server, false, sql.Login, sql.Password, db).Tables["FiscalPeriodDetails"];
            // UpdateAllFiscalPeriod leaves twelve rows, one per name, and row 11 holds the twelfth
            // name. The rows come back in period order.
            Assert.Equal(12, all.Rows.Count);
            Assert.Equal("P12", all.Rows[11]["The_Month"]);
            // This lookup is by the id read earlier, with 0 for the period number. The row
            // inserted as "July" now holds "P1", so UpdateAllFiscalPeriod overwrote it.
            DataRow byId = (DataRow)Assert.Single(analytics.SelectFiscalPeriod(sql.Server, false, sql.Login, sql.Password, db, Convert.ToInt32(first["FiscalPeriod_Id"]), 0).Tables["FiscalPeriodDetails"].Rows);
            Assert.Equal("P1", byId["The_Month"]);
        }

        [Fact]
        public void UnknownDatabaseComesBackAsErrorDataSet()
        {
            DataSet result = analytics.SelectCompanyDimension(sql.Server, false, sql.Login, sql.Password, "NoSuchSite", 0, null);
            // The error DataSet carries SQL Server's message in ErrorTable.ErrorMessage.
            Assert.Contains("Cannot open database \"NoSuchSite\"", (string)result.Tables["ErrorTable"].Rows[0]["ErrorMessage"]);
        }
    }
}
