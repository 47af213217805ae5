using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
	{
	public partial class MasterDb
		{
		/// <summary>
		/// Wraps the dimension master procedures using the same pattern as FunctionClass: one
		/// select procedure with optional keys, plus update and delete.
		/// </summary>
		public class DimensionClass
			{
			/// <summary>
			/// Log prefix for every entry written by this class.
			/// </summary>
			private static string ClassName = MasterDb.ClassName + ".DimensionClass";

			/// <summary>
			/// Initializes a new instance of the DimensionClass class.
			/// </summary>
			public DimensionClass ()
				{
				}

			/// <summary>
			/// Returns all the "Dimension" rows.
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

					// No parameters are passed, so all dimension rows are requested from the same
					// procedure that the keyed lookups use.
					return Helper.CallFillDataSet(
						"sysaf_DimensionMaster_Select", // Procedure
						"DimensionDetails", // DataTableName
						null); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					// Guarded by the same flag used at start, so the log contains no exception
					// entry without a matching start entry.
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException(ClassName, METHOD, ex.Message, startTime);
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
					}
				finally
					{
					// Runs after both the successful return and the catch. The end entry is
					// therefore written on every path while logging is on.
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd(ClassName, METHOD, startTime);
					}

				#endregion
				} // SelectAll

			/// <summary>
			/// Returns the "Dimension" record identified by the DimensionId provided.
			/// </summary>
			/// <param name="DimensionId">A Int32 containing the DimensionId of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (Int32 DimensionId)
				{
				#region Method Code

				// Both Select overloads share this log name. The logged argument shows which one
				// ran.
				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DimensionId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The Int32 id is widened to BigInt. No id value can overflow this parameter.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Dimension_Id", SqlDbType.BigInt, DimensionId),
						};

					return Helper.CallFillDataSet(
						"sysaf_DimensionMaster_Select", // Procedure
						"DimensionDetails", // DataTableName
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
			/// Returns the "Dimension" record identified by the DimensionName provided.
			/// </summary>
			/// <param name="DimensionName">A String containing the DimensionName of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (String DimensionName)
				{
				#region Method Code

				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DimensionName) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The name is limited to 50 characters by the parameter Size. A longer name is
					// cut before the lookup.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Dimension_Name", SqlDbType.VarChar, 50, DimensionName),
						};

					return Helper.CallFillDataSet(
						"sysaf_DimensionMaster_Select", // Procedure
						"DimensionDetails", // DataTableName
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
			/// Updates the "Dimension" record specified by the DimensionId.
			/// </summary>
			/// <param name="DimensionId">A Int32 containing the DimensionId of the record to be updated.</param>
			/// <param name="DimensionName">A String containing the DimensionName of the record to be updated.</param>
			/// <returns>DataSet.</returns>
			public DataSet Update (Int32 DimensionId, String DimensionName)
				{
				#region Method Code

				// Logged as "Update" with the id and the new name.
				const string METHOD = "Update";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DimensionId, DimensionName) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Dimension_Id", SqlDbType.BigInt, DimensionId),
						Helper.NewParameter("@Dimension_Name", SqlDbType.VarChar, 50, DimensionName),
						};

					// The update returns a DataSet built from whatever the update procedure
					// selects, under "DimensionDetails".
					return Helper.CallFillDataSet(
						"sysaf_DimensionMaster_Update", // Procedure
						"DimensionDetails", // DataTableName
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
			/// Delete the "Dimension" record specified by the DimensionId.
			/// </summary>
			/// <param name="DimensionId">A Int32 containing the DimensionId of the record to be deleted.</param>
			/// <returns>String containing any error message or empty if no errors occurred.</returns>
			public String Delete (Int32 DimensionId)
				{
				#region Method Code

				// Returns the empty string on success and error text on failure, never a DataSet.
				const string METHOD = "Delete";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DimensionId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Dimension_Id", SqlDbType.BigInt, DimensionId),
						};

					// The rows-affected count is discarded. A missing id is not reported as an
					// error by this code.
					Helper.CallExecuteNonQuery (
						"sysaf_DimensionMaster_Delete", // Procedure
						parameters); // Parameters

					// Empty means success to callers. Keep this exact value.
					return String.Empty;

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					// Failure text includes the stack trace from the exception.
					return Helper.ErrorString(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Delete
			} // DimensionClass
		} // MasterDb
	} // BELMEVEL.Analytics.BusinessObjects
