using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using BELMEVEL.Analytics.Interfaces;
using BELMEVEL.Analytics.Olap2005;
using BELMEVEL.Analytics.Olap2008;
using BELMEVEL.Analytics.Olap2012;
using BELMEVEL.Analytics.Olap2014;
using BELMEVEL.Analytics.Logging;
using BELMEVEL.Analytics.Data;
using BELMEVEL.Analytics.Utilities;
namespace BELMEVEL.Analytics.BusinessObjects
{
	/// <summary>
	/// Helper contains internal methods.
	/// </summary>
	internal sealed class Helper
	{
		#region private Variables
		/// <summary>
		/// This value names the class in log entries and does not match the actual type name
		/// Helper.
		/// </summary>
		private static string ClassName = "BELMEVEL.Analytics.BusinessObjects.BusinessHelper";

		/// <summary>
		/// A line that holds only GO, in any case: the end of one batch of a script.
		/// </summary>
		internal static readonly System.Text.RegularExpressions.Regex GoLine = new System.Text.RegularExpressions.Regex(@"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

		/// <summary>
		/// Reference to the DataOlap2005 object.
		/// </summary>
		static private DataOlap2005 oOlap2005 = null;

		/// <summary>
		/// Reference to the DataOlap2008 object.
		/// </summary>
		static private DataOlap2008 oOlap2008 = null;
        /// <summary>
        /// Reference to the DataOlap2012 object.
        /// </summary>
        static private DataOlap2012 oOlap2012 = null;
        /// <summary>
        /// Reference to the DataOlap2014 object.
        /// </summary>
        static private DataOlap2014 oOlap2014 = null;

        /// <summary>
        /// These Master settings are used by the overloads that take no server details, so they
        /// must be set before any of those overloads runs.
        /// </summary>
        internal static string MasterSqlServer;
        internal static bool MasterUseNTSecurity;
        internal static string MasterSqlLoginId;
        internal static string MasterSqlPassword;
        internal static string MasterDatabase;
        /// <summary>
        /// SaveSqlScriptToDisk does not read this flag; whether it writes anything depends only on
        /// SaveScriptFileName being non-empty.
        /// </summary>
        internal static bool SaveSqlScripts;
        internal static string SaveScriptFileName;

        #endregion
		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		private Helper()
		{
		}

		#endregion
		#region DataOlapObjects

		/// <summary>
		/// Create a DataOlap2005 object.
		/// </summary>
		/// <returns>Returns a DataOlap2005 object.</returns>
		static internal DataOlap2005 DataOlap2005Object()
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "DataOlap2005Object";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				// The instance is created lazily once and then reused for the life of the process.
				// The check and the assignment are not locked, so two threads arriving together
				// can each build an instance, and the later assignment wins.
				if (oOlap2005 == null)
				{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodStart(ClassName, MethodName, new object[] { "Creating DataOlap2005 object" });

					// The logging flag and log file name are captured when the instance is first
					// built; later changes to LogClass settings do not reach an instance that
					// already exists.
					oOlap2005 = new DataOlap2005(LogClass.ServerLogRequired, LogClass.LogFileName);
				}

				return oOlap2005;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		/// <summary>
		/// Create a DataOlap2008 object.
		/// </summary>
		/// <returns>Returns a DataOlap2008 object.</returns>
		static internal DataOlap2008 DataOlap2008Object()
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "DataOlap2008Object";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				// Same lazy, unlocked single-instance pattern as DataOlap2005Object.
				if (oOlap2008 == null)
				{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodStart(ClassName, MethodName, new object[] { "Creating DataOlap2008 object" });

					oOlap2008 = new DataOlap2008(LogClass.ServerLogRequired, LogClass.LogFileName);
				}

				return oOlap2008;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		/// <summary>
		/// Create a DataOlap2012 object.
		/// </summary>
		/// <returns>Returns a DataOlap2012 object.</returns>
		static internal DataOlap2012 DataOlap2012Object()
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "DataOlap2012Object";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				// Same lazy, unlocked single-instance pattern as DataOlap2005Object.
				if (oOlap2012 == null)
				{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodStart(ClassName, MethodName, new object[] { "Creating DataOlap2012 object" });

					oOlap2012 = new DataOlap2012(LogClass.ServerLogRequired, LogClass.LogFileName);
				}

				return oOlap2012;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		/// <summary>
		/// Create a DataOlap2014 object.
		/// </summary>
		/// <returns>Returns a DataOlap2014 object.</returns>
		static internal DataOlap2014 DataOlap2014Object()
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "DataOlap2014Object";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				// Same lazy, unlocked single-instance pattern as DataOlap2005Object.
				if (oOlap2014 == null)
				{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodStart(ClassName, MethodName, new object[] { "Creating DataOlap2014 object" });

					oOlap2014 = new DataOlap2014(LogClass.ServerLogRequired, LogClass.LogFileName);
				}

				return oOlap2014;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		#endregion

		#region Encryption/Decryption methods

		/// <summary>
		/// Returns an empty string for a null or empty input without calling the decryptor;
		/// otherwise it returns the decrypted text with leading and trailing whitespace removed.
		/// </summary>
		internal static string DecryptPassword(string EncryptedPassword)
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "DecryptPassword";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				string sPassword = string.Empty;

				if (!string.IsNullOrEmpty(EncryptedPassword))
				{
					BELMEVELEncryption objEncryption = new BELMEVELEncryption();
					sPassword = objEncryption.DecryptString(EncryptedPassword);
				}

				// Trim also strips spaces that are really part of the password, so a stored
				// password with a leading or trailing space cannot round-trip.
				return sPassword.Trim();
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		#endregion

		#region ErrorDataSet/ErrorString methods

		/// <summary>
		/// Returns a DataSet object containing an error message and stack trace.
		/// </summary>
		/// <param name="ErrorMessage">This is a description of the error encountered.</param>
		/// <param name="StackTrace">This is a string containing the stack trace of where the error occurred.</param>
		/// <returns>Returns a DataSet object containing an error message and stack trace.</returns>
		internal static DataSet ErrorDataSet(string ErrorMessage, string StackTrace)
		{
			DataSet returnData = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "ErrorDataSet";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				returnData = new DataSet();
				DataTable dtTable = returnData.Tables.Add("ErrorTable");

				dtTable.Columns.Add("ErrorMessage");
				dtTable.Columns.Add("StackTrace");

				// The row is added positionally, so the array order must match the column order
				// added above: message first, stack trace second.
				dtTable.Rows.Add(new string[] { ErrorMessage, StackTrace });

				return returnData;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				// On failure this returns whatever was built so far, which may be null or a
				// DataSet without the row, rather than throwing.
				return returnData;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		/// <summary>
		/// Returns a string object containing an error message and stack trace.
		/// </summary>
		/// <param name="ErrorMessage">This is a description of the error encountered.</param>
		/// <param name="StackTrace">This is a string containing the stack trace of where the error occurred.</param>
		/// <returns>Returns a string object containing an error message and stack trace.</returns>
		internal static string ErrorString(string ErrorMessage, string StackTrace)
		{
			StringBuilder returnData = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "ErrorString";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { });

			try
			{
				returnData = new StringBuilder();

				returnData.Append("<ErrorTable>");
				// The text is wrapped in CDATA without escaping, so a message that contains "]]>"
				// ends the section early and breaks the XML.
				returnData.Append(string.Format("<ErrorMessage><![CDATA[{0}]]></ErrorMessage>", ErrorMessage));
				returnData.Append(string.Format("<StackTrace><![CDATA[{0}]]></StackTrace>", StackTrace));
				returnData.Append("</ErrorTable>");

				return returnData.ToString();
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				// On failure this returns the partial XML built so far instead of throwing.
				return returnData.ToString();
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		#endregion

		#region SQL methods

		#region CallExecuteNonQuery

		/// <summary>
		/// Executes a Sql Command.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="Command">This is the Sql command text to be executed.</param>
		/// <returns>Returns the number of rows affected by the Sql command.</returns>
		internal static int CallExecuteNonQuery(string ServerName,
												bool UseNTSecurity,
												string LoginId,
												string Password,
												string DatabaseName, string Command)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallExecuteNonQuery";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DatabaseName,
									Command });

			try
			{
				cn = GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);

				// The connection is passed unopened; it is still closed in the finally block
				// whether or not SqlHelper opened it.
				int intRowsAffected = SqlHelper.ExecuteNonQuery(cn, CommandType.Text, Command);

				return intRowsAffected;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				// Closing in finally releases the connection even when the command fails. Close on
				// a connection that was never opened does not throw.
				if (cn != null)
					cn.Close();
			}
		}

