/*
 * A single MasterDb, built in the constructor over the fixture's master database, serves each
 * test. Its nested members each wrap one kind of row, such as db.Company or db.Book.Category.View.
 * Update with id 0 adds a row (-1 for SourceFilter), a real id changes that row, and both return
 * the row in a table named like "CompanyDetails". Delete and link calls return "" on success.
 * Rows, Col and Id unwrap the DataSets and fail on an ErrorTable, and IdAndName runs one shared
 * sequence for the classes whose rows are only an id and a name.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BELMEVEL.Analytics.BusinessObjects;
using BELMEVEL.Analytics.Logging;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    // MasterDb against the SQL Server stand-in's master database: each class adds, reads back,
    // changes and deletes through its sysaf_* procedures (stubs/SqlServer/procedures.sql).
    [Collection("SqlServer")]
    public class MasterDbTests
    {
        private readonly MasterDb db;

        public MasterDbTests(SqlServerFixture sql)
        {
            // The "master" argument is the database that holds the sysaf_* procedures.
            db = new MasterDb(sql.Server, false, sql.Login, sql.Password, "master", false);
        }

        // The rows of a result; a failed call comes back as an ErrorTable instead.
        private static DataRow[] Rows(DataSet result, string table)
        {
            // The assertion message is the first cell of the ErrorTable, so a failing procedure
            // shows its error text.
            Assert.False(result.Tables.Contains("ErrorTable"), result.Tables.Contains("ErrorTable") ? result.Tables["ErrorTable"].Rows[0][0].ToString() : "");
            // A result that lacks the expected table also fails, with the table name as the
            // message.
            Assert.True(result.Tables.Contains(table), table);
            return result.Tables[table].Rows.Cast<DataRow>().ToArray();
        }

        // One column of every row, as text.
        private static string[] Col(DataSet result, string table, string column)
        {
            // Convert.ToString lets ids and flags be compared as text: 24 becomes "24" and true
            // becomes "True".
            return Rows(result, table).Select(r => Convert.ToString(r[column])).ToArray();
        }

        // The id of the single row an add or change returns.
        private static int Id(DataSet result, string table, string column)
        {
            // Single throws unless the result holds exactly one row.
            return Convert.ToInt32(Rows(result, table).Single()[column]);
        }

        // Classes whose rows are an id and a name: add, select by id, by name and all, change, delete.
        private static void IdAndName(string table, string prefix, Func<int, string, DataSet> update, Func<int, DataSet> select,
                                      Func<string, DataSet> selectByName, Func<DataSet> selectAll, Func<int, string> delete)
        {
            int id = Id(update(0, prefix + "One"), table, prefix + "_Id");
            Assert.Equal(new[] { prefix + "One" }, Col(select(id), table, prefix + "_Name"));
            // The change call returns the changed row, so the new name is read straight from its
            // result.
            Assert.Equal(new[] { prefix + "Two" }, Col(update(id, prefix + "Two"), table, prefix + "_Name"));
            Assert.Equal(new[] { id.ToString() }, Col(selectByName(prefix + "Two"), table, prefix + "_Id"));
            Assert.Contains(prefix + "Two", Col(selectAll(), table, prefix + "_Name"));
            Assert.Equal("", delete(id));
            // After the delete, a select by id still succeeds but holds no rows.
            Assert.Empty(Rows(select(id), table));
        }

        [Fact]
        public void AnalysisObjectWithItsCubeAndDimensionLinks()
        {
            const string T = "AnalysisObjectDetails";
            // The last argument is the history period, as the read-back of 24 after the change
            // shows.
            int id = Id(db.AnalysisObject.Update(0, "Sales", "Sales lines", "Sales.dtsx", 1, 2, 12), T, "AnalysisObject_Id");
            Assert.Equal(new[] { "Sales lines" }, Col(db.AnalysisObject.Select(id), T, "AnalysisObject_Description"));
            db.AnalysisObject.Update(id, "Sales", "Changed", "Sales.dtsx", 1, 2, 24);
            Assert.Equal(new[] { "24" }, Col(db.AnalysisObject.Select("Sales", true), T, "AnalysisObject_HistoryPeriod"));
            Assert.Contains(id.ToString(), Col(db.AnalysisObject.SelectAll(), T, "AnalysisObject_Id"));

            // Cube ids 7, 8, 7 read back as 7 and 8, so a repeated id is stored once and the order
            // is kept.
            Assert.Equal("", db.AnalysisObject.Cubes.Update(id, new[] { 7, 8, 7 }));
            Assert.Equal("", db.AnalysisObject.Dimensions.Update(id, new[] { 9 }));
            Assert.Equal(new[] { "7", "8" }, Col(db.AnalysisObject.Cubes.SelectByObject(id), "AnalysisObjectCubesDetails", "Cube_Id"));
            // The same links can be read from either side: by object, or by cube or dimension id.
            Assert.Equal(new[] { id.ToString() }, Col(db.AnalysisObject.Cubes.SelectByCube(8), "AnalysisObjectCubesDetails", "AnalysisObject_Id"));
            Assert.Equal(new[] { "9" }, Col(db.AnalysisObject.Dimensions.SelectByObject(id), "AnalysisObjectDimensionsDetails", "Dimension_Id"));
            Assert.Equal(new[] { id.ToString() }, Col(db.AnalysisObject.Dimensions.SelectByDimension(9), "AnalysisObjectDimensionsDetails", "AnalysisObject_Id"));

            // Deleting the object also removes its cube and dimension links, as the next two
            // checks show.
            Assert.Equal("", db.AnalysisObject.Delete(id));
            Assert.Empty(Rows(db.AnalysisObject.Select(id), T));
            Assert.Empty(Rows(db.AnalysisObject.Cubes.SelectByObject(id), "AnalysisObjectCubesDetails"));
            Assert.Empty(Rows(db.AnalysisObject.Dimensions.SelectAll(id), "AnalysisObjectDimensionsDetails"));
        }

        [Fact]
        public void BookWithItsCategoriesAndViews()
        {
            // The first argument, 24, is the value Select, SelectAll and DeleteBySite use for
            // these books.
            int book = Id(db.Book.Update(24, 0, "Sales book", "Ann", "ANN", true, "secret"), "BookDetails", "Book_Id");
            Assert.Equal(new[] { "Sales book" }, Col(db.Book.Select(24, book), "BookDetails", "Book_Description"));
            db.Book.Update(24, book, "Renamed", "Ann", "ANN", false, "");
            Assert.Equal(new[] { "Renamed" }, Col(db.Book.SelectAll(24), "BookDetails", "Book_Description"));

            int category = Id(db.Book.Category.Update(0, book, "North"), "BookCategoryDetails", "Category_Id");
            db.Book.Category.Update(category, book, "South");
            Assert.Equal(new[] { "South" }, Col(db.Book.Category.SelectAll(book), "BookCategoryDetails", "Category_Description"));
            int view = Id(db.Book.Category.View.Update(0, category, "Totals", "SELECT 1"), "BookCategoryViewDetails", "View_Id");
            db.Book.Category.View.Update(view, category, "Totals", "SELECT 2");
            Assert.Equal(new[] { "SELECT 2" }, Col(db.Book.Category.View.Select(view), "BookCategoryViewDetails", "View_Source"));
            int second = Id(db.Book.Category.View.Update(0, category, "Counts", "SELECT 3"), "BookCategoryViewDetails", "View_Id");
            // Views of a category come back in the order they were added.
            Assert.Equal(new[] { "Totals", "Counts" }, Col(db.Book.Category.View.SelectAll(category), "BookCategoryViewDetails", "View_Description"));

            Assert.Equal("", db.Book.Category.View.Delete(view));
            // Deleting one view by id leaves the other.
            Assert.Equal(new[] { second.ToString() }, Col(db.Book.Category.View.SelectAll(category), "BookCategoryViewDetails", "View_Id"));
            Assert.Equal("", db.Book.Category.View.DeleteAll(category));
            Assert.Empty(Rows(db.Book.Category.View.SelectAll(category), "BookCategoryViewDetails"));
            Assert.Equal("", db.Book.Category.Delete(category));
            Assert.Empty(Rows(db.Book.Category.Select(category), "BookCategoryDetails"));
            // A new category is added so that DeleteAll by book has a row to remove.
            db.Book.Category.Update(0, book, "West");
            Assert.Equal("", db.Book.Category.DeleteAll(book));
            Assert.Empty(Rows(db.Book.Category.SelectAll(book), "BookCategoryDetails"));

            Assert.Equal("", db.Book.DeleteByBook(book));
            Assert.Empty(Rows(db.Book.Select(24, book), "BookDetails"));
            // A new book is added under 24 so that DeleteBySite has a row to remove.
            db.Book.Update(24, 0, "Other", "Bob", "BOB", false, "");
            Assert.Equal("", db.Book.DeleteBySite(24));
            Assert.Empty(Rows(db.Book.SelectAll(24), "BookDetails"));
        }

        [Fact]
        public void Company()
        {
            const string T = "CompanyDetails";
            int id = Id(db.Company.Update(0, "ACME", "Acme", "sql1", false, "sa", "pw", "AcmeDb", true, false, "1.0"), T, "Company_Id");
            Assert.Equal(new[] { "Acme" }, Col(db.Company.Select(id), T, "Company_LocalDescription"));
            db.Company.Update(id, "ACME", "Acme Ltd", "sql1", false, "sa", "pw", "AcmeDb", false, false, "1.1");
            // Company can be selected by its code as well as by id, and deleted both ways below.
            Assert.Equal(new[] { "Acme Ltd" }, Col(db.Company.Select("ACME"), T, "Company_LocalDescription"));
            Assert.Contains("ACME", Col(db.Company.SelectAll(), T, "Company_Code"));
            Assert.Equal("", db.Company.Delete(id));
            Assert.Empty(Rows(db.Company.Select(id), T));
            db.Company.Update(0, "BETA", "Beta", "sql1", true, "", "", "BetaDb", true, true, "1.0");
            Assert.Equal("", db.Company.Delete("BETA"));
            Assert.Empty(Rows(db.Company.Select("BETA"), T));
        }

        [Fact]
        public void ACallWhoseProcedureFailsReturnsTheErrorTable()
        {
            db.Company.Update(0, "DUP", "First", "sql1", false, "sa", "pw", "Db", true, false, "1.0");
            // The second add with the same code fails in the procedure. The message names
            // Company_Code, and the call returns it as an ErrorTable instead of throwing.
            DataSet result = db.Company.Update(0, "DUP", "Second", "sql1", false, "sa", "pw", "Db", true, false, "1.0");
            Assert.Contains("Company_Code", result.Tables["ErrorTable"].Rows[0]["ErrorMessage"].ToString());
            // The first "DUP" row is removed so later runs can add it again.
            Assert.Equal("", db.Company.Delete("DUP"));
        }

        [Fact]
        public void CubeWithItsProceduresAndDimensions()
        {
            // Select is passed twice, and the delegate types pick its Select(int) and
            // Select(string) overloads.
            IdAndName("CubeDetails", "Cube", db.Cube.Update, db.Cube.Select, db.Cube.Select, db.Cube.SelectAll, db.Cube.Delete);
            // Cube procedures and cube dimensions are read-only here: nothing in MasterDb adds them.
            Assert.Empty(Rows(db.Cube.CubeProcedure.Select(1), "CubeProcedureDetails"));
            Assert.Empty(Rows(db.Cube.CubeProcedure.SelectByProcedure(1), "CubeProcedureDetails"));
            Assert.Empty(Rows(db.Cube.CubeProcedure.SelectAll(), "CubeProcedureDetails"));
            Assert.Empty(Rows(db.Cube.CubeDimension.Select(1), "CubeDimensionDetails"));
            Assert.Empty(Rows(db.Cube.CubeDimension.SelectByDimension(1), "CubeDimensionDetails"));
            Assert.Empty(Rows(db.Cube.CubeDimension.SelectAll(), "CubeDimensionDetails"));
        }

        [Fact]
        public void Diagnostic()
        {
            const string T = "DiagnosticDetails";
            int id = Id(db.Diagnostic.Update(0, "Row counts", "SQL", "Site", "Table", true, "SELECT COUNT(*) FROM t"), T, "Diagnostic_Id");
            Assert.Equal(new[] { "SELECT COUNT(*) FROM t" }, Col(db.Diagnostic.Select(id), T, "Diagnostic_Script"));
            db.Diagnostic.Update(id, "Row totals", "SQL", "Site", "Table", false, "SELECT 1");
            // Diagnostics can be selected by description after the change.
            Assert.Equal(new[] { "SELECT 1" }, Col(db.Diagnostic.Select("Row totals"), T, "Diagnostic_Script"));
            Assert.Contains("Row totals", Col(db.Diagnostic.SelectAll(), T, "Diagnostic_Description"));
            Assert.Equal("", db.Diagnostic.Delete(id));
            Assert.Empty(Rows(db.Diagnostic.Select(id), T));
        }

        [Fact]
        public void Dimension()
        {
            IdAndName("DimensionDetails", "Dimension", db.Dimension.Update, db.Dimension.Select, db.Dimension.Select, db.Dimension.SelectAll, db.Dimension.Delete);
        }

        [Fact]
        public void Function()
        {
            IdAndName("FunctionDetails", "Function", db.Function.Update, db.Function.Select, db.Function.Select, db.Function.SelectAll, db.Function.Delete);
        }

        [Fact]
        public void Script()
        {
            const string T = "ScriptDetails";
            int id = Id(db.Script.Update(0, "Upgrade", "Step1", "First step", "2014", "CREATE TABLE t (a INT)", "1.0", 1), T, "Script_Id");
            Assert.Equal(new[] { "CREATE TABLE t (a INT)" }, Col(db.Script.Select(id), T, "Script_Content"));
            db.Script.Update(id, "Upgrade", "Step1", "First step", "2014", "DROP TABLE t", "1.1", 2);
            // Scripts are selected by name, by type and name, and by type alone, which returns the
            // changed release "1.1".
            Assert.Equal(new[] { "DROP TABLE t" }, Col(db.Script.Select("Step1"), T, "Script_Content"));
            Assert.Equal(new[] { id.ToString() }, Col(db.Script.Select("Upgrade", "Step1"), T, "Script_Id"));
            Assert.Equal(new[] { "1.1" }, Col(db.Script.SelectType("Upgrade"), T, "Script_SiteRelease"));
            Assert.Contains("Step1", Col(db.Script.SelectAll(), T, "Script_Name"));
            Assert.Equal("", db.Script.Delete(id));
            Assert.Empty(Rows(db.Script.Select(id), T));
        }

        [Fact]
        public void ServerWithItsStatus()
        {
            const string T = "ServerDetails";
            int id = Id(db.Server.Update(0, false, "olap1", 1, "8080", "8081", false, ""), T, "Server_Id");
            db.Server.Update(id, true, "olap2", 2, "8080", "8081", false, "");
            // SetServerStatus marks the server stopped with a reason. The row is then found among
            // all servers by its id.
            Assert.Equal("", db.Server.SetServerStatus(id, true, "Maintenance"));
            DataRow row = Rows(db.Server.SelectAll(), T).Single(r => Convert.ToInt32(r["Server_Id"]) == id);
            Assert.Equal("olap2", row["Server_MachineName"]);
            // The bit column comes back as a boxed bool, so it is compared with true.
            Assert.Equal(true, row["Server_Stopped"]);
            Assert.Equal("Maintenance", row["Server_StoppedReason"]);
            Assert.Equal("", db.Server.Delete(id));
            Assert.DoesNotContain(id.ToString(), Col(db.Server.SelectAll(), T, "Server_Id"));
        }

        [Fact]
        public void Settings()
        {
            const string T = "SettingsDetails";
            int id = Id(db.Settings.Update("ANN", "Grid", "Width", "100"), T, "Setting_Id");
            // Settings.Update takes no id: the same user, section and name update the existing row
            // and return its id.
            Assert.Equal(id, Id(db.Settings.Update("ANN", "Grid", "Width", "120"), T, "Setting_Id"));
            Assert.Equal(new[] { "120" }, Col(db.Settings.Select(id), T, "Setting_Value"));
            db.Settings.Update("ANN", "Form", "Top", "5");
            Assert.Equal(new[] { "Width" }, Col(db.Settings.Select("ANN", "Grid"), T, "Setting_Name"));
            // A select by user alone returns both settings in the order they were added.
            Assert.Equal(new[] { "Width", "Top" }, Col(db.Settings.Select("ANN"), T, "Setting_Name"));
            Assert.Contains("ANN", Col(db.Settings.SelectAll(), T, "User_Code"));
            Assert.Equal("", db.Settings.Delete(id));
            Assert.Equal(new[] { "Top" }, Col(db.Settings.Select("ANN"), T, "Setting_Name"));
            // Deleting by user code removes every remaining setting of that user.
            Assert.Equal("", db.Settings.Delete("ANN"));
            Assert.Empty(Rows(db.Settings.Select("ANN"), T));
        }

        [Fact]
        public void SiteWithItsStatusVersionCompaniesAndUsers()
        {
            const string T = "SiteDetails";
            int site = Id(db.Site.Update(0, 33, "Head office", false, "", "sql1", false, "sa", "pw", "Latin1_General_CI_AS",
                "Site", "Staging", "Subject", "olap1", 12, "Cubes", "ssis1", "1.0"), T, "Site_Id");
            db.Site.Update(site, 33, "Main office", false, "", "sql1", false, "sa", "pw", "Latin1_General_CI_AS",
                "Site", "Staging", "Subject", "olap1", 12, "Cubes", "ssis1", "1.0");
            Assert.Equal(new[] { site.ToString() }, Col(db.Site.Select("Main office"), T, "Site_Id"));
            // 33 is the second Update argument, and SelectAll(33) filters on it.
            Assert.Equal(new[] { "Main office" }, Col(db.Site.SelectAll(33), T, "Site_Description"));
            Assert.Contains("Main office", Col(db.Site.SelectAll(), T, "Site_Description"));
            Assert.Equal("", db.Site.SetSiteStatus(site, true, "Upgrading"));
            Assert.Equal("", db.Site.SetSiteVersion(site, "1.2"));
            DataRow row = Rows(db.Site.Select(site), T).Single();
            Assert.Equal(true, row["Site_Locked"]);
            Assert.Equal("Upgrading", row["Site_LockedReason"]);
            Assert.Equal("1.2", row["Site_Version"]);

            // Ids 5, 6, 5 store 5 and 6. Delete with a list removes only the listed companies, and
            // without one removes all of the site's companies.
            Assert.Equal("", db.Site.Company.Update(site, new[] { 5, 6, 5 }));
            Assert.Equal(new[] { "5", "6" }, Col(db.Site.Company.SelectBySite(site), "SiteCompanyDetails", "Company_Id"));
            Assert.Equal(new[] { site.ToString() }, Col(db.Site.Company.SelectByCompany(6), "SiteCompanyDetails", "Site_Id"));
            Assert.Equal("", db.Site.Company.Delete(site, new[] { 5 }));
            Assert.Equal(new[] { "6" }, Col(db.Site.Company.SelectBySite(site), "SiteCompanyDetails", "Company_Id"));
            Assert.Equal("", db.Site.Company.Delete(site));
            Assert.Empty(Rows(db.Site.Company.SelectBySite(site), "SiteCompanyDetails"));

            // User links follow the same rules: Delete with ids removes only those, and without
            // ids removes every link.
            Assert.Equal("", db.Site.User.Update(site, new[] { 3, 4 }));
            Assert.Equal(new[] { site.ToString() }, Col(db.Site.User.SelectByUser(4), "SiteUserDetails", "Site_Id"));
            Assert.Equal("", db.Site.User.Delete(site, new[] { 3 }));
            Assert.Equal(new[] { "4" }, Col(db.Site.User.SelectBySite(site), "SiteUserDetails", "User_Id"));
            Assert.Equal("", db.Site.User.Delete(site));
            Assert.Empty(Rows(db.Site.User.SelectBySite(site), "SiteUserDetails"));

            Assert.Equal("", db.Site.Delete(site));
            Assert.Empty(Rows(db.Site.Select(site), T));
        }

        [Fact]
        public void SiteVersion()
        {
            const string T = "SiteVersionDetails";
            int older = Id(db.SiteVersion.Update(0, new DateTime(2014, 1, 1), "7.9"), T, "SiteVersion_Id");
            int newer = Id(db.SiteVersion.Update(0, new DateTime(2014, 2, 1), "7.10"), T, "SiteVersion_Id");
            // "7.10" comes back as the maximum although "7.9" sorts higher as plain text, so
            // SelectMax does not compare versions as strings.
            Assert.Equal(new[] { "7.10" }, Col(db.SiteVersion.SelectMax(), T, "SiteVersion_Version"));
            db.SiteVersion.Update(older, new DateTime(2014, 3, 1), "7.9");
            Assert.Equal(new DateTime(2014, 3, 1), Rows(db.SiteVersion.Select(older), T).Single()["SiteVersion_Date"]);
            Assert.Equal(new[] { newer.ToString() }, Col(db.SiteVersion.Select("7.10"), T, "SiteVersion_Id"));
            Assert.Contains("7.9", Col(db.SiteVersion.SelectAll(), T, "SiteVersion_Version"));
            Assert.Equal("", db.SiteVersion.Delete(newer));
            // With "7.10" deleted, the only version left is the maximum.
            Assert.Equal(new[] { "7.9" }, Col(db.SiteVersion.SelectMax(), T, "SiteVersion_Version"));
            Assert.Equal("", db.SiteVersion.Delete(older));
            Assert.Empty(Rows(db.SiteVersion.Select(older), T));
        }

        [Fact]
        public void SourceFilter()
        {
            const string T = "SourceFilterDetails";
            // -1 adds a new filter. The change call returns the changed row, so its value is read
            // from that result.
            int id = Id(db.SourceFilter.Update(-1, 2, 3, "Customer", "North"), T, "Filter_Id");
            Assert.Equal(new[] { "South" }, Col(db.SourceFilter.Update(id, 2, 3, "Customer", "South"), T, "Filter_Value"));
        }

        [Fact]
        public void Table()
        {
            IdAndName("TableDetails", "Table", db.Table.Update, db.Table.Select, db.Table.Select, db.Table.SelectAll, db.Table.Delete);
        }

        [Fact]
        public void TemplateWithItsDefinitions()
        {
            const string T = "TemplateDetails", D = "TemplateDefinitionsDetails";
            int template = Id(db.Template.Update(0, "Sales", "Sales cube", 1), T, "Template_Id");
            db.Template.Update(template, "Sales", "Sales by month", 0);
            Assert.Equal(new[] { "Sales by month" }, Col(db.Template.Select(template), T, "Template_Target"));
            Assert.Contains("Sales", Col(db.Template.SelectAll(), T, "Template_Name"));

            int first = Id(db.Template.Definitions.Update(0, template, "Amount", "SELECT 1"), D, "TemplateDefinitions_Id");
            int second = Id(db.Template.Definitions.Update(0, template, "Count", "SELECT 2"), D, "TemplateDefinitions_Id");
            db.Template.Definitions.Update(first, template, "Amount", "SELECT 3");
            // Definitions come back in insert order, the first one carrying its changed statement.
            Assert.Equal(new[] { "SELECT 3", "SELECT 2" }, Col(db.Template.Definitions.SelectAll(template), D, "Template_OlapStatement"));
            Assert.Equal("", db.Template.Definitions.Delete(first));
            Assert.Equal(new[] { second.ToString() }, Col(db.Template.Definitions.SelectAll(template), D, "TemplateDefinitions_Id"));
            // This definition is added so the template delete has a definition to remove with it.
            db.Template.Definitions.Update(0, template, "Average", "SELECT 4");

            Assert.Equal("", db.Template.Delete(template));
            Assert.Empty(Rows(db.Template.Select(template), T));
            // Deleting the template also removed its definitions.
            Assert.Empty(Rows(db.Template.Definitions.SelectAll(template), D));
            int other = Id(db.Template.Update(0, "Stock", "Stock cube", 1), T, "Template_Id");
            db.Template.Definitions.Update(0, other, "Units", "SELECT 5");
            // DeleteByTemplate removes every definition of the template but keeps the template,
            // which is deleted next.
            Assert.Equal("", db.Template.Definitions.DeleteByTemplate(other));
            Assert.Empty(Rows(db.Template.Definitions.SelectAll(other), D));
            db.Template.Delete(other);
        }

        [Fact]
        public void UserWithItsBookCubeAndTemplateLinks()
        {
            const string T = "OperatorDetails";
            int user = Id(db.User.Update(0, "ann", false, false, false, true, true, true, true, true, true, 1, 1, ""), T, "User_Id");
            db.User.Update(user, "ann", true, false, false, true, true, false, false, false, true, 1, 1, "Left");
            Assert.Equal(new[] { "Left" }, Col(db.User.Select("ann"), T, "User_LockedReason"));
            Assert.Contains("ann", Col(db.User.SelectAll(), T, "User_Code"));
            // UpdateLoggedIn sets the logged-in flag and the current site, here 2.
            Assert.Equal("", db.User.UpdateLoggedIn(user, true, 2));
            DataRow row = Rows(db.User.Select(user), T).Single();
            Assert.Equal(true, row["User_LoggedIn"]);
            Assert.Equal(2, Convert.ToInt32(row["User_CurrentSite"]));

            // Book links: one by its own call, then the grid read back and changed.
            db.User.Book.Update(2, user, 10, true);
            // The rows' own DataTable is edited and passed back whole to the Update(DataTable)
            // overload.
            DataTable books = Rows(db.User.Book.SelectByUser(user), "UserBookDetails")[0].Table;
            books.Rows[0]["Enabled"] = false;
            Assert.Equal("", db.User.Book.Update(books));
            Assert.Equal(new[] { "False" }, Col(db.User.Book.SelectBySite(2), "UserBookDetails", "Enabled"));
            // Each delete path below is checked the same way, after re-adding a link first: by
            // link id, by user, by site and by book.
            Func<DataRow[]> userBooks = () => Rows(db.User.Book.SelectAll(), "UserBookDetails");
            Assert.Equal("", db.User.Book.Delete(Convert.ToInt32(books.Rows[0]["UserBook_Id"])));
            Assert.Empty(userBooks());
            db.User.Book.Update(2, user, 10, true);
            Assert.Equal("", db.User.Book.DeleteByUser(user));
            Assert.Empty(userBooks());
            db.User.Book.Update(2, user, 11, true);
            Assert.Equal("", db.User.Book.DeleteBySite(2));
            Assert.Empty(userBooks());
            db.User.Book.Update(2, user, 12, true);
            Assert.Equal("", db.User.Book.DeleteByBook(12));
            Assert.Empty(userBooks());

            // Cube and template links through the grid.
            DataTable grid = new DataTable();
            // Columns added without a type hold strings. The shared Item_Id column serves as cube
            // id for Cube.Update and as template id for Template.Update.
            foreach (string column in new[] { "User_Id", "Site_Id", "Item_Id", "Enabled" }) grid.Columns.Add(column);
            grid.Rows.Add(user, 2, 20, true);
            grid.Rows.Add(user, 2, 21, false);
            Assert.Equal("", db.User.Cube.Update(grid));
            Assert.Equal("", db.User.Template.Update(grid));
            Assert.Equal(new[] { "True", "False" }, Col(db.User.Cube.SelectByUser(user), "UserCubeDetails", "Enabled"));
            Assert.Equal(new[] { "20", "21" }, Col(db.User.Template.SelectBySite(2), "UserTemplateDetails", "Template_Id"));
            // The second update changes the existing link rather than adding one, so site 2 still
            // shows two rows, now both True.
            grid.Rows[1]["Enabled"] = true;
            db.User.Cube.Update(grid);
            Assert.Equal(new[] { "True", "True" }, Col(db.User.Cube.SelectBySite(2), "UserCubeDetails", "Enabled"));
            // The first cube link is the one for cube 20, which leaves 21.
            int cubeLink = Convert.ToInt32(Rows(db.User.Cube.SelectAll(), "UserCubeDetails")[0]["UserCube_Id"]);
            Assert.Equal("", db.User.Cube.Delete(cubeLink, user, 2));
            Assert.Equal(new[] { "21" }, Col(db.User.Cube.SelectByUser(user), "UserCubeDetails", "Cube_Id"));
            // The second template link is the one for template 21, which leaves 20.
            int templateLink = Convert.ToInt32(Rows(db.User.Template.SelectByUser(user), "UserTemplateDetails")[1]["UserTemplate_Id"]);
            Assert.Equal("", db.User.Template.Delete(templateLink, user, 2));
            Assert.Equal(new[] { "20" }, Col(db.User.Template.SelectAll(), "UserTemplateDetails", "Template_Id"));
        }

        [Fact]
        public void Variables()
        {
            const string T = "VariableDetails";
            int id = Id(db.Variables.Update(0, "Year", "Current year", "2014"), T, "Variable_Id");
            db.Variables.Update(id, "Year", "Current year", "2015");
            Assert.Equal(new[] { "2015" }, Col(db.Variables.Select(id), T, "Variable_Value"));
            Assert.Contains("Year", Col(db.Variables.SelectAll(), T, "Variable_Name"));
            Assert.Equal("", db.Variables.Delete(id));
            Assert.Empty(Rows(db.Variables.Select(id), T));
            db.Variables.Update(0, "Month", "Current month", "1");
            // Variables can be deleted by name as well as by id.
            Assert.Equal("", db.Variables.Delete("Month"));
            Assert.DoesNotContain("Month", Col(db.Variables.SelectAll(), T, "Variable_Name"));
        }

        [Fact]
        public void View()
        {
            IdAndName("ViewDetails", "View", db.View.Update, db.View.Select, db.View.Select, db.View.SelectAll, db.View.Delete);
        }

        [Fact]
        public void EnableLoggingWritesTheCallsToTheLog()
        {
            // LogFileName is static and shared by other tests, so it is saved here and restored in
            // finally.
            string saved = LogClass.LogFileName, log = Path.Combine(Path.GetTempPath(), "masterdb-" + Guid.NewGuid().ToString("N") + ".log");
            LogClass.LogFileName = log;
            try
            {
                db.EnableLogging = true;
                // While logging is on, this call writes a "MasterDb.CompanyClass.SelectAll" entry.
                db.Company.SelectAll();
                // With logging on, a null password (Windows authentication, no book password) is still saved.
                Assert.Equal("", db.Company.Delete(Id(db.Company.Update(0, "NTSEC", "Windows", "sql1", true, "", null, "Db", true, false, "1.0"), "CompanyDetails", "Company_Id")));
                Assert.Equal("", db.Book.DeleteByBook(Id(db.Book.Update(25, 0, "Open book", "Ann", "ANN", false, null), "BookDetails", "Book_Id")));
                db.EnableLogging = false;
                // With logging off again, this cube call must leave no "CubeClass" entry in the
                // log.
                db.Cube.SelectAll();
                string text = File.ReadAllText(log);
                Assert.Contains("MasterDb.CompanyClass.SelectAll", text);
                Assert.DoesNotContain("CubeClass", text);
            }
            finally
            {
                // Logging is switched off and the log name restored even when an assertion fails,
                // so later tests do not write to the deleted file.
                db.EnableLogging = false;
                LogClass.LogFileName = saved;
                File.Delete(log);
            }
        }
    }
}
