using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
	{
	public partial class MasterDb
		{
		/// <summary>
		/// Wraps the script master procedures. Scripts can be looked up by id, by name, by type, or
		/// by type and name together, all through one select procedure.
		/// </summary>
		public class ScriptsClass
			{
			/// <summary>
			/// Log prefix for this class.
			/// </summary>
			private static string ClassName = MasterDb.ClassName + ".ScriptsClass";

			/// <summary>
			/// Initializes a new instance of the ScriptsClass class.
			/// </summary>
			public ScriptsClass ()
				{
				}

			/// <summary>
			/// Returns all the Script records.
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

					// No parameters are passed, so all script rows are requested.
					return Helper.CallFillDataSet(
						"sysaf_ScriptMaster_Select", // Procedure
						"ScriptDetails", // DataTableName
						null); // Parameters

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException(ClassName, METHOD, ex.Message, startTime);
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
			/// Returns the Script record identified by the ScriptId provided.
			/// </summary>
			/// <param name="ScriptId">A Int32 containing the ScriptId of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (Int32 ScriptId)
				{
				#region Method Code

				// Four lookups in this class share the "Select" log name. Only SelectType logs
				// differently.
				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, ScriptId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// The id is widened to BigInt.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Script_Id", SqlDbType.BigInt, ScriptId),
						};

					return Helper.CallFillDataSet(
						"sysaf_ScriptMaster_Select", // Procedure
						"ScriptDetails", // DataTableName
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
			/// Returns the Script record identified by the Name provided.
			/// </summary>
			/// <param name="Name">A String containing the Name of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (String Name)
				{
				#region Method Code

				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, Name) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// Only @Script_Name is sent. The type is not constrained by this overload.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Script_Name", SqlDbType.VarChar, 50, Name),
						};

					return Helper.CallFillDataSet(
						"sysaf_ScriptMaster_Select", // Procedure
						"ScriptDetails", // DataTableName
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
			/// Returns the Script record identified by the Type and Name provided.
			/// </summary>
			/// <param name="Type">A String containing the Type of the record to be returned.</param>
			/// <param name="Name">A String containing the Name of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet Select (String Type, String Name)
				{
				#region Method Code

				const string METHOD = "Select";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, Type, Name) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// Type and name are both sent, each cut to 50 characters, to narrow the lookup
					// to a name within one type.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Script_Type", SqlDbType.VarChar, 50, Type),
						Helper.NewParameter("@Script_Name", SqlDbType.VarChar, 50, Name),
						};

					return Helper.CallFillDataSet(
						"sysaf_ScriptMaster_Select", // Procedure
						"ScriptDetails", // DataTableName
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
			/// Returns the Script record identified by the Type provided.
			/// </summary>
			/// <param name="Type">A String containing the Type of the record to be returned.</param>
			/// <returns>DataSet.</returns>
			public DataSet SelectType (String Type)
				{
				#region Method Code

				// Has its own log name, unlike the Select overloads, because a one-string overload
				// already exists for Name.
				const string METHOD = "SelectType";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, Type) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// Only @Script_Type is sent, so this may return several scripts of one type.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Script_Type", SqlDbType.VarChar, 50, Type),
						};

					return Helper.CallFillDataSet(
						"sysaf_ScriptMaster_Select", // Procedure
						"ScriptDetails", // DataTableName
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
				} // SelectType

			/// <summary>
			/// Update a Script record.
			/// </summary>
			/// <param name="ScriptId">A Int32 containing the ScriptId of the record to be updated.</param>
			/// <param name="Type">A String containing the Type of the record to be updated.</param>
			/// <param name="Name">A String containing the Name of the record to be updated.</param>
			/// <param name="Description">A String containing the Description of the record to be updated.</param>
			/// <param name="SQLVersion">A String containing the SQLVersion of the record to be updated.</param>
			/// <param name="Content">A String containing the Content of the record to be updated.</param>
			/// <param name="SiteRelease">A String containing the SiteRelease of the record to be updated.</param>
			/// <param name="SiteVersion">A Int32 containing the SiteVersion of the record to be updated.</param>
			/// <returns>DataSet.</returns>
			public DataSet Update (Int32 ScriptId, String Type, String Name, String Description, String SQLVersion, String Content, String SiteRelease, Int32 SiteVersion)
				{
				#region Method Code

				const string METHOD = "Update";

				// Only the first five arguments are logged. Content, SiteRelease and SiteVersion
				// do not appear in the start entry.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, ScriptId, Type, Name, Description, SQLVersion) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					// SQLVersion is fixed-length Char(4). Description is limited to 250 characters
					// and SiteRelease to 10. Content is sent as Text without a size.
					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Script_Id", SqlDbType.BigInt, ScriptId),
						Helper.NewParameter("@Script_Type", SqlDbType.VarChar, 50, Type),
						Helper.NewParameter("@Script_Name", SqlDbType.VarChar, 50, Name),
						Helper.NewParameter("@Script_Description", SqlDbType.VarChar, 250, Description),
						Helper.NewParameter("@Script_SQLVersion", SqlDbType.Char, 4, SQLVersion),
						Helper.NewParameter("@Script_Content", SqlDbType.Text, Content),
						Helper.NewParameter("@Script_SiteRelease", SqlDbType.VarChar, 10, SiteRelease),
						Helper.NewParameter("@Script_SiteVersion", SqlDbType.Int, SiteVersion),
						};

					// Returns the update procedure's result rows under "ScriptDetails".
					return Helper.CallFillDataSet(
						"sysaf_ScriptMaster_Update", // Procedure
						"ScriptDetails", // DataTableName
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
			/// Delete the Script record specified by the ScriptId.
			/// </summary>
			/// <param name="ScriptId">A Int32 containing the ScriptId of the record to be deleted.</param>
			/// <returns>String containing any error message or empty if no errors occurred.</returns>
			public String Delete (Int32 ScriptId)
				{
				#region Method Code

				// Returns the empty string on success and error text on failure.
				const string METHOD = "Delete";

				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, ScriptId) : DateTime.Now;

				try
					{
					#region Call Record Procedure

					SqlParameter[] parameters = new SqlParameter[]
						{
						Helper.NewParameter("@Script_Id", SqlDbType.BigInt, ScriptId),
						};

					// Rows affected are discarded, so a missing id is not reported by this code.
					Helper.CallExecuteNonQuery (
						"sysaf_ScriptMaster_Delete", // Procedure
						parameters); // Parameters

					// Empty means success to callers. Keep this exact value.
					return String.Empty;

					#endregion
					}
				catch (Exception ex)
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
					// Failure text includes the stack trace.
					return Helper.ErrorString(ex.Message, ex.StackTrace);
					}
				finally
					{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
					}

				#endregion
				} // Delete
			} // ScriptsClass
		} // MasterDb
	} // BELMEVEL.Analytics.BusinessObjects