		/// <summary>
		/// Executes a Sql Command.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used.</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="ProcedureName">This is the name of the stored procedure to execute.</param>
		/// <param name="Parameters">This is a collection of parameters to be used by the Sql command.</param>
		/// <returns>Returns the number of rows affected by the Sql command.</returns>
		internal static int CallExecuteNonQuery(string ServerName,
												bool UseNTSecurity,
												string LoginId,
												string Password,
												string DatabaseName,
												string ProcedureName, SqlParameter[] Parameters)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallExecuteNonQuery";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DatabaseName,
									ProcedureName, (Parameters == null ? 0 : Parameters.Length) });

			try
			{
				cn = GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);

				int intRowsAffected = SqlHelper.ExecuteNonQuery(cn, CommandType.StoredProcedure, ProcedureName, Parameters);

				return intRowsAffected;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}

		/// <summary>
		/// Executes a Sql Command.
		/// </summary>
		/// <param name="ProcedureName">This is the name of the stored procedure to execute.</param>
		/// <param name="Parameters">This is a collection of parameters to be used by the Sql command.</param>
		/// <returns>Returns the number of rows affected by the Sql command.</returns>
		internal static int CallExecuteNonQuery(string ProcedureName, SqlParameter[] Parameters)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallExecuteNonQuery";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { ProcedureName, (Parameters == null ? 0 : Parameters.Length) });

			try
			{
				// Uses the static Master connection settings, which must be assigned before the
				// first call; the same holds for the other overloads that take no server details.
				cn = GetConnection(MasterSqlServer, MasterUseNTSecurity, MasterSqlLoginId, MasterSqlPassword, MasterDatabase);

				int intRowsAffected = SqlHelper.ExecuteNonQuery(cn, CommandType.StoredProcedure, ProcedureName, Parameters);

				return intRowsAffected;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}

		/// <summary>
		/// Executes a Sql Script. The script is executed in a transaction.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used.</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="Script">This is the Sql script text to be executed.</param>
		/// <returns>Returns 0 once the script has been executed and committed.</returns>
		internal static int CallExecuteNonQueryTrans(string ServerName,
													bool UseNTSecurity,
													string LoginId,
													string Password,
													string DatabaseName, string Script)
		{
			SqlConnection cn = null;
			SqlTransaction tr = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallExecuteNonQueryTrans";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DatabaseName });

			try
			{
				cn = GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);
				cn.Open();
				// Every piece of the script runs on this one transaction, so either all pieces
				// commit together or a failure in any piece rolls back the ones already run.
				tr = cn.BeginTransaction();

				// The script is split on the lines that hold only GO, in any case.
				string[] sScript = GoLine.Split(Script);

				for (int i = 0; i < sScript.Length; i++)
				{
					// A piece of whitespace only is skipped.
					if (!string.IsNullOrWhiteSpace(sScript[i]))
						SqlHelper.ExecuteNonQuery(tr, CommandType.Text, sScript[i]);
				}

				tr.Commit();

				// The return value is always 0 on success; per-statement row counts are not
				// collected.
				return 0;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				// If Open or BeginTransaction failed, tr is still null and Rollback throws. That
				// exception and any rollback failure are swallowed here so the rethrow below
				// carries the original error.
				try
				{
					tr.Rollback();
				}
				catch(Exception)
				{
				}

				// A bare throw keeps the original stack trace, unlike the "throw ex" used by the
				// other methods, which resets it to this method.
				throw;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}

		#endregion

		#region CallFillDataSet
		
		/// <summary>
		/// Fills a dataset using the passed Sql Command.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used.</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="TableName">This is the default name to be used by the table mapped in the dataset.</param>
		/// <param name="cmdText">This is the Sql command text to be executed.</param>
		/// <returns>Returns a DataSet object containing the results of the Sql command.</returns>
		internal static DataSet CallFillDataSet(string ServerName,
												bool UseNTSecurity,
												string LoginId,
												string Password,
												string DatabaseName, string TableName, string cmdText)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallFillDataSet";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DatabaseName,
									TableName });

			try
			{
				DataSet ds = new DataSet(); 

				cn = GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);
				SqlHelper.FillDataset(cn, CommandType.Text, cmdText, ds, new string[] { TableName });

				return ds;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}
		
		/// <summary>
		/// Fills a dataset using the passed Sql Command.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used.</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="ProcedureName">This is the name of the stored procedure to execute.</param>
		/// <param name="TableName">This is the default name to be used by the table mapped in the dataset.</param>
		/// <param name="Parameters">This is a collection of parameters to be used by the Sql command.</param>
		/// <returns>Returns a DataSet object containing the results of the Sql command.</returns>
		internal static DataSet CallFillDataSet(string ServerName,
												bool UseNTSecurity,
												string LoginId,
												string Password,
												string DatabaseName,
												string ProcedureName, string TableName, SqlParameter[] Parameters)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallFillDataSet";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DatabaseName,
									ProcedureName,
									TableName });

			try
			{
				DataSet ds = new DataSet(); 

				cn = GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);
				SqlHelper.FillDataset(cn, CommandType.StoredProcedure, ProcedureName, ds, new string[] { TableName }, Parameters);

				return ds;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}

		/// <summary>
		/// Fills a dataset using the passed Sql Command.
		/// </summary>
		/// <param name="ProcedureName">This is the name of the stored procedure to execute.</param>
		/// <param name="TableName">This is the default name to be used by the table mapped in the dataset.</param>
		/// <param name="Parameters">This is a collection of parameters to be used by the Sql command.</param>
		/// <returns>Returns a DataSet object containing the results of the Sql command.</returns>
		internal static DataSet CallFillDataSet(string ProcedureName, string TableName, SqlParameter[] Parameters)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "CallFillDataSet";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { ProcedureName, TableName });

			try
			{
				DataSet ds = new DataSet();

				cn = GetConnection(MasterSqlServer, MasterUseNTSecurity, MasterSqlLoginId, MasterSqlPassword, MasterDatabase);
				SqlHelper.FillDataset(cn, CommandType.StoredProcedure, ProcedureName, ds, new string[] { TableName }, Parameters);

				return ds;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}

		#endregion

		#region CallExecuteScalar

		/// <summary>
		/// Executes a Sql Command.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used.</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="cmdText">This is the Sql command text to be executed.</param>
		/// <returns>This returns the first column of the first row in the resultset returned by the Sql command.</returns>
		internal static string ExecuteScalar(string ServerName,
											bool UseNTSecurity,
											string LoginId,
											string Password,
											string DatabaseName, string cmdText)
		{
			SqlConnection cn = null;

			DateTime dtStart = System.DateTime.Now;
			string MethodName = "ExecuteScalar";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DatabaseName });

			try
			{
				cn = GetConnection(ServerName, UseNTSecurity, LoginId, Password, DatabaseName);
				// A command that returns no rows, or a null first column, gives an empty string.
				return Convert.ToString(SqlHelper.ExecuteScalar(cn, CommandType.Text, cmdText));
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);

				if (cn != null)
					cn.Close();
			}
		}

		#endregion

		#region GetConnection
		/// <summary>
		/// Get a connection to a SQL database.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or SQL authentication should be used.</param>
		/// <param name="LoginId">If SQL authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If SQL authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DataBaseName">The name of the SQL database.</param>
		/// <returns>Returns a SQL connection built from a valid connection string.</returns>
		internal static SqlConnection GetConnection(string ServerName, bool UseNTSecurity, string LoginId, string Password, string DataBaseName)
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "GetConnectionString";

			// Start logging
			if (LogClass.ServerLogRequired)
				dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
					new object[] {  ServerName,
									UseNTSecurity,
									LoginId,
									"".PadRight(Password.Length, '*'),
									DataBaseName });

			try
			{
				// The builder quotes each value, so a semicolon or an equals sign in a name or
				// password stays part of that value.
				SqlConnectionStringBuilder Builder = new SqlConnectionStringBuilder();
				Builder["Data Source"] = ServerName;
				Builder["Initial Catalog"] = DataBaseName;

				if (UseNTSecurity)
				{
					// With integrated security the login id and password are not placed in the
					// connection string, so callers may pass any values for them, but they must
					// not be null because the log call above reads Password.Length.
					Builder["Integrated Security"] = "SSPI";
				}
				else
				{
					Builder["User Id"] = LoginId;
					Builder["Password"] = Password;
				}

				// The connection is returned unopened. Callers either open it themselves, as
				// CallExecuteNonQueryTrans does, or pass it to SqlHelper, and every caller closes
				// it in its finally block.
				return new SqlConnection(Builder.ConnectionString);
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw ex;
			}
			finally
			{
				// End logging
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
			}
		}

		#endregion
		#region Parameter methods

		/// <summary>
		/// Create a new parameter for Sql Command.
		/// </summary>
		/// <param name="Name">The name of the parameter.</param>
		/// <param name="dbType">The data type for the parameter.</param>
		/// <param name="Value">The value of the parameter.</param>
		/// <returns>Returns a Sql parameter with the given data type, name and value.</returns>
		internal static SqlParameter NewParameter(string Name, SqlDbType dbType, object Value)
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "NewParameter";

			try
			{
				// This is the only method here that does not write start and end log entries; it
				// logs only when creating the parameter fails.
				SqlParameter oParameter = new SqlParameter(Name, dbType);
				oParameter.Value = Value;

				return oParameter;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw;
			}
		}

		/// <summary>
		/// Create a new parameter for Sql Command.
		/// </summary>
		/// <param name="Name">The name of the parameter.</param>
		/// <param name="dbType">The data type for the parameter.</param>
		/// <param name="Size">The length of the parameter.</param>
		/// <param name="Value">The value of the parameter.</param>
		/// <returns>Returns a Sql parameter with the given data type, name, size and value.</returns>
		internal static SqlParameter NewParameter(string Name, SqlDbType dbType, int Size, object Value)
		{
			DateTime dtStart = System.DateTime.Now;
			string MethodName = "NewParameter";

			try
			{
				SqlParameter oParameter = new SqlParameter(Name, dbType, Size);
				oParameter.Value = Value;

				return oParameter;
			}
			catch (Exception ex)
			{
				if (LogClass.ServerLogRequired)
					LogClass.WriteMethodException(ClassName, MethodName, ex.Message, dtStart);

				throw;
			}
		}

		#endregion
		#region Save SQL scripts

		/// <summary>
		/// Saves the passed Sql Script to disk at the location defined by SaveScriptFileName.
		/// The file is created if it does not exist, otherwise the script is appended to it.
		/// </summary>
		/// <param name="ServerName">The name of the SQL server.</param>
		/// <param name="UseNTSecurity">A value indicating whether Windows or Sql authentication should be used.</param>
		/// <param name="LoginId">If Sql authentication is used then this is the login id.  This is ignored if Windows authentication is used.</param>
		/// <param name="Password">If Sql authentication is used then this is the password.  This is ignored if Windows authentication is used.</param>
		/// <param name="DatabaseName">The name of the SQL database.</param>
		/// <param name="Script">This is the Sql script text to be executed.</param>
		/// <param name="SplitScript">A value indicating whether the script should be split on the lines that hold only "GO".  This will normally be false only for CALL type Sql scripts.</param>
		internal static void SaveSqlScriptToDisk(string ServerName,
												bool UseNTSecurity,
												string LoginId,
												string Password,
												string DatabaseName,
												string Script, bool SplitScript)
		{
			// Is any SQL saving required?
			if (!string.IsNullOrEmpty(Helper.SaveScriptFileName))
			{
				// Width is the fixed banner width in characters. Left is the label prefix width
				// plus the closing "--", and every padded line depends on the pair.
				int Width = 100;
				int Left = 23;

				StringBuilder sbData = new StringBuilder();

				// Write top of file data
				sbData.Append("".PadRight(Width, '-') + Environment.NewLine);
				// The padding keeps each banner line Width characters wide: "--  Script start" is
				// 16 characters plus the closing "--", so Width - 18 = 82 spaces.
				sbData.Append(string.Format("--  Script start{0}--{1}", "".PadRight(Width - 18, ' '), Environment.NewLine));
				// Left is the width of the label prefix plus the closing "--", 21 + 2 = 23. With
				// Width 100 and a 10-character value, 100 - 23 - 10 = 67 spaces are added. A value
				// longer than 77 characters gives a negative width, and PadRight throws.
				sbData.Append(string.Format("--  Date:            {0}{1}--{2}", DateTime.Now.ToShortDateString(), "".PadRight(Width - Left - DateTime.Now.ToShortDateString().Length, ' '), Environment.NewLine));
				sbData.Append(string.Format("--  Time:            {0}{1}--{2}", DateTime.Now.ToShortTimeString(), "".PadRight(Width - Left - DateTime.Now.ToShortTimeString().Length, ' '), Environment.NewLine));
				sbData.Append(string.Format("--  SQL Server:      {0}{1}--{2}", ServerName, "".PadRight(Width - Left - ServerName.Length, ' '), Environment.NewLine));
				sbData.Append(string.Format("--  Database name:   {0}{1}--{2}", DatabaseName, "".PadRight(Width - Left - DatabaseName.Length, ' '), Environment.NewLine));
				sbData.Append(string.Format("--  Use NT Security: {0}{1}--{2}", UseNTSecurity, "".PadRight(Width - Left - UseNTSecurity.ToString().Length, ' '), Environment.NewLine));
				// LoginId must not be null even under integrated security, because its Length is
				// read here.
				sbData.Append(string.Format("--  SQL User:        {0}{1}--{2}", LoginId, "".PadRight(Width - Left - LoginId.Length, ' '), Environment.NewLine));
				// The password is written only as asterisks of the same length, so the file shows
				// how long the password is but not its content.
				sbData.Append(string.Format("--  SQL Password:    {0}{1}--{2}", "".PadRight(Password.Length, '*'), "".PadRight(Width - Left - Password.Length, ' '), Environment.NewLine));

				if (SplitScript)
				{
					sbData.Append(string.Format("--{0}--{1}", "".PadRight(Width - 4, ' '), Environment.NewLine));
					sbData.Append("--  Script will be split on the GO statement and each part executed individually.");
					// The sentence above is 82 characters, so Width - 83 pads it to 99 and the
					// closing "--" overruns the 100-character frame by one.
					sbData.Append("".PadRight(Width - 83, ' ') + "--" + Environment.NewLine);
				}


				sbData.Append("".PadRight(Width, '-') + Environment.NewLine);

				// Write SQL script
				sbData.Append(Environment.NewLine);
				sbData.Append(Script + Environment.NewLine);
				sbData.Append(Environment.NewLine);

				sbData.Append("".PadRight(Width, '-') + Environment.NewLine);
				// "--  Script end" is 14 characters plus the closing "--", hence Width - 16.
				sbData.Append(string.Format("--  Script end{0}--{1}", "".PadRight(Width - 16, ' '), Environment.NewLine));
				sbData.Append("".PadRight(Width, '-') + Environment.NewLine);

				// Write data to log file
				StreamWriter swLog = new StreamWriter(Helper.SaveScriptFileName, true);
				// WriteLine adds one more line break after the closing rule, leaving a blank line
				// between consecutive script blocks.
				swLog.WriteLine(sbData.ToString());
				swLog.Close();
			}
		}

		#endregion
		#endregion
	}
}
