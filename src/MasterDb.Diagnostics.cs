using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
	{
	public partial class MasterDb
		{
		/// <summary>
		/// Wraps the diagnostic master procedures. Update carries the script text along with the
		/// descriptive fields.
		/// </summary>
		public class DiagnosticsClass
			{
			/// <summary>
			/// Log prefix for this class.
			/// </summary>
			private static string ClassName = MasterDb.ClassName + ".DiagnosticsClass";

			/// <summary>
			/// Initializes a new instance of the DiagnosticsClass class.
			/// </summary>
			public DiagnosticsClass ()
				{
				}

			/// <summary>
			/// Returns all the "Diagnostic" rows.
			/// </summary>
			/// <returns>DataSet.</returns>
			public DataSet SelectAll ()
				{
				#region Method Code

				const string METHOD = "SelectAll";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// With parameters left null, the same procedure as the keyed lookups is asked
					// for all diagnostics.
					return Helper.CallFillDataSet(
						"sysaf_DiagnosticMaster_Select", // Procedure
						"DiagnosticDetails", // DataTableName
						null); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException(ClassName, METHOD, ex.Message, startTime);
					// The error data set replaces an exception. Callers must check for it.
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd(ClassName, METHOD, startTime);
					}

				#endregion
				} // SelectAll

			/// <summary>
			/// Returns the "Diagnostic" record identified by the DiagnosticId provided.
			/// </summary>
			/// <param name="DiagnosticId">A Int32 containing the DiagnosticId of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (Int32 DiagnosticId)
				{
				#region Method Code

				// Shared "Select" log name for both overloads.
				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DiagnosticId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The id is widened from Int32 to BigInt.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Diagnostic_Id", SqlDbType.BigInt, DiagnosticId),
						};

					return Helper.CallFillDataSet(
						"sysaf_DiagnosticMaster_Select", // Procedure
						"DiagnosticDetails", // DataTableName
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
			/// Returns the "Diagnostic" record identified by the Description provided.
			/// </summary>
			/// <param name="Description">A String containing the Description of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (String Description)
				{
				#region Method Code

				const string METHOD = "Select";

				// The description is the logged argument, so log lines for this overload show free
				// text rather than an id.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, Description) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The description lookup uses a size of 100, twice the name size used
					// elsewhere. Longer text is cut to 100 characters.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Diagnostic_Description", SqlDbType.VarChar, 100, Description),
						};

					return Helper.CallFillDataSet(
						"sysaf_DiagnosticMaster_Select", // Procedure
						"DiagnosticDetails", // DataTableName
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
			/// Updates the "Diagnostic" record specified by the DiagnosticId.
			/// </summary>
			/// <param name="DiagnosticId">A Int32 containing the DiagnosticId of the record to be updated.</param>
			/// <param name="DiagnosticDescription">A String containing the Description of the record to be updated.</param>
			/// <param name="Type">A String containing the Type of the record to be updated.</param>
			/// <param name="Target">A String containing the Target of the record to be updated.</param>
			/// <param name="StandardScript">A Boolean containing the StandardScript of the record to be updated.</param>
			/// <param name="ReturnType">A String containing the ReturnType of the record to be updated.</param>
			/// <param name="Script">A String containing the Script of the record to be updated.</param>
			/// <returns>DataSet.</returns>
			public DataSet Update (Int32 DiagnosticId, String DiagnosticDescription, String Type, String Target, String ReturnType, Boolean StandardScript, String Script)
				{
				#region Method Code

				const string METHOD = "Update";

				// The logged arguments run in the order StandardScript, ReturnType, which differs
				// from the signature order. The Script text is not logged.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DiagnosticId, DiagnosticDescription, Type, Target, StandardScript, ReturnType) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// Sizes here: description 100, type and target 50, return type 10. ADO.NET
					// cuts longer strings to these lengths. Script is sent as Text with no size.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Diagnostic_Id", SqlDbType.BigInt, DiagnosticId),
						Helper.NewParameter("@Diagnostic_Description", SqlDbType.VarChar, 100, DiagnosticDescription),
						Helper.NewParameter("@Diagnostic_Type", SqlDbType.VarChar, 50, Type),
						Helper.NewParameter("@Diagnostic_Target", SqlDbType.VarChar, 50, Target),
						Helper.NewParameter("@Diagnostic_ReturnType", SqlDbType.VarChar, 10, ReturnType),
						Helper.NewParameter("@Diagnostic_StandardScript", SqlDbType.Bit, StandardScript),
						Helper.NewParameter("@Diagnostic_Script", SqlDbType.Text, Script),
						};

					// The update returns the procedure's result rows under "DiagnosticDetails".
					return Helper.CallFillDataSet(
						"sysaf_DiagnosticMaster_Update", // Procedure
						"DiagnosticDetails", // DataTableName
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
			/// Delete the "Diagnostic" record specified by the DiagnosticId.
			/// </summary>
			/// <param name="DiagnosticId">A Int32 containing the DiagnosticId of the record to be deleted.</param>
			/// <returns>String containing any error message or empty if no errors occurred.</returns>
			public String Delete (Int32 DiagnosticId)
				{
				#region Method Code

				// Returns an empty string on success and error text on failure.
				const string METHOD = "Delete";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DiagnosticId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Diagnostic_Id", SqlDbType.BigInt, DiagnosticId),
						};

					// Rows affected are not checked. Deleting an absent id still returns
					// String.Empty unless the procedure raises an error.
					Helper.CallExecuteNonQuery (
						"sysaf_DiagnosticMaster_Delete", // Procedure
						parameters); // Parameters

					// Callers read an empty string as success.
					return String.Empty;

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					// Failure text carries the message and stack trace.
					return Helper.ErrorString(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Delete
			} // DiagnosticsClass
		} // MasterDb
	} // BELMEVEL.Analytics.BusinessObjects
