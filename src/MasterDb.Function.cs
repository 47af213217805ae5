using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
	{
	public partial class MasterDb
		{
		/// <summary>
		/// Wraps the function master stored procedures. Every method catches its own exceptions:
		/// data-set methods return Helper.ErrorDataSet and Delete returns an error string. Callers
		/// must inspect the result rather than rely on an exception.
		/// </summary>
		public class FunctionClass
			{
			/// <summary>
			/// Prefixed with MasterDb.ClassName so log entries show the nesting path of this class.
			/// </summary>
			private static string ClassName = MasterDb.ClassName + ".FunctionClass";

			/// <summary>
			/// Initializes a new instance of the FunctionClass class.
			/// </summary>
			public FunctionClass ()
				{
				}

			/// <summary>
			/// Returns all the "Function" rows.
			/// </summary>
			/// <returns>DataSet.</returns>
			public DataSet SelectAll ()
				{
				#region Method Code

				// Logged as the method name. It must match what log readers search for.
				const string METHOD = "SelectAll";

				// When server logging is off, DateTime.Now is only a placeholder. The logging
				// calls that would read startTime are skipped under the same flag.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD) : DateTime.Now;

				// Nothing is rethrown from this block. Any failure in the helper or the procedure
				// becomes an error data set.
				try
					{
					#region Call Record Procedure

					// The same procedure as the keyed Select overloads, called with no parameters.
					// Only the parameters passed differ between "all rows" and "one row".
					return Helper.CallFillDataSet(
						"sysaf_FunctionMaster_Select", // Procedure
						"FunctionDetails", // DataTableName
						null); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					// Logging is guarded by the same flag as at start, so exception and end
					// entries appear only when a start entry was written.
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					// Message and stack trace go back to the caller inside a DataSet instead of an
					// exception.
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
				finally
					{
					// The finally block also runs after the catch. A failed call therefore logs
					// both an exception entry and an end entry.
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // SelectAll

			/// <summary>
			/// Returns the "Function" record identified by the FunctionId provided.
			/// </summary>
			/// <param name="FunctionId">A Int32 containing the FunctionId of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (Int32 FunctionId)
				{
				#region Method Code

				// Both Select overloads log as "Select". Only the logged argument tells them
				// apart.
				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, FunctionId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The Int32 id is sent as BigInt. Widening to 64 bits always fits, so every
					// Int32 value is accepted.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Function_Id", SqlDbType.BigInt, FunctionId),
						};

					return Helper.CallFillDataSet(
						"sysaf_FunctionMaster_Select", // Procedure
						"FunctionDetails", // DataTableName
						parameters); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Select

			/// <summary>
			/// Returns the "Function" record identified by the FunctionName provided.
			/// </summary>
			/// <param name="FunctionName">A String containing the FunctionName of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (String FunctionName)
				{
				#region Method Code

				const string METHOD = "Select";

				// The name is logged as passed, including null.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, FunctionName) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The size is 50. ADO.NET sends at most Size characters for a sized VarChar
					// input, so a longer name is cut to 50 before the lookup.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Function_Name", SqlDbType.VarChar, 50, FunctionName),
						};

					return Helper.CallFillDataSet(
						"sysaf_FunctionMaster_Select", // Procedure
						"FunctionDetails", // DataTableName
						parameters); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Select

			/// <summary>
			/// Updates the "Function" record specified by the FunctionId.
			/// </summary>
			/// <param name="FunctionId">A Int32 containing the FunctionId of the record to be updated.</param>
			/// <param name="FunctionName">A String containing the FunctionName of the record to be updated.</param>
			/// <returns>DataSet.</returns>
			public DataSet Update (Int32 FunctionId, String FunctionName)
				{
				#region Method Code

				const string METHOD = "Update";

				// Both arguments are logged, in signature order.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, FunctionId, FunctionName) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Function_Id", SqlDbType.BigInt, FunctionId),
						Helper.NewParameter("@Function_Name", SqlDbType.VarChar, 50, FunctionName),
						};

					// The update goes through CallFillDataSet, not a non-query call. Whatever rows
					// the update procedure returns are handed back under the table name
					// "FunctionDetails".
					return Helper.CallFillDataSet(
						"sysaf_FunctionMaster_Update", // Procedure
						"FunctionDetails", // DataTableName
						parameters); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Update

			/// <summary>
			/// Delete the "Function" record specified by the FunctionId.
			/// </summary>
			/// <param name="FunctionId">A Int32 containing the FunctionId of the record to be deleted.</param>
			/// <returns>String containing any error message or empty if no errors occurred.</returns>
			public String Delete (Int32 FunctionId)
				{
				#region Method Code

				// Delete returns a string, not a DataSet: empty on success, error text on failure.
				const string METHOD = "Delete";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, FunctionId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Function_Id", SqlDbType.BigInt, FunctionId),
						};

					// Rows affected are not examined. Deleting an id that does not exist still
					// returns String.Empty, unless the procedure raises an error.
					Helper.CallExecuteNonQuery (
						"sysaf_FunctionMaster_Delete", // Procedure
						parameters); // Parameters

					// Callers treat an empty string as success, so success must never return null
					// or any text.
					return String.Empty;

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					// ErrorString builds the failure text from the message and stack trace. A
					// non-empty result always means the call failed.
					return Helper.ErrorString(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Delete
			} // FunctionClass
		} // MasterDb
	} // BELMEVEL.Analytics.BusinessObjects
