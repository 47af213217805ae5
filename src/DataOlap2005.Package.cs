/*
 * Builds an SSIS package that copies one company's rows of a site table into a stage table, and
 * saves it in msdb on the SSIS server. CreatePackage works out the package path and the login,
 * keeps or removes an existing package, creates any missing folders, and then assembles the
 * package. AddConnection and AddSqlTask supply the connections and the two tasks; a precedence
 * constraint runs the delete before the load. Any exception is logged and returned as Helper's
 * error string rather than thrown.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using BELMEVEL.Analytics.BusinessObjects;
using BELMEVEL.Analytics.Logging;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;

namespace BELMEVEL.Analytics.Olap2005
{
    public partial class DataOlap2005
    {
        /// <summary>
        /// Builds the SSIS package Stage_SourceTable and saves it on ssisServer (msdb) in the folder
        /// \BELMEVEL Analytics\siteDescription\CompanyDescription, making missing folders. The package has OLE DB
        /// connections to the three databases, the site and company values as variables, and two Execute SQL tasks
        /// on the BELMEVEL database: one deletes this site's and company's rows of Stage_SourceTable, the next loads
        /// Columns of SourceTable (in the site database) whose keyString column holds CompanyCode. A package that
        /// exists stays unless ReCreatePackage. ssisServer is signed in to with the SQL login of MasterDbConn
        /// (none: Windows authentication). Returns string.Empty or the error string.
        /// </summary>
        public string CreatePackage(string MasterDbConn, string BELMEVELDbConn, string SiteDbConn, string SourceTable, int SiteId, string siteDescription, int MasterCompanyId, int CompanyId, string CompanyCode, string CompanyDescription, string sqlServer, string ssisServer, bool ReCreatePackage, bool RunAsTransaction, string keyString, string Columns)
        {
            DateTime start = DateTime.Now; const string methodName = "CreatePackage";
            if (_logRequired) { start = LogClass.WriteMethodStart(_className, methodName, SourceTable, SiteId, siteDescription, MasterCompanyId, CompanyId, CompanyCode, CompanyDescription, sqlServer, ssisServer, ReCreatePackage, RunAsTransaction, keyString, Columns); }
            try
            {
                string packageName = "Stage_" + SourceTable;
                string[] folders = { "BELMEVEL Analytics", siteDescription.Trim(), CompanyDescription.Trim() };
                // Folder names are trimmed, so SourceTable "Orders", site "North " and company "
                // Acme" give \BELMEVEL Analytics\North\Acme\Stage_Orders.
                string packagePath = @"\" + string.Join(@"\", folders) + @"\" + packageName;
                DbConnectionStringBuilder login = new DbConnectionStringBuilder { ConnectionString = MasterDbConn };
                // Keys that are missing from MasterDbConn leave user and password null, and these
                // nulls are passed to every msdb call below.
                string user = login.ContainsKey("User Id") ? (string)login["User Id"] : null;
                string password = login.ContainsKey("Password") ? (string)login["Password"] : null;

                Application application = new Application();
                if (application.ExistsOnSqlServer(packagePath, ssisServer, user, password))
                {
                    // This early return still runs finally, so the end entry is logged.
                    if (!ReCreatePackage) { return string.Empty; }
                    application.RemoveFromSqlServer(packagePath, ssisServer, user, password);
                }
                string parent = @"\";
                foreach (string folder in folders)
                {
                    // TrimEnd keeps the root from doubling: the parent "\" gives "\BELMEVEL
                    // Analytics", and that parent then gives "\BELMEVEL Analytics\North".
                    string path = parent.TrimEnd('\\') + @"\" + folder;
                    // CreateFolderOnSqlServer takes the parent and the new name separately, so
                    // parent must advance after each folder.
                    if (!application.FolderExistsOnSqlServer(path, ssisServer, user, password)) { application.CreateFolderOnSqlServer(parent, folder, ssisServer, user, password); }
                    parent = path;
                }

                Package package = new Package { Name = packageName, TransactionOption = RunAsTransaction ? DTSTransactionOption.Required : DTSTransactionOption.Supported };
                AddConnection(package, "MasterDb", MasterDbConn);
                // The SQL tasks select their connection by this returned name.
                string belmevelDb = AddConnection(package, "BELMEVELDb", BELMEVELDbConn);
                AddConnection(package, "SiteDb", SiteDbConn);
                // The variables are read-only and in the User namespace, and the type of each
                // value decides its parameter type in AddSqlTask.
                Variable siteId = package.Variables.Add("SiteId", true, "User", SiteId);
                Variable companyId = package.Variables.Add("CompanyId", true, "User", CompanyId);
                Variable companyCode = package.Variables.Add("CompanyCode", true, "User", CompanyCode);

                DbConnectionStringBuilder site = new DbConnectionStringBuilder { ConnectionString = SiteDbConn };
                // If the site connection string has neither key, this lookup throws and the catch
                // returns the error string.
                string siteDb = (string)(site.ContainsKey("Initial Catalog") ? site["Initial Catalog"] : site["Database"]);
                string stage = "dbo.[" + packageName + "]";
                // Clearing this site's and company's rows first means that running the package
                // again does not duplicate them.
                Executable delete = AddSqlTask(package, "Delete " + packageName, belmevelDb,
                    "DELETE FROM " + stage + " WHERE SiteId = ? AND CompanyId = ?", siteId, companyId);
                // Columns is inserted verbatim into both lists: with "Amount, Qty" the statement
                // reads (SiteId, CompanyId, Amount, Qty) SELECT ?, ?, Amount, Qty. The three
                // markers take SiteId, CompanyId and CompanyCode, in that order.
                Executable load = AddSqlTask(package, "Load " + packageName, belmevelDb,
                    "INSERT INTO " + stage + " (SiteId, CompanyId, " + Columns + ") SELECT ?, ?, " + Columns + " FROM [" + siteDb + "].dbo.[" + SourceTable + "] WHERE " + keyString + " = ?",
                    siteId, companyId, companyCode);
                package.PrecedenceConstraints.Add(delete, load);

                // The null argument means no events are reported while saving.
                application.SaveToSqlServerAs(package, null, packagePath, ssisServer, user, password);
                return string.Empty;
            }
            catch (Exception ex)
            {
                if (_logRequired) { LogClass.WriteMethodException(_className, methodName, ex.Message, start); }
                // The log entry above holds only the message, but the returned string also carries
                // the stack trace.
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (_logRequired) { LogClass.WriteMethodEnd(_className, methodName, start); }
            }
        }

        private static string AddConnection(Package package, string name, string connectionString)
        {
            ConnectionManager connection = package.Connections.Add("OLEDB");
            connection.Name = name;
            connection.ConnectionString = connectionString;
            return connection.Name;
        }

        // An Execute SQL task on the connection whose ? markers are bound, in order, to the variables.
        private static Executable AddSqlTask(Package package, string name, string connection, string sql, params Variable[] variables)
        {
            // The STOCK:SQLTask moniker creates an Execute SQL task inside a TaskHost, whose
            // Properties set the task's settings.
            TaskHost task = (TaskHost)package.Executables.Add("STOCK:SQLTask");
            task.Name = name;
            task.Properties["Connection"].SetValue(task, connection);
            task.Properties["SqlStatementSource"].SetValue(task, sql);
            for (int i = 0; i < variables.Length; i++)
            {
                IDTSParameterBinding binding = ((ExecuteSQLTask)task.InnerObject).ParameterBindings.Add();
                // Names "0", "1", "2" bind the positional ? markers in order, as OLE DB
                // connections expect.
                binding.ParameterName = i.ToString();
                binding.DtsVariableName = variables[i].QualifiedName;
                binding.ParameterDirection = ParameterDirections.Input;
                // Only string values are bound as VarWChar; every other value, here the two ids,
                // is bound as Integer.
                binding.DataType = (int)(variables[i].Value is string ? OleDbType.VarWChar : OleDbType.Integer);
            }
            return task;
        }
    }
}
