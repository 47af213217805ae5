/*
 * Wraps the CompanyMaster stored procedures: unfiltered select, selects by id or by code, an
 * eleven-field update, and deletes by id or by code. Each method builds SqlParameters, calls
 * Helper with a procedure name, and turns any exception into a Helper error DataSet or error
 * string instead of throwing. The Select overloads share sysaf_CompanyMaster_Select and the Delete
 * overloads share sysaf_CompanyMaster_Delete; each overload differs only in the parameter it
 * sends. While LogClass.ServerLogRequired is on, each call writes start, exception and end entries
 * under MasterDb's log name followed by .CompanyClass.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Utilities;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
	public partial class MasterDb
	{
		public class CompanyClass
		{
			private static string ClassName = MasterDb.ClassName + ".CompanyClass";

			public CompanyClass()	{}
			
			/// <summary>
			/// Passes null instead of a parameter array, so sysaf_CompanyMaster_Select runs with
			/// neither of the filter parameters the overloads below send.
			/// </summary>
			public DataSet SelectAll()
			{
				// Holds DateTime.Now only so start is assigned when logging is off; with logging
				// on, the time WriteMethodStart returns replaces it and goes to the later log
				// calls.
				DateTime start = DateTime.Now;
				const string MethodName = "SelectAll";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName);
				}
				try
				{					
					return Helper.CallFillDataSet("sysaf_CompanyMaster_Select", "CompanyDetails", null);
				}
				catch (Exception ex)
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
					}
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
				}
				finally
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}

			public DataSet Select(int CompanyId)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Select";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CompanyId);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Company_Id", SqlDbType.BigInt, CompanyId);
					
					return Helper.CallFillDataSet("sysaf_CompanyMaster_Select", "CompanyDetails", SqlParams);
				}
				catch (Exception ex)
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
					}
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
				}
				finally
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}

			public DataSet Select(string CompanyCode)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Select";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CompanyCode);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Company_Code", SqlDbType.VarChar, 10, CompanyCode);
					
					return Helper.CallFillDataSet("sysaf_CompanyMaster_Select", "CompanyDetails", SqlParams);
				}
				catch (Exception ex)
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
					}
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
				}
				finally
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}
			
			/// <summary>
			/// Sends every company field to sysaf_CompanyMaster_Update and returns the rows it
			/// selects as CompanyDetails. The three flags go as Bit; string fields carry declared
			/// sizes of 10 for code and version and 50 for the rest.
			/// </summary>
			public DataSet Update(int CompanyId, string CompanyCode, string Description, string SqlServer, bool UseNtSecurity, string LoginId, string Password, string Database, bool Enabled, bool OperCredentials, string Version)
			{  
				DateTime start = DateTime.Now;
				const string MethodName = "Update";
				if (LogClass.ServerLogRequired)
				{
					// The password is logged only as asterisks of the same length, e.g. "abc" is
					// logged as "***"; a null Password is logged as "".
					start = LogClass.WriteMethodStart(ClassName, MethodName, CompanyId, CompanyCode, Description, SqlServer, UseNtSecurity, LoginId, "".PadRight(Password == null ? 0 : Password.Length,'*'), Database, Enabled, OperCredentials, Version);
				}
				try
				{
					// Eleven slots for the eleven parameters filled below; a new field needs both
					// a larger array and a new index.
					SqlParameter[] SqlParams = new SqlParameter[11];
					SqlParams[0] = Helper.NewParameter("@Company_Id", SqlDbType.BigInt, CompanyId);
					SqlParams[1] = Helper.NewParameter("@Company_Code", SqlDbType.VarChar, 10, CompanyCode);
					SqlParams[2] = Helper.NewParameter("@Company_LocalDescription", SqlDbType.VarChar, 50, Description);
					SqlParams[3] = Helper.NewParameter("@Company_SQLServer", SqlDbType.VarChar, 50, SqlServer);
					SqlParams[4] = Helper.NewParameter("@Company_UseNtSecurity", SqlDbType.Bit, UseNtSecurity);
					SqlParams[5] = Helper.NewParameter("@Company_SQLLoginId", SqlDbType.VarChar, 50, LoginId);
					// The password reaches the procedure as given; only the start log entry above
					// masks it.
					SqlParams[6] = Helper.NewParameter("@Company_SQLPassword", SqlDbType.VarChar, 50, Password);
					SqlParams[7] = Helper.NewParameter("@Company_Database", SqlDbType.VarChar, 50, Database);
					SqlParams[8] = Helper.NewParameter("@Company_Enabled", SqlDbType.Bit, Enabled);
					SqlParams[9] = Helper.NewParameter("@Company_UseOperCredentials", SqlDbType.Bit, OperCredentials);
					SqlParams[10] = Helper.NewParameter("@Company_Version", SqlDbType.VarChar, 10, Version);

					return Helper.CallFillDataSet("sysaf_CompanyMaster_Update", "CompanyDetails", SqlParams);
				}
				catch (Exception ex)
				{
					// No exception escapes; the caller gets the message and stack trace inside the
					// DataSet from Helper.ErrorDataSet and must inspect it.
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
					}
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
				}
				finally
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}	
			
			public string Delete(int CompanyId)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Delete";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CompanyId);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Company_Id", SqlDbType.BigInt, CompanyId);
					Helper.CallExecuteNonQuery("sysaf_CompanyMaster_Delete", SqlParams);

					return string.Empty;
				}
				catch (Exception ex)
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
					}
					return Helper.ErrorString(ex.Message, ex.StackTrace);
				}
				finally
				{
					// Runs on both the success and the error return, so every start entry gets a
					// matching end entry.
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}	

			public string Delete(string CompanyCode)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Delete";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CompanyCode);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Company_Code", SqlDbType.VarChar, 10, CompanyCode);
					Helper.CallExecuteNonQuery("sysaf_CompanyMaster_Delete", SqlParams);
					
					return string.Empty;
				}
				catch (Exception ex)
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodException(ClassName, MethodName, ex.Message, start);
					}
					return Helper.ErrorString(ex.Message, ex.StackTrace);
				}
				finally
				{
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}
		}
	}
}
