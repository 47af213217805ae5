/*
 * Exposes service operations a client uses to inspect and change SQL Server databases, Analysis
 * Services databases, packages, jobs and schedules, plus a few file operations in the temp folder.
 * Most operations share one pattern: write a start entry through the static LogClass, delegate the
 * work to the static Helper or to a version-specific OLAP object, turn any exception into a
 * returned error string or DataSet, and write an end entry in finally. OLAP operations first call
 * DiscoverOlapServerVersion and switch on its major number. Shared state is held in static flags
 * on LogClass and Helper and in two conversion counters that ConvertSiteSQL sets.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;

using System.Data.Common;
using System.Data.SqlClient;
using System.ServiceModel;
using BELMEVEL.Analytics.Logging;


namespace BELMEVEL.Analytics.BusinessObjects
{
    /// <summary>
    /// Failures are reported to the client as return values, not exceptions. String operations
    /// return Helper.ErrorString text and DataSet operations return Helper.ErrorDataSet.
    /// GetDatabaseId and CreatePackage are the two exceptions: they log and then rethrow. Callers
    /// must therefore inspect the returned text or DataSet to tell success from failure.
    /// </summary>
    public sealed class UtilitiesClass :  BELMEVEL.Analytics.Interfaces.iUtilities
    {

        #region Private Declarations
        /// <summary>
        /// Label passed as the class-name argument to every LogClass call in this class, so all log
        /// entries from these operations carry the same class label.
        /// </summary>
        private string ClassName = "BELMEVEL.Analytics.BusinessObjects.DataUtilities";
        /// <summary>
        /// Number of GO lines ConvertSiteSQL has reached in the current conversion, including lines
        /// that close an empty batch. It is reset to 0 when each conversion starts and is read back
        /// by ConvertSiteCount.
        /// </summary>
        private int _ConvertSiteCount = 0;
        /// <summary>
        /// Number of matches Helper.GoLine finds in the whole conversion script, set once at the
        /// start of ConvertSiteSQL and read by ConvertSiteMax. Paired with the count it gives
        /// progress, for example 12 processed out of 40.
        /// </summary>
        private int _ConvertSiteMax = 0;
        #endregion

        // constructor
        public UtilitiesClass()
        {

            // Creating an instance turns off Helper's static script-saving flag and clears its
            // file name. Script saving therefore stays off until SaveSqlScripts(true) is called
            // again, and that call then picks a new timestamped file name.
            Helper.SaveSqlScripts = false;
            Helper.SaveScriptFileName = string.Empty;
        }

        #region Start/Stop
        /// <summary>
        /// This attribute is repeated on every operation. It releases the service instance after
        /// each call. Where TransactionScopeRequired is true, the body runs inside a transaction
        /// scope that completes automatically if the method returns without an unhandled exception.
        /// Because the catch blocks turn exceptions into return values, a failed operation still
        /// returns normally.
        /// </summary>
        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String EnableLogging(bool value)
        {
            // start is used only to time the exception entry, since this method writes no start or
            // end log entry of its own.
            DateTime start = DateTime.Now; const string methodName = "EnableLogging";
            try
            {
                // ServerLogRequired is static on LogClass, so this switches logging on or off for
                // every operation in the process, not just for this instance.
                LogClass.ServerLogRequired = value;
                if (LogClass.ServerLogRequired)
                {
                    // The log file name is chosen only once. Turning logging off and on again
                    // reuses the existing non-empty LogFileName rather than starting a new file.
                    if (string.IsNullOrEmpty(LogClass.LogFileName))
                    {
                        // Both the log file and the script file go into a BELMEVELAnalytics
                        // subfolder of the temp path, which is created on first use.
                        // Directory.CreateDirectory would also succeed on an existing folder, so
                        // the Exists test only avoids a redundant call.
                        string TempPath = Path.Combine(Path.GetTempPath(), "BELMEVELAnalytics");
                        if (!Directory.Exists(TempPath)) { Directory.CreateDirectory(TempPath); }
                        // The timestamp uses hyphens in the time part, so hour 14, minute 5,
                        // second 9 becomes 14-05-09. A colon cannot appear in a Windows file name.
                        LogClass.LogFileName = Path.Combine(TempPath, "Server log file " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".log");
                    }
                }

                return string.Empty;
            }
            catch (Exception exc)
            {
                // Logging of this method's own failure depends on the flag that was just assigned,
                // so a failure while enabling is logged but a failure while disabling is not.
                if (LogClass.ServerLogRequired)
                {
                    LogClass.WriteMethodException(ClassName, methodName, exc.Message, start);
                }

                return Helper.ErrorString(exc.Message, exc.StackTrace);
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String SaveSqlScripts(bool value)
        {
            DateTime start = DateTime.Now; const string methodName = "SaveSqlScripts";
            try
            {
                // Sets Helper's static flag. CreateSqlDatabase, RunSqlScript and RunSqlTransScript
                // each test it before executing and, when it is true, write their script through
                // Helper.SaveSqlScriptToDisk.
                Helper.SaveSqlScripts = value;
                if (Helper.SaveSqlScripts)
                {
                    // Same one-time naming rule as the log file: a non-empty SaveScriptFileName is
                    // kept when saving is turned off and on. Only the constructor clears it.
                    if (string.IsNullOrEmpty(Helper.SaveScriptFileName))
                    {
                        string TempPath = Path.Combine(Path.GetTempPath(), "BELMEVELAnalytics");
                        if (!Directory.Exists(TempPath)) { Directory.CreateDirectory(TempPath); }
                        Helper.SaveScriptFileName = Path.Combine(TempPath, "SQL Script file " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".txt");
                    }
                }

                return string.Empty;
            }
            catch (Exception exc)
            {
                if (LogClass.ServerLogRequired)
                {
                    LogClass.WriteMethodException(ClassName, methodName, exc.Message, start);
                }

                return Helper.ErrorString(exc.Message, exc.StackTrace);
            }
        }
        #endregion

        #region Check Connection

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public bool CheckConnection()
        {
            // Performs no work. Getting true back shows only that the service endpoint was reached
            // and answered; it does not test any database connection.
            return true;
        }
        #endregion

        #region Get SQL Servers
        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetNtServers()
        {
            DateTime start = DateTime.Now; const string methodName = "GetNtServers";
            // start holds DateTime.Now first, so the exception and end entries always have a
            // value. When logging is on, it is replaced by the time WriteMethodStart returns.
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName); }

            try
            {
                DataSet OutputDataSet = new DataSet();
                // One Table1 with a single Name column, the same shape GetSQLServers returns, so a
                // client can display either list the same way.
                DataTable OutputTable = OutputDataSet.Tables.Add("Table1");
                OutputTable.Columns.Add("Name");
                ServerEnumerator Enumerator = new ServerEnumerator();
                // Only machines that announce the server type are requested. Each returned entry
                // is an object that is turned into its display name with ToString.
                ArrayList ServerNames = Enumerator.GetServerList(ServerEnumerator.SV_101_TYPES.SV_TYPE_SERVER);
                bool MachineListed = false;
                for (int index = 0; index < ServerNames.Count; index++)
                {
                    OutputTable.Rows.Add(new string[] { ServerNames[index].ToString() });
                    // After the first match the comparison is skipped for the remaining entries,
                    // but every entry is still added as a row.
                    if (!MachineListed)
                    {
                        // Only the listed name is upper-cased; Environment.MachineName is compared
                        // as returned, with a case-sensitive compare.
                        MachineListed = string.Compare(ServerNames[index].ToString().ToUpper(), Environment.MachineName) == 0;
                    }
                }
                // When the enumeration did not list this machine, its name is appended last, so a
                // successful result always holds at least one row. For example, a list of SRV1 and
                // SRV2 on machine HOST gives SRV1, SRV2, HOST.
                if (!MachineListed)
                {
                    OutputDataSet.Tables[0].Rows.Add(new string[] { Environment.MachineName });
                }

                return OutputDataSet;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                // On failure the client receives Helper.ErrorDataSet, which carries the message
                // and stack trace, in place of the server list.
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                // The end entry is written on both the success and the failure path.
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        // Copy the Content of the BCP Files to the Temp Folder
        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public string CopyBCPFilesToTemp(string FileName, byte[] Content)
        {
            DateTime start = DateTime.Now; const string methodName = "CopyBCPFilesToTemp";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, FileName); }

            // The stream variable is declared outside the try so that the finally block can still
            // close the file when writing fails part-way.
            FileStream FileOpened = null;
            string TempPath = string.Empty;

            try
            {
                // Only the empty string is rejected here. A null name fails later inside
                // CombineWithinFolder, and a null Content fails on Length; the catch returns both
                // as error text.
                if (FileName == string.Empty) { throw new Exception("File name not provided"); }
                if (Content.Length == 0) { throw new Exception("Content not provided"); }

                // CombineWithinFolder throws when the name resolves outside the temp folder. A
                // name such as ..\x.bcp therefore comes back as an error string rather than a
                // path.
                string FilePath = CombineWithinFolder(Path.GetTempPath(), FileName);

                // File.Create replaces any file already at that path, so sending the same name
                // twice keeps only the second content.
                FileOpened = File.Create(FilePath);
                BinaryWriter writer = new BinaryWriter(FileOpened);
                writer.Write(Content);
                writer.Flush();
                writer.Close();

                // On success the full path inside the temp folder is returned. The catch stores
                // error text in this same variable, so the caller has to tell a path from an error
                // message.
                TempPath = FilePath;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                TempPath = Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (FileOpened != null)
                {
                    FileOpened.Close();
                    FileOpened.Dispose();
                }

                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }

            // The single exit point comes after the finally block, so the file is already closed
            // when the path or error is returned.
            return TempPath;
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public string DeleteFile(string FileName)
        {
            DateTime start = DateTime.Now; const string methodName = "DeleteFile";

            string ReturnString = string.Empty;

            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, FileName); }

            try
            {
                // Empty names are rejected before the path is resolved. Deleting a file that does
                // not exist is not treated as an error and still returns the empty string.
                if (FileName == string.Empty) { throw new Exception("File name not provided"); }

                // Uses the same temp-folder confinement as CopyBCPFilesToTemp, so only files
                // inside the temp folder can be removed through this call.
                string FilePath = CombineWithinFolder(Path.GetTempPath(), FileName);
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }

                ReturnString = string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                ReturnString = Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }

            return ReturnString;
        }

        #endregion

        #region Convert Site
        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public int ConvertSiteMax()
        {
            DateTime start = DateTime.Now; const string methodName = "ConvertSiteMax";

            int ReturnInt = 0;

            try
            {
                // Returns the value ConvertSiteSQL last stored in this instance. Before any
                // conversion has run, this is 0.
                ReturnInt = _ConvertSiteMax;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
            }

            return ReturnInt;
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public int ConvertSiteCount()
        {
            DateTime start = DateTime.Now; const string methodName = "ConvertSiteMax";

            int ReturnInt = 0;

            try
            {
                // ConvertSiteSQL advances this counter once for each GO line it passes. A client
                // polls it together with ConvertSiteMax to show how far a conversion has got.
                ReturnInt = _ConvertSiteCount;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
            }

            return ReturnInt;
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String CheckValidSqlDatabase(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName)
        {
            SqlConnection TempConn = null;
            DateTime start = DateTime.Now; const string methodName = "CheckValidSqlDatabase";
            // Passwords are logged only as asterisks of the same length, so a 6-character password
            // appears as ******. Every operation that takes credentials masks them the same way.
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*'), DatabaseName); }

            try
            {
                // The answer is the text "true" or "false". It travels in the same string slot as
                // error text, so the caller must compare it exactly.
                string strReturnValue = "false";
                // No database is named on the connection. The query addresses master explicitly,
                // so it works whatever database the login opens by default.
                using (TempConn = Helper.GetConnection(ServerName, UseNTSecurity, LoginId, Password, string.Empty))
                {
                    TempConn.Open();

                    SqlCommand Command = new SqlCommand();
                    Command.Connection = TempConn;
                    Command.CommandTimeout = 300;
                    // The database name is sent as a parameter rather than pasted into the SQL
                    // text, so a name containing a quote is matched literally.
                    Command.CommandText = "select count(name) from master..sysdatabases where name=@DatabaseName";
                    Command.Parameters.Clear();
                    // A null name is sent as DBNull. name = NULL matches no row, so the count is 0
                    // and the method returns "false".
                    Command.Parameters.AddWithValue("@DatabaseName", (object)DatabaseName ?? DBNull.Value);

                    SqlDataReader myReader = Command.ExecuteReader();
                    while (myReader.Read())
                    {
                        // count(name) yields a single int row. Any non-zero value means a database
                        // with that name exists, and reading stops.
                        if ((Int32)myReader[0] != 0)
                        {
                            strReturnValue = "true";
                            break;
                        }
                    }
                }
                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
                // TempConn is declared before the try so that the finally block can reach it
                // whichever path was taken.
                if (TempConn != null) { TempConn.Close(); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String CheckSqlDatabaseCollation(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String CollationName)
        {
            DateTime start = DateTime.Now; const string methodName = "CheckValidSqlDatabase";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*'), DatabaseName); }

            SqlConnection TempConn = null;
            try
            {
                string strReturnValue = "false";
                using (TempConn = Helper.GetConnection(ServerName, UseNTSecurity, LoginId, Password, string.Empty))
                {
                    TempConn.Open();

                    SqlCommand Command = new SqlCommand();
                    Command.Connection = TempConn;
                    Command.CommandTimeout = 300;
                    // sys.databases is used here because it has a collation_name column. A
                    // database that does not exist yields no row.
                    Command.CommandText = "SELECT collation_name from sys.databases WHERE name = @DatabaseName ";
                    Command.Parameters.Clear();
                    Command.Parameters.AddWithValue("@DatabaseName", (object)DatabaseName ?? DBNull.Value);
                    // ExecuteScalar returns null when there is no row and DBNull when the column
                    // is null. Convert.ToString turns both into "", so an empty result covers both
                    // a missing database and a missing collation.
                    strReturnValue = Convert.ToString(Command.ExecuteScalar());
                }
                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
                if (TempConn != null) { TempConn.Close(); }
            }
        }

        /// <summary>
        /// TransactionScopeRequired is false here, as it is on ConvertSiteSQL. SQL Server does not
        /// allow CREATE DATABASE inside a user transaction.
        /// </summary>
        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = false, AutoDisposeParameters = true)]
        public String CreateSqlDatabase(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String Collation)
        {
            DateTime start = DateTime.Now; const string methodName = "CreateSqlDatabase";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*'), DatabaseName, Collation); }

            try
            {
                // The name is bracketed with its ] doubled; a collation name is letters, digits and _ only.
                if (!System.Text.RegularExpressions.Regex.IsMatch(Collation, @"^\w+$")) { throw new Exception("Collation name is not valid"); }
                // For example, database a]b with collation Latin1_General_CI_AS produces the
                // statement: create database [a]]b] collate Latin1_General_CI_AS.
                string strScript = string.Format("create database [{0}] collate {1}", DatabaseName.Replace("]", "]]"), Collation);
                // The script is saved before it runs, so the saved file also contains statements
                // that go on to fail.
                if (Helper.SaveSqlScripts) { Helper.SaveSqlScriptToDisk(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, strScript, false); }

                // Connects with an empty database name, since the database being created cannot be
                // the connection's target yet.
                Helper.CallExecuteNonQuery(ServerName, UseNTSecurity, LoginId, Password, string.Empty, strScript);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetFunctions(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetFunctions";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                // Reads from the database named by DatabaseName and sorts by routine name. The
                // listing methods take DatabaseName as their second argument, but
                // Helper.CallFillDataSet takes it fifth, so the order is rearranged here.
                // ROUTINE_DEFINITION holds at most the first 4000 characters of a routine's text.
                DataSet ds = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, "Table1", "SELECT ROUTINE_NAME, ROUTINE_DEFINITION FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'FUNCTION' ORDER BY ROUTINE_NAME ASC");


                return ds;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetServerMajorVersion(String ServerName, Boolean UseNTSecurity, String LoginId, String Password)
        {
            SqlConnection TempConn = null;
            DateTime start = DateTime.Now; const string methodName = "GetServerMajorVersion";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                string strScalar = string.Empty;
                using (TempConn = Helper.GetConnection(ServerName, UseNTSecurity, LoginId, Password, string.Empty))
                {
                    TempConn.Open();

                    SqlCommand Command = new SqlCommand();
                    Command.Connection = TempConn;
                    Command.CommandTimeout = 300;
                    // The three SERVERPROPERTY values are joined with commas, so version v, level
                    // l and edition e give "v,l,e". The caller splits on commas to read them back.
                    Command.CommandText = "select serverproperty('productversion'), serverproperty('productlevel'),serverproperty('edition')";
                    Command.Parameters.Clear();

                    SqlDataReader myReader = Command.ExecuteReader();
                    while (myReader.Read())
                    {
                        // The query returns one row. Each pass overwrites strScalar, so with no
                        // row the result is the empty string.
                        strScalar = myReader[0].ToString()+","+ myReader[1].ToString()+ "," + myReader[2].ToString();
                    }
                }
                return strScalar;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
                if (TempConn != null) { TempConn.Close(); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetStoredProcedures(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetStoredProcedures";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                // Same query and table shape as GetFunctions, but filtered on ROUTINE_TYPE
                // 'PROCEDURE', with the same 4000-character limit on the definition column.
                DataSet ds = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, "Table1", "SELECT ROUTINE_NAME, ROUTINE_DEFINITION FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE' ORDER BY ROUTINE_NAME ASC");
                return ds;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetSqlDatabases(String ServerName, Boolean UseNTSecurity, String LoginId, String Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetSqlDatabases";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, UseNTSecurity, ServerName, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                // Lists every database on the server, system databases included, as a one-column
                // Table1. No database is named on the connection.
                DataSet Databases = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, string.Empty, "Table1", "select name from master..sysdatabases");
                return Databases;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetSqlServerCollation(String ServerName, Boolean UseNTSecurity, String LoginId, String Password)
        {
            SqlConnection TempConn = null;
            DateTime start = DateTime.Now; const string methodName = "GetSqlServerCollation";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                string strScalar = string.Empty;
                using (TempConn = Helper.GetConnection(ServerName, UseNTSecurity, LoginId, Password, string.Empty))
                {
                    TempConn.Open();

                    SqlCommand Command = new SqlCommand();
                    Command.Connection = TempConn;
                    Command.CommandTimeout = 300;
                    // Returns the server-level default collation, which can differ from the
                    // per-database value CheckSqlDatabaseCollation reads.
                    Command.CommandText = "select SERVERPROPERTY ('collation')";
                    Command.Parameters.Clear();

                    SqlDataReader myReader = Command.ExecuteReader();
                    while (myReader.Read())
                    {
                        // SERVERPROPERTY always yields exactly one row, so the single pass sets
                        // the result; a null property would give the empty string.
                        strScalar = myReader[0].ToString();
                    }
                }
                return strScalar;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
                if (TempConn != null) { TempConn.Close(); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetSqlServerCollations(String ServerName, Boolean UseNTSecurity, String LoginId, String Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetSqlServerCollations";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                // fn_helpcollations returns every collation the server supports, and all of its
                // columns are passed through unchanged in Table1.
                DataSet ds = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, string.Empty, "Table1", "select * from ::fn_helpcollations()");
                return ds;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetSQLServers()
        {
            DateTime start = DateTime.Now; const string methodName = "GetSQLServers";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName); }

            try
            {
                SqlServerLocator Locator = new SqlServerLocator();
                // GetServers may return null. The null check turns that into an empty Name table
                // rather than an error.
                string[] Servers = Locator.GetServers();
                DataSet OutputDataSet = new DataSet();
                DataTable OutputTable = OutputDataSet.Tables.Add("Table1");
                OutputTable.Columns.Add("Name");
                if (Servers != null)
                {
                    for (int index = 0; index < Servers.Length; index++)
                    {
                        OutputTable.Rows.Add(new string[] { Servers[index] });
                    }
                }

                return OutputDataSet;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetTables(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetTables";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                // Lists only base tables, sorted by name. Views are returned by GetViews instead.
                DataSet ds = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, "Table1", "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME ASC");
                return ds;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetViews(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetViews";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                // VIEW_DEFINITION is limited to the first 4000 characters of the view text, in the
                // same way as ROUTINE_DEFINITION.
                DataSet ds = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, "Table1", "SELECT TABLE_NAME, VIEW_DEFINITION FROM INFORMATION_SCHEMA.VIEWS ORDER BY TABLE_NAME ASC");
                return ds;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet CallFillDataSet(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password, string dsTableName, string SqlScript)
        {
            DateTime start = DateTime.Now; const string methodName = "GetViews";
            if (LogClass.ServerLogRequired)
            {
                start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*'), dsTableName);
            }

            try
            {
                // Runs caller-supplied SQL text unchanged and fills a table named by dsTableName.
                // The argument order is rearranged from this method's (server, database, security,
                // login, password) to Helper's (server, security, login, password, database).
                DataSet ds = Helper.CallFillDataSet(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, dsTableName, SqlScript);
                return ds;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetRecoveryMethod(String ServerName, String DatabaseName, Boolean UseNTSecurity, String LoginId, String Password)
        {
            DateTime start = DateTime.Now; const string methodName = "GetRecoveryMethod";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            try
            {
                string RecoveryMethod = string.Empty;
                // Connects without a database name and looks the target up in sys.databases. The
                // using block disposes the connection on both paths.
                using (SqlConnection TempConn = Helper.GetConnection(ServerName, UseNTSecurity, LoginId, Password, string.Empty))
                {
                    // The command is built before Open is called; only executing it needs the
                    // connection to be open.
                    SqlCommand Command = new SqlCommand("SELECT recovery_model_desc FROM sys.databases WHERE name = @DatabaseName", TempConn);
                    Command.Parameters.AddWithValue("@DatabaseName", (object)DatabaseName ?? DBNull.Value);
                    TempConn.Open();
                    // A missing database makes ExecuteScalar return null, which becomes "".
                    // Otherwise the value is one of the recovery model names: FULL, SIMPLE or
                    // BULK_LOGGED.
                    RecoveryMethod = Convert.ToString(Command.ExecuteScalar());
                }
                return RecoveryMethod;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String RunSqlScript(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String Script, Boolean SplitScript)
        {
            DateTime start = DateTime.Now; const string methodName = "GetSQLServers";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*'), DatabaseName, SplitScript); }

            try
            {

                // The whole script is saved before any part of it runs. The SplitScript flag is
                // passed along with it.
                if (Helper.SaveSqlScripts) { Helper.SaveSqlScriptToDisk(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, Script, SplitScript); }

                // GO is a batch separator that client tools understand; it is not a T-SQL
                // statement. A script containing GO lines therefore has to be run with SplitScript
                // set to true.
                if (SplitScript)
                {
                    // Split on the lines that hold only GO, in any case; pieces of whitespace only are skipped.
                    string[] SplitStrings = Helper.GoLine.Split(Script);
                    for (int Index = 0; Index < SplitStrings.Length; Index++)
                    {
                        if (!string.IsNullOrWhiteSpace(SplitStrings[Index]))
                        {
                            // Each piece is sent in its own CallExecuteNonQuery call. The first
                            // piece that fails throws, and the pieces after it are not run.
                            Helper.CallExecuteNonQuery(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, SplitStrings[Index]);
                        }
                    }
                }
                else
                {
                    // Without splitting, the script is sent as one command, exactly as received.
                    Helper.CallExecuteNonQuery(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, Script);
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String RunSqlTransScript(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String Script)
        {
            DateTime start = DateTime.Now; const string methodName = "GetSQLServers";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*'), DatabaseName); }

            try
            {
                // This variant always saves the script with the split flag set to true. It then
                // hands the whole script to CallExecuteNonQueryTrans in a single call.
                if (Helper.SaveSqlScripts) { Helper.SaveSqlScriptToDisk(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, Script, true); }

                Helper.CallExecuteNonQueryTrans(ServerName, UseNTSecurity, LoginId, Password, DatabaseName, Script);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = false, AutoDisposeParameters = true)]
        public String ConvertSiteSQL(String SiteDescription, String ServerName, String DatabaseName, Boolean UseNTSecurity, String LoginId, String Password, String SqlScript)
        {
            DateTime start = DateTime.Now; const string methodName = "ConvertSiteSQL";
            // The log entry records the site, server, database, security mode and login, with the
            // password masked. The script text itself is not logged.
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SiteDescription, ServerName, DatabaseName, UseNTSecurity, LoginId, "".PadRight(Password.Length, '*')); }

            string ReturnString = string.Empty;
            string tempFileName = string.Empty, line = string.Empty, strLower = string.Empty, strTableName = string.Empty, strSql = string.Empty;
            object strmessage = null;
            // Both progress counters restart at 0 for every conversion, before the script is
            // examined, so polling between conversions shows 0 of 0.
            _ConvertSiteCount = _ConvertSiteMax = 0;
            StringBuilder sb = new StringBuilder();
            SqlConnection sqlCon = null;
            try
            {
                // The maximum is the number of GO matches Helper.GoLine finds in the whole script;
                // a script with 40 GO lines gives 40.
                _ConvertSiteMax = Helper.GoLine.Matches(SqlScript).Count;
                string filepath = Path.GetTempPath();
                if (!Directory.Exists(filepath)) { Directory.CreateDirectory(filepath); }
                // If the temp path still does not exist after CreateDirectory, this second check
                // turns that into a clear error message.
                if (!Directory.Exists(filepath)) { throw new Exception("Could not retrieve the temp folder path."); }
                // The script is written to a per-site file in the temp folder; site North becomes
                // BELMEVELAnalytics7_Conversion_North.sql. Because SiteDescription is part of the
                // name, CombineWithinFolder rejects a description that would place the file
                // outside temp.
                tempFileName = CombineWithinFolder(filepath, "BELMEVELAnalytics7_Conversion_" + SiteDescription + ".sql");
                // A leftover file from an earlier run is deleted first. The finally block removes
                // the file only after a successful conversion, so a failed run leaves it for
                // inspection.
                if (File.Exists(tempFileName)) File.Delete(tempFileName);
                File.WriteAllText(tempFileName, SqlScript);
                // One connection is created here and shared by every batch and every status query
                // in the loop. The finally block closes it.
                sqlCon = Helper.GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);
                // The script is read back from the file just written, so it is split into lines
                // the way File.ReadAllLines splits them.
                string[] strLines = File.ReadAllLines(tempFileName);
                var strList = new System.Collections.Generic.List<string>(strLines);
                // Each batch is also written to a debug folder in the temp path. The folder is
                // removed only after the whole script succeeds, so a failure leaves every batch up
                // to and including the failing one on disk.
                string StrDebugFolder = Path.Combine(Path.GetTempPath(), @"BELMEVEL_Analytics_Debug");
                int fileNumber = 0;
                if (!Directory.Exists(StrDebugFolder))
                {
                    Directory.CreateDirectory(StrDebugFolder);
                }
                for (int index = 0; index < strList.Count; index++)
                {
                    line = strList[index];
                    // Empty lines are skipped. For other lines, a lower-cased, trimmed copy is
                    // used for the tests, while the original line is what gets appended. Lines
                    // starting with -- or print ' never enter the batch. A status line such as "--
                    // IMPC7C Status: Customers" sets strTableName to "Customers": Substring(18) of
                    // the untrimmed line skips the 17-character marker and the following space.
                    // That name stays in force until the next status line.
                    if (!string.IsNullOrEmpty(line))
                    {
                        // Make a trimmed string that is all lower
                        strLower = line.ToLower().Trim();
                        // Read the upgrade message line to the end of the string
                        if (strLower.StartsWith("-- impc7c status:")) { strTableName = line.Substring(18).Trim(); }
                        // Make sure we skip over comments and print statements in the sql file, otherwise they are added to the sbSQL
                        if (!strLower.StartsWith("--") && !strLower.StartsWith("print '"))
                        {
                            // A line that is exactly GO, in any case after trimming, ends the
                            // current batch. Every other surviving line is added to sb with a line
                            // break.
                            if (strLower == "go")
                            {
                                string ScriptContent = sb.ToString();
                                fileNumber = fileNumber + 1;
                                // Debug files are numbered with ten zero-padded digits, so the
                                // third batch is 0000000003.sql and the files sort in the order
                                // they ran. Empty batches also take a number.
                                File.WriteAllText($@"{StrDebugFolder}\{fileNumber:D10}.sql", ScriptContent);
                                // The counter advances for every GO line, including those that
                                // close an empty batch which is never executed.
                                _ConvertSiteCount++;
                                // An empty batch, for example two GO lines in a row, is counted
                                // and written out but not sent to the server.
                                if (!string.IsNullOrEmpty(ScriptContent)) { BELMEVEL.Analytics.Data.SqlHelper.ExecuteNonQuery(sqlCon, CommandType.Text, ScriptContent); }
                                // sb is cleared before the status check, so the next batch starts
                                // empty even when that check fails and the loop ends.
                                sb.Clear();
                                // Now know if the sql we executed failed i.e. if the column is not 9 for success.
                                if (!string.IsNullOrEmpty(strTableName))
                                {
                                    // After each batch, DiagTables is asked for a row for the
                                    // current table whose ConvStatus is not 9. The table name is
                                    // placed inside single quotes in the query text.
                                    strSql = string.Format("SELECT ConvMessage FROM DiagTables WHERE TableName = '{0}' AND ConvStatus != 9", strTableName);
                                    // Error will be retrurned if it did not work.
                                    strmessage = BELMEVEL.Analytics.Data.SqlHelper.ExecuteScalar(sqlCon, CommandType.Text, strSql);
                                    // ExecuteScalar returns only the first matching row's
                                    // ConvMessage, so with several unfinished rows only one
                                    // message is reported. A DBNull message is not null, so it
                                    // still stops the conversion with empty text. The exception
                                    // skips all remaining batches and reaches the catch.
                                    if (strmessage != null) { throw new Exception(strmessage.ToString()); }
                                }
                            }
                            else { sb.AppendLine(line); }
                        }
                    }
                }
                // Reached only after the last line has been processed without error; the catch
                // path skips this and leaves the debug folder in place.
                Directory.Delete(StrDebugFolder, true);
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                // The error text is kept in ReturnString, and the finally block relies on it being
                // non-empty to keep the script file.
                ReturnString = Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                try
                {
                    //if successful then remove the sql file
                    if (string.IsNullOrEmpty(ReturnString))
                    {
                        // ReturnString is still empty only on success, so the script file is
                        // deleted only then. Any error while deleting is swallowed so that cleanup
                        // cannot replace the result.
                        if (!string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName)) { File.Delete(tempFileName); }
                    }
                }
                catch { }
                // The shared connection is closed on both the success and failure paths, and only
                // if it was created.
                if (sqlCon != null) { sqlCon.Close(); }
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }

            return ReturnString;
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetOLAPServerVersion(string OLAPServerName)
        {
            DateTime start = DateTime.Now; const string methodName = "GetOLAPServerVersion";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName); }

            try
            {
                // Returns the first usable version string DiscoverOlapServerVersion obtains. If no
                // library can read the server, the error text is returned instead.
                return DiscoverOlapServerVersion(OLAPServerName);
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetOLAPServerCollation(string OLAPServerName)
        {
            DateTime start = DateTime.Now; const string methodName = "GetOLAPServerCollation";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName); }

            try
            {
                string strCollation = string.Empty;
                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                // The major number is the text before the first dot, so a version string starting
                // "12." gives 12. A string with no dot makes Substring throw, and the caller
                // receives error text.
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                // Only majors 11 and 12 have collation support here. Any other major leaves
                // strCollation as "", which is returned as a normal result.
                switch (iVersion)
                {
                    case 11:
                        strCollation = Helper.DataOlap2012Object().ServerCollation(OLAPServerName);
                        break;
                    case 12:
                        strCollation = Helper.DataOlap2014Object().ServerCollation(OLAPServerName);
                        break;
                }
                return strCollation;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetOLAPServerMode(string OLAPServerName)
        {
            DateTime start = DateTime.Now; const string methodName = "GetOLAPServerMode";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName); }

            try
            {
                string strMode = string.Empty;
                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                // As with collation, only majors 11 and 12 are handled. For any other major, "" is
                // returned without an error.
                switch (iVersion)
                {
                    case 11:
                        strMode = Helper.DataOlap2012Object().ServerMode(OLAPServerName);
                        break;
                    case 12:
                        strMode = Helper.DataOlap2014Object().ServerMode(OLAPServerName);
                        break;
                }
                return strMode;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetOlapDatabases(string OLAPServerName, bool AllObjects)
        {
            DateTime start = DateTime.Now; const string methodName = "GetOlapDatabases";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName, AllObjects); }

            try
            {
                DataSet dsDatabases = null;
                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                // Majors 9 through 12 each go to their own OLAP object. Any other major leaves
                // dsDatabases null, and null is what the client receives.
                switch (iVersion)
                {
                    case 9:
                        dsDatabases = Helper.DataOlap2005Object().GetDatabases(OLAPServerName, AllObjects);
                        break;
                    case 10:
                        dsDatabases = Helper.DataOlap2008Object().GetDatabases(OLAPServerName, AllObjects);
                        break;
                    case 11:
                        dsDatabases = Helper.DataOlap2012Object().GetDatabases(OLAPServerName, AllObjects);
                        break;
                    case 12:
                        dsDatabases = Helper.DataOlap2014Object().GetDatabases(OLAPServerName, AllObjects);
                        break;
                }
                return dsDatabases;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet GetOlapDatabaseObjects(string OLAPServerName, string OLAPDatabaseName)
        {
            DateTime start = DateTime.Now; const string methodName = "GetOlapDatabaseObjects";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName, OLAPDatabaseName); }

            try
            {
                DataSet dsReturnValue = null;
                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                // Same four-way dispatch as GetOlapDatabases. An unlisted major returns null
                // rather than an error DataSet.
                switch (iVersion)
                {
                    case 9:
                        dsReturnValue = Helper.DataOlap2005Object().GetDatabaseObjects(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 10:
                        dsReturnValue = Helper.DataOlap2008Object().GetDatabaseObjects(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 11:
                        dsReturnValue = Helper.DataOlap2012Object().GetDatabaseObjects(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 12:
                        dsReturnValue = Helper.DataOlap2014Object().GetDatabaseObjects(OLAPServerName, OLAPDatabaseName);
                        break;
                }
                return dsReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String CreateOlap(String SQLServerName, String SQLDatabaseName, Boolean UseNtSecurity, String SqlUser, String SQLPassword, String OlapServerName, String OlapDatabaseName, String Script)
        {
            DateTime start = DateTime.Now; const string methodName = "CreateOlap";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServerName, SQLDatabaseName, UseNtSecurity, SqlUser, "".PadRight(SQLPassword.Length, '*'), OlapServerName, OlapDatabaseName); }

            try
            {
                string strReturnValue = string.Empty;

                // The existence check goes through the public GetOlapDatabases with AllObjects set
                // to true. It expects a table named OlapDatabases with a DatabaseName column.
                DataSet Databases = GetOlapDatabases(OlapServerName, true);
                DataTable DbTable = Databases.Tables["OlapDatabases"];
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodMessage(ClassName, methodName, string.Format("Database count: {0}", DbTable.Rows.Count)); }
                bool Found = false;
                foreach (DataRow Row in DbTable.Rows)
                {
                    // string.Compare here is case-sensitive, so Sales and sales are treated as
                    // different and the create script would run. If a match is found nothing is
                    // created, and "" is returned, just as after a successful create.
                    if (string.Compare(OlapDatabaseName, Row["DatabaseName"].ToString()) == 0)
                    {
                        Found = true;
                        break;
                    }
                }
                if (!Found)
                {
                    if (LogClass.ServerLogRequired) { LogClass.WriteMethodMessage(ClassName, methodName, string.Format("Creating the Olap database '{0}'", OlapDatabaseName)); }

                    // Every occurrence of that literal text in the script is replaced with
                    // OlapDatabaseName, not just the first.
                    Script = Script.Replace("BELMEVEL Analytics", OlapDatabaseName);
                    // Each value goes into the data source's connection string quoted where it needs it.
                    StringBuilder Source = new StringBuilder(), Catalog = new StringBuilder(), Login = new StringBuilder();
                    DbConnectionStringBuilder.AppendKeyValuePair(Source, "Data Source", SQLServerName);
                    DbConnectionStringBuilder.AppendKeyValuePair(Catalog, "Initial Catalog", SQLDatabaseName);
                    // Login collects two pairs. User u and password p;q give User
                    // Id=u;Password="p;q": AppendKeyValuePair inserts ';' between pairs and quotes
                    // a value that contains ';'.
                    DbConnectionStringBuilder.AppendKeyValuePair(Login, "User Id", SqlUser);
                    DbConnectionStringBuilder.AppendKeyValuePair(Login, "Password", SQLPassword);
                    // The replacements need exact text matches. If the script lacks "Data
                    // Source=(Local)" or "Initial Catalog=SA61_DW_DB", that part of its connection
                    // is left unchanged.
                    Script = Script.Replace("Data Source=(Local)", Source.ToString());
                    Script = Script.Replace("Initial Catalog=SA61_DW_DB", Catalog.ToString());
                    // With NT security, the Integrated Security=SSPI text stays in the script.
                    // Otherwise it is swapped for the User Id and Password pairs built above.
                    if (!UseNtSecurity) { Script = Script.Replace("Integrated Security=SSPI", Login.ToString()); }

                    // The version is probed again here, although GetOlapDatabases already probed
                    // it. An unlisted major skips the script, and the method still returns "".
                    string strVersion = DiscoverOlapServerVersion(OlapServerName);
                    strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                    int iVersion = int.Parse(strVersion);
                    switch (iVersion)
                    {
                        case 9:
                            Helper.DataOlap2005Object().RunOlapScript(OlapServerName, Script);
                            break;
                        case 10:
                            Helper.DataOlap2008Object().RunOlapScript(OlapServerName, Script);
                            break;
                        case 11:
                           Helper.DataOlap2012Object().RunOlapScript(OlapServerName, Script);
                            break;
                        case 12:
                            Helper.DataOlap2014Object().RunOlapScript(OlapServerName, Script);
                            break;
                    }

                }
                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String RunOlapScript(string OlapServerName, string OlapDatabaseName, String Script)
        {
            DateTime start = DateTime.Now; const string methodName = "RunOlapScript";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OlapServerName, OlapDatabaseName); }

            string strReturnValue = string.Empty;

            try
            {
                string strVersion = DiscoverOlapServerVersion(OlapServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);

                // Unlike CreateOlap, only the database-name text is replaced; any connection
                // details in the script are left as given.
                Script = Script.Replace("BELMEVEL Analytics", OlapDatabaseName);
                switch (iVersion)
                {
                    case 9:
                        strReturnValue = Helper.DataOlap2005Object().RunOlapScript(OlapServerName, Script);
                        break;
                    case 10:
                        strReturnValue = Helper.DataOlap2008Object().RunOlapScript(OlapServerName, Script);
                        break;
                    case 11:
                        strReturnValue = Helper.DataOlap2012Object().RunOlapScript(OlapServerName, Script);
                        break;
                    case 12:
                        strReturnValue = Helper.DataOlap2014Object().RunOlapScript(OlapServerName, Script);
                        break;
                }

                // Whatever text the version-specific RunOlapScript returns is passed back
                // unchanged. For an unlisted major this is "".
                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String GetDatabaseId(string OLAPServerName, String OLAPDatabaseName)
        {
            DateTime start = DateTime.Now; const string methodName = "GetDatabaseId";
            // Logging here depends on LogClass.LogRequired, not ServerLogRequired, so
            // EnableLogging does not switch it. CreatePackage and DeletePackage use the same flag.
            if (LogClass.LogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName, OLAPDatabaseName); }

            try
            {
                string strReturnValue = string.Empty;

                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                switch (iVersion)
                {
                    case 9:
                        strReturnValue = Helper.DataOlap2005Object().GetDatabaseId(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 10:
                        strReturnValue = Helper.DataOlap2008Object().GetDatabaseId(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 11:
                        strReturnValue = Helper.DataOlap2012Object().GetDatabaseId(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 12:
                        strReturnValue = Helper.DataOlap2014Object().GetDatabaseId(OLAPServerName, OLAPDatabaseName);
                        break;
                }

                // An unlisted major returns "", which the caller cannot tell apart from an empty
                // id returned by a version object.
                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.LogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                // After logging, the exception is rethrown, so the client gets a fault instead of
                // error text.
                throw ex;
            }
            finally
            {
                if (LogClass.LogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String CloneDatabase(string OLAPServerName, String OLAPDatabaseName, String NewOLAPDatabaseName)
        {
            DateTime start = DateTime.Now; const string methodName = "CloneDatabase";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName, OLAPDatabaseName, NewOLAPDatabaseName); }

            string strReturnValue = string.Empty;

            try
            {
                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                switch (iVersion)
                {
                    case 9:
                        // Both database names are on the same server. The version object's return
                        // text is passed back unchanged, and an unlisted major returns "".
                        strReturnValue = Helper.DataOlap2005Object().CloneDatabase(OLAPServerName, OLAPDatabaseName, NewOLAPDatabaseName);
                        break;
                    case 10:
                        strReturnValue = Helper.DataOlap2008Object().CloneDatabase(OLAPServerName, OLAPDatabaseName, NewOLAPDatabaseName);
                        break;
                    case 11:
                        strReturnValue = Helper.DataOlap2012Object().CloneDatabase(OLAPServerName, OLAPDatabaseName, NewOLAPDatabaseName);
                        break;
                    case 12:
                        strReturnValue = Helper.DataOlap2014Object().CloneDatabase(OLAPServerName, OLAPDatabaseName, NewOLAPDatabaseName);
                        break;
                }

                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String DropDatabase(string OLAPServerName, String OLAPDatabaseName)
        {
            DateTime start = DateTime.Now; const string methodName = "DropDatabase";
            if (LogClass.ServerLogRequired)
            {
                start = LogClass.WriteMethodStart(ClassName, methodName, OLAPServerName, OLAPDatabaseName);
            }

            string strReturnValue = string.Empty;


            try
            {
                string strVersion = DiscoverOlapServerVersion(OLAPServerName);
                strVersion = strVersion.Substring(0, strVersion.IndexOf('.'));
                int iVersion = int.Parse(strVersion);
                switch (iVersion)
                {
                    case 9:
                        // Same dispatch as CloneDatabase. An unlisted major drops nothing and
                        // returns "".
                        strReturnValue = Helper.DataOlap2005Object().DropDatabase(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 10:
                        strReturnValue = Helper.DataOlap2008Object().DropDatabase(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 11:
                        strReturnValue = Helper.DataOlap2012Object().DropDatabase(OLAPServerName, OLAPDatabaseName);
                        break;
                    case 12:
                        strReturnValue = Helper.DataOlap2014Object().DropDatabase(OLAPServerName, OLAPDatabaseName);
                        break;
                }

                return strReturnValue;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }

                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String CreatePackage(Int32 SQLVer, string MasterDbConn, string BELMEVELDbConn, String SiteDbConn, String SourceTable, Int32 SiteId, String siteDescription, Int32 MasterCompanyId, Int32 CompanyId, String CompanyCode, String CompanyDescription, String sqlServer, String ssisServer, Boolean ReCreatePackage, Boolean RunAsTransaction, String keyString, String Columns)
        {
            DateTime start = DateTime.Now; const string methodName = "CreatePackage";

            if (LogClass.LogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLVer, SourceTable, SiteId, siteDescription, MasterCompanyId, CompanyId, CompanyCode, CompanyDescription, sqlServer, ssisServer, ReCreatePackage, RunAsTransaction); }

            try
            {
                string strResult = string.Empty;
                // The caller supplies the SQL version. Unlike the OLAP operations, it is not
                // discovered from the server.
                switch(SQLVer)
                {
                    case 9:
                        // A Provider pair is appended to each connection string, so each one must
                        // already end with ';' for that pair to parse as its own key. For example,
                        // "Data Source=s;" becomes "Data Source=s;Provider=SQLNCLI.1;".
                        MasterDbConn += "Provider=SQLNCLI.1;";
                        BELMEVELDbConn += "Provider=SQLNCLI.1;";
                        SiteDbConn += "Provider=SQLNCLI.1;";
                        strResult = Helper.DataOlap2005Object().CreatePackage(MasterDbConn, BELMEVELDbConn, SiteDbConn, SourceTable, SiteId, siteDescription, MasterCompanyId, CompanyId, CompanyCode, CompanyDescription, sqlServer, ssisServer, ReCreatePackage, RunAsTransaction, keyString, Columns);
                        break;
                    case 10:
                        MasterDbConn += "Provider=SQLNCLI10.1;";
                        BELMEVELDbConn += "Provider=SQLNCLI10.1;";
                        SiteDbConn += "Provider=SQLNCLI10.1;";
                        strResult = Helper.DataOlap2008Object().CreatePackage(MasterDbConn, BELMEVELDbConn, SiteDbConn, SourceTable, SiteId, siteDescription, MasterCompanyId, CompanyId, CompanyCode, CompanyDescription, sqlServer, ssisServer, ReCreatePackage, RunAsTransaction, keyString, Columns);
                        break;
                    case 11:
                        MasterDbConn += "Provider=SQLNCLI11.1;";
                        BELMEVELDbConn += "Provider=SQLNCLI11.1;";
                        SiteDbConn += "Provider=SQLNCLI11.1;";
                        strResult = Helper.DataOlap2012Object().CreatePackage(MasterDbConn, BELMEVELDbConn, SiteDbConn, SourceTable, SiteId, siteDescription, MasterCompanyId, CompanyId, CompanyCode, CompanyDescription, sqlServer, ssisServer, ReCreatePackage, RunAsTransaction, keyString, Columns);
                        break;
                    case 12:
                        // Major 12 reuses the SQLNCLI11.1 provider string of major 11, but the
                        // call goes to the 2014 object.
                        MasterDbConn += "Provider=SQLNCLI11.1;";
                        BELMEVELDbConn += "Provider=SQLNCLI11.1;";
                        SiteDbConn += "Provider=SQLNCLI11.1;";
                        strResult = Helper.DataOlap2014Object().CreatePackage(MasterDbConn, BELMEVELDbConn, SiteDbConn, SourceTable, SiteId, siteDescription, MasterCompanyId, CompanyId, CompanyCode, CompanyDescription, sqlServer, ssisServer, ReCreatePackage, RunAsTransaction, keyString, Columns);
                        break;
                }

                // For an unlisted SQLVer, the connection strings are left unchanged and "" is
                // returned.
                return strResult;
            }
            catch (Exception ex)
            {
                if (LogClass.LogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                // Like GetDatabaseId, a failure is logged and then reaches the client as a fault
                // rather than as error text.
                throw ex;
            }
            finally
            {
                if (LogClass.LogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public string DeletePackage(String SiteName, String CompanyName = "", String PackageName = "", bool DeleteCustom = false)
        {
            DateTime start = DateTime.Now; const string methodName = "DeletePackage";

            if (LogClass.LogRequired)
            {
                start = LogClass.WriteMethodStart(ClassName, methodName, SiteName, CompanyName, PackageName, DeleteCustom);
            }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[5];
                // The root folder name is fixed; only the site, company and package names come
                // from the caller.
                Parameters[0] = Helper.NewParameter("@Root_Folder_Name", SqlDbType.VarChar, "BELMEVEL Analytics");
                // Names are trimmed before they are sent. The optional names default to "", which
                // is sent as an empty string; a null name throws on Trim and comes back as error
                // text.
                Parameters[1] = Helper.NewParameter("@Site_Folder_Name", SqlDbType.VarChar, SiteName.Trim());
                Parameters[2] = Helper.NewParameter("@Comp_Folder_Name", SqlDbType.VarChar, CompanyName.Trim());
                Parameters[3] = Helper.NewParameter("@Package_Name", SqlDbType.VarChar, PackageName.Trim());
                // DeleteCustom is sent as bit 1 or 0.
                Parameters[4] = Helper.NewParameter("@Delete_Custom", SqlDbType.Bit, DeleteCustom ? 1 : 0);
                // This Helper overload takes only the procedure name and parameters, with no
                // server or credentials, unlike the job operations below.
                Helper.CallExecuteNonQuery("sysaf_SSISPackages_Delete", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.LogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.LogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        #region Jobs and Schedules
        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet SelectAllJobs(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase)
        {
            DateTime start = DateTime.Now; const string methodName = "SelectAllJobs";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase); }

            try
            {
                // Calls the same procedure as SelectJob with a null parameter array and names the
                // result table JobDetails. In this overload the procedure name comes before the
                // table name, the reverse of the SQL-text overload used by GetTables.
                DataSet JobDetails = Helper.CallFillDataSet(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Select", "JobDetails", null);
                return JobDetails;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet SelectJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "SelectJob";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                // The job name is sent as NVarChar with size 128 to sysaf_Job_Select, and the
                // result table is named JobDetails.
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                DataSet JobDetails = Helper.CallFillDataSet(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Select", "JobDetails", Parameters);
                return JobDetails;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String UpdateJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobId, String JobName, Boolean Enabled, String Description, String CategoryName, String NewJobName)
        {
            DateTime start = DateTime.Now; const string methodName = "UpdateJob";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName, Enabled, Description, CategoryName, NewJobName); }

            try
            {
                if (string.IsNullOrEmpty(NewJobName)) // check to see if this is an add or an update, == no new job name - add
                {
                    // The add path sends four parameters, with Enabled as TinyInt 1 or 0, to
                    // sysaf_Job_Add.
                    SqlParameter[] Parameters = new SqlParameter[4];
                    Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);
                    Parameters[1] = Helper.NewParameter("@Enabled", SqlDbType.TinyInt, Enabled ? 1 : 0);
                    Parameters[2] = Helper.NewParameter("@Description", SqlDbType.NVarChar, 512, Description);
                    Parameters[3] = Helper.NewParameter("@Category_Name", SqlDbType.NVarChar, 128, CategoryName);

                    Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Add", Parameters);
                }
                else
                {
                    // The update path adds @NewJob_Name, so JobName Nightly with NewJobName
                    // Nightly2 updates and renames the job. An empty NewJobName means add, so to
                    // update without renaming the caller passes the current name again.
                    SqlParameter[] Parameters = new SqlParameter[5];
                    Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);
                    Parameters[1] = Helper.NewParameter("@NewJob_Name", SqlDbType.NVarChar, 128, NewJobName);
                    Parameters[2] = Helper.NewParameter("@Enabled", SqlDbType.TinyInt, Enabled ? 1 : 0);
                    Parameters[3] = Helper.NewParameter("@Description", SqlDbType.NVarChar, 512, Description);
                    Parameters[4] = Helper.NewParameter("@Category_Name", SqlDbType.NVarChar, 128, CategoryName);

                    Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Update", Parameters);
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String DeleteJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "DeleteJob";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                // Deletes the job by name through sysaf_Job_Delete and returns "" on success.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Delete", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public string StartJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String StepName)
        {
            DateTime start = DateTime.Now; const string methodName = "StartJob";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName, StepName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[2];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);
                // The step name is passed along with the job name, so the procedure receives the
                // step to start from.
                Parameters[1] = Helper.NewParameter("@Step_Name", SqlDbType.NVarChar, 128, StepName);

                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Start", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public string StopJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "StopJob";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                // Stops the job by name through sysaf_Job_Stop and returns "" on success.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Job_Stop", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet SelectAllJobStep(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "SelectAllJobStep";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                // The steps of the named job come back in a table named JobStepDetails.
                DataSet JobDetails = Helper.CallFillDataSet(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_JobStep_Select", "JobStepDetails", Parameters);
                return JobDetails;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String UpdateJobStep(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String StepName, String SubSystem, String SqlCommand, Int32 OnSuccess, Int32 OnFail, String ServerName = "")
        {
            DateTime start = DateTime.Now; const string methodName = "UpdateJobStep";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName, StepName, SubSystem, SqlCommand, OnSuccess, OnFail, ServerName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[7];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);
                Parameters[1] = Helper.NewParameter("@Step_Name", SqlDbType.NVarChar, 128, StepName);
                Parameters[2] = Helper.NewParameter("@SubSystem", SqlDbType.NVarChar, 40, SubSystem);
                Parameters[3] = Helper.NewParameter("@Command", SqlDbType.NVarChar, 3200, SqlCommand);
                // Success and failure actions are sent as TinyInt values exactly as the caller
                // passed them.
                Parameters[4] = Helper.NewParameter("@On_Success_Action", SqlDbType.TinyInt, OnSuccess);
                Parameters[5] = Helper.NewParameter("@On_Fail_Action", SqlDbType.TinyInt, OnFail);
                // @Server is created only when ServerName is non-empty. Otherwise the last of the
                // seven array slots stays null.
                if (!string.IsNullOrEmpty(ServerName)) { Parameters[6] = Helper.NewParameter("@Server", SqlDbType.NVarChar, 30, ServerName); }

                // Every call goes to sysaf_JobStep_Add; this method has no separate update path.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_JobStep_Add", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet SelectAllSchedules(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase)
        {
            DateTime start = DateTime.Now; const string methodName = "SelectAllSchedules";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase); }

            try
            {
                // All schedules come back in a table named ScheduleDetails, with no parameters
                // sent.
                DataSet ScheduleDetails = Helper.CallFillDataSet(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Schedule_Select", "ScheduleDetails", null);
                return ScheduleDetails;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String AddSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String ScheduleName, Boolean Enabled, Int32 FrequencyType, Int32 FrequencyInterval, Int32 FrequencySubDayType, Int32 FrequencySubDayInterval, Int32 FrequencyRelativeInterval, Int32 FrequencyRecurranceFactor, Int32 ActiveStartDate, Int32 ActiveEndDate, Int32 ActiveStartTime, Int32 ActiveEndTime)
        {
            DateTime start = DateTime.Now; const string methodName = "AddSchedule";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, ScheduleName, Enabled, FrequencyType, FrequencyInterval, FrequencySubDayType, FrequencySubDayInterval, FrequencyRelativeInterval, FrequencyRecurranceFactor, ActiveStartDate, ActiveEndDate, ActiveStartTime, ActiveEndTime); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[12];
                Parameters[0] = Helper.NewParameter("@Schedule_Name", SqlDbType.NVarChar, 128, ScheduleName);
                // Enabled is sent as TinyInt 1 or 0. The eleven schedule values that follow are
                // passed through as Int without being checked here.
                Parameters[1] = Helper.NewParameter("@Enabled", SqlDbType.TinyInt, Enabled ? 1 : 0);
                Parameters[2] = Helper.NewParameter("@Freq_Type", SqlDbType.Int, FrequencyType);
                Parameters[3] = Helper.NewParameter("@Freq_Interval", SqlDbType.Int, FrequencyInterval);
                Parameters[4] = Helper.NewParameter("@Freq_Subday_Type", SqlDbType.Int, FrequencySubDayType);
                Parameters[5] = Helper.NewParameter("@Freq_Subday_Interval", SqlDbType.Int, FrequencySubDayInterval);
                Parameters[6] = Helper.NewParameter("@Freq_Relative_Interval", SqlDbType.Int, FrequencyRelativeInterval);
                Parameters[7] = Helper.NewParameter("@Freq_Recurrence_Factor", SqlDbType.Int, FrequencyRecurranceFactor);
                Parameters[8] = Helper.NewParameter("@Active_Start_Date", SqlDbType.Int, ActiveStartDate);
                Parameters[9] = Helper.NewParameter("@Active_End_Date", SqlDbType.Int, ActiveEndDate);
                Parameters[10] = Helper.NewParameter("@Active_Start_Time", SqlDbType.Int, ActiveStartTime);
                Parameters[11] = Helper.NewParameter("@Active_End_Time", SqlDbType.Int, ActiveEndTime);

                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Schedule_Add", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String UpdateSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String ScheduleName, String NewScheduleName, Boolean Enabled, Int32 FrequencyType, Int32 FrequencyInterval, Int32 FrequencySubDayType, Int32 FrequencySubDayInterval, Int32 FrequencyRelativeInterval, Int32 FrequencyRecurranceFactor, Int32 ActiveStartDate, Int32 ActiveEndDate, Int32 ActiveStartTime, Int32 ActiveEndTime)
        {
            DateTime start = DateTime.Now; const string methodName = "UpdateSchedule";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, ScheduleName, NewScheduleName, Enabled, FrequencyType, FrequencyInterval, FrequencySubDayType, FrequencySubDayInterval, FrequencyRelativeInterval, FrequencyRecurranceFactor, ActiveStartDate, ActiveEndDate, ActiveStartTime, ActiveEndTime); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[13];
                Parameters[0] = Helper.NewParameter("@Schedule_Name", SqlDbType.NVarChar, 128, ScheduleName);
                // An empty or null new name is sent as a null value; a non-empty one carries the
                // rename.
                if (string.IsNullOrEmpty(NewScheduleName)) { Parameters[1] = Helper.NewParameter("@NewSchedule_Name", SqlDbType.NVarChar, 128, null); }
                else { Parameters[1] = Helper.NewParameter("@NewSchedule_Name", SqlDbType.NVarChar, 128, NewScheduleName); }
                Parameters[2] = Helper.NewParameter("@Enabled", SqlDbType.TinyInt, Enabled ? 1 : 0);
                Parameters[3] = Helper.NewParameter("@Freq_Type", SqlDbType.Int, FrequencyType);
                Parameters[4] = Helper.NewParameter("@Freq_Interval", SqlDbType.Int, FrequencyInterval);
                Parameters[5] = Helper.NewParameter("@Freq_Subday_Type", SqlDbType.Int, FrequencySubDayType);
                Parameters[6] = Helper.NewParameter("@Freq_Subday_Interval", SqlDbType.Int, FrequencySubDayInterval);
                Parameters[7] = Helper.NewParameter("@Freq_Relative_Interval", SqlDbType.Int, FrequencyRelativeInterval);
                Parameters[8] = Helper.NewParameter("@Freq_Recurrence_Factor", SqlDbType.Int, FrequencyRecurranceFactor);
                Parameters[9] = Helper.NewParameter("@Active_Start_Date", SqlDbType.Int, ActiveStartDate);
                Parameters[10] = Helper.NewParameter("@Active_End_Date", SqlDbType.Int, ActiveEndDate);
                Parameters[11] = Helper.NewParameter("@Active_Start_Time", SqlDbType.Int, ActiveStartTime);
                Parameters[12] = Helper.NewParameter("@Active_End_Time", SqlDbType.Int, ActiveEndTime);

                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Schedule_Update", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String DeleteSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String ScheduleName, Boolean ForceDelete)
        {
            DateTime start = DateTime.Now; const string methodName = "DeleteSchedule";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, ScheduleName, ForceDelete); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[2];
                Parameters[0] = Helper.NewParameter("@Schedule_Name", SqlDbType.NVarChar, 128, ScheduleName);
                // ForceDelete is sent as bit 1 or 0 together with the schedule name.
                Parameters[1] = Helper.NewParameter("@Force_Delete", SqlDbType.Bit, ForceDelete ? 1 : 0);

                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Schedule_Delete", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String AttachSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String ScheduleName)
        {
            DateTime start = DateTime.Now; const string methodName = "AttachSchedule";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName, ScheduleName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[2];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);
                Parameters[1] = Helper.NewParameter("@Schedule_Name", SqlDbType.NVarChar, 128, ScheduleName);

                // Links an existing schedule to an existing job by their names.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Schedule_Attach", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String DetachSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String ScheduleName)
        {
            DateTime start = DateTime.Now; const string methodName = "DetachSchedule";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName, ScheduleName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[2];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);
                Parameters[1] = Helper.NewParameter("@Schedule_Name", SqlDbType.NVarChar, 128, ScheduleName);

                // Removes the link between the job and the schedule named, through
                // sysaf_Schedule_Detach.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_Schedule_Detach", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet SelectJobSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "SelectJobSchedule";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                // The schedules linked to the named job come back in a table named
                // JobScheduleDetails.
                DataSet JobScheduleDetails = Helper.CallFillDataSet(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_JobSchedule_Select", "JobScheduleDetails", Parameters);
                return JobScheduleDetails;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public DataSet SelectJobHistory(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "SelectJobHistory";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                // The run history of the named job comes back in a table named JobHistoryDetails.
                DataSet JobHistoryDetails = Helper.CallFillDataSet(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_JobHistory_Select", "JobHistoryDetails", Parameters);
                return JobHistoryDetails;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }

        [OperationBehavior(ReleaseInstanceMode = ReleaseInstanceMode.AfterCall, TransactionAutoComplete = true, TransactionScopeRequired = true, AutoDisposeParameters = true)]
        public String DeleteJobHistory(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName)
        {
            DateTime start = DateTime.Now; const string methodName = "DeleteJobHistory";
            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, SQLServer, NTSecurity, SQLLoginId, "".PadRight(SQLPassword.Length, '*'), SQLDatabase, JobName); }

            try
            {
                SqlParameter[] Parameters = new SqlParameter[1];
                Parameters[0] = Helper.NewParameter("@Job_Name", SqlDbType.NVarChar, 128, JobName);

                // Clears the named job's history through sysaf_JobHistory_Delete and returns "" on
                // success.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity, SQLLoginId, SQLPassword, SQLDatabase, "sysaf_JobHistory_Delete", Parameters);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
        }
        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Resolves FileName against BaseFolder and throws unless the result stays inside that
        /// folder. This is what lets CopyBCPFilesToTemp, DeleteFile and ConvertSiteSQL build paths
        /// from names they receive.
        /// </summary>
        private static string CombineWithinFolder(string BaseFolder, string FileName)
        {
            string basePath = Path.GetFullPath(BaseFolder);
            // The trailing separator stops a sibling folder with the same prefix from passing the
            // test; without it, base C:\Temp would also accept C:\TempOther\x.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) { basePath += Path.DirectorySeparatorChar; }
            // GetFullPath collapses .. segments, so C:\Temp\ plus ..\x.bcp becomes C:\x.bcp and
            // fails the prefix test. An absolute FileName replaces the base in Path.Combine and
            // fails the same way.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, FileName));
            // The comparison ignores case because Windows file paths do, so C:\TEMP\ and C:\Temp\
            // are treated as the same base.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) { throw new Exception("File name is not valid"); }
            return fullPath;
        }

        /// <summary>
        /// Asks each OLAP library in turn, newest first, for the server's version and returns the
        /// first usable answer. If none gives one, it throws.
        /// </summary>
        private String DiscoverOlapServerVersion(String ServerName)
        {
            DateTime start = DateTime.Now; const string methodName = "GetOlapServerVersion";
            string ServerVersion = string.Empty;

            if (LogClass.ServerLogRequired) { start = LogClass.WriteMethodStart(ClassName, methodName, ServerName); }

            try
            {
                try
                {
                    // Each attempt swallows its own exception so the next library can be tried. A
                    // result that is empty or contains <ErrorTable> counts as a failure.
                    try { ServerVersion = Helper.DataOlap2014Object().ServerVersion(ServerName); } catch { }
                    // For example, if the 2014 object throws and the 2012 object returns a version
                    // string, the 2008 and 2005 objects are never called.
                    if (string.IsNullOrEmpty(ServerVersion) || ServerVersion.Contains("<ErrorTable>")) { try { ServerVersion = Helper.DataOlap2012Object().ServerVersion(ServerName); } catch { } }
                    if (string.IsNullOrEmpty(ServerVersion) || ServerVersion.Contains("<ErrorTable>")) { try { ServerVersion = Helper.DataOlap2008Object().ServerVersion(ServerName); } catch { } }
                    if (string.IsNullOrEmpty(ServerVersion) || ServerVersion.Contains("<ErrorTable>")) { try { ServerVersion = Helper.DataOlap2005Object().ServerVersion(ServerName); } catch { } }
                    // Reached only after all four attempts fail. The message names the server so
                    // the caller's error text shows which server could not be read.
                    if (string.IsNullOrEmpty(ServerVersion) || ServerVersion.Contains("<ErrorTable>")) { throw new Exception(string.Format("Could not get Analysis Server version for server '{0}'", ServerName)); }
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired) { LogClass.WriteMethodException(ClassName, methodName, ex.Message, start); }
                    // The exception is logged here and then rethrown. The public operation that
                    // called this logs it again and turns it into its own error result, except
                    // GetDatabaseId and CreatePackage, which rethrow.
                    throw;
                }
            }
            finally
            {
                if (LogClass.ServerLogRequired) { LogClass.WriteMethodEnd(ClassName, methodName, start); }
            }
            return ServerVersion;
        }
        #endregion
    }
}
