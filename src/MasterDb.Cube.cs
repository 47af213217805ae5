/*
 * Wraps the cube stored procedures. CubeClass selects, updates and deletes cube master rows, and
 * two nested classes read cube procedures and cube dimensions. Callers reach the nested classes
 * through the CubeProcedure and CubeDimension fields, which the constructor fills. Each method
 * builds SqlParameters, calls Helper with a procedure and result table name, and returns its
 * result or a Helper error value instead of throwing. Log entries are written only while
 * LogClass.ServerLogRequired is on, under a dotted class name built down from MasterDb's.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Utilities;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
	public partial class MasterDb
	{
		public partial class CubeClass
		{
			/// <summary>
			/// The nested classes build their own log names from this one.
			/// </summary>
			private static string ClassName = MasterDb.ClassName + ".CubeClass";

			/// <summary>
			/// Both fields are filled by the constructor, so a caller can go straight to calls such
			/// as cube.CubeProcedure.SelectAll() or cube.CubeDimension.SelectAll().
			/// </summary>
			public CubeProceduresClass CubeProcedure;
			public CubeDimensionsClass CubeDimension;

			public CubeClass()
			{
				CubeProcedure = new CubeProceduresClass();
				CubeDimension = new CubeDimensionsClass();
			}

			public class CubeProceduresClass
			{
                /// <summary>
                /// Sits one level below CubeClass's log name, giving MasterDb's name followed by
                /// .CubeClass.CubeProceduresClass.
                /// </summary>
                private static string ClassName = CubeClass.ClassName + ".CubeProceduresClass";

				public CubeProceduresClass()	{}
			
				/// <summary>
				/// Null parameter array: the procedure runs with neither of the id parameters the
				/// two methods below send.
				/// </summary>
				public DataSet SelectAll()
				{
					// Assigned first so catch and finally can pass start on even when logging is
					// off; with logging on, WriteMethodStart's returned time replaces it.
					DateTime start = DateTime.Now;
					const string MethodName = "SelectAll";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName);
					}
					try
					{					
						return Helper.CallFillDataSet("sysaf_CubeProcedures_Select", "CubeProcedureDetails", null);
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
			
				public DataSet Select(int CubeId)
				{
					DateTime start = DateTime.Now;
					const string MethodName = "Select";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName, CubeId);
					}
					try
					{
						SqlParameter[] SqlParams = new SqlParameter[1];
						SqlParams[0] = Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, CubeId);

						return Helper.CallFillDataSet("sysaf_CubeProcedures_Select", "CubeProcedureDetails", SqlParams);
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
				/// Logs under its own method name, SelectByProcedure, so its entries stay distinct
				/// from Select even though both call the same procedure.
				/// </summary>
				public DataSet SelectByProcedure(int ProcedureId)
				{
					DateTime start = DateTime.Now;
					const string MethodName = "SelectByProcedure";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName, ProcedureId);
					}
					try
					{
						SqlParameter[] SqlParams = new SqlParameter[1];
						SqlParams[0] = Helper.NewParameter("@CubeProc_Id", SqlDbType.BigInt, ProcedureId);

						return Helper.CallFillDataSet("sysaf_CubeProcedures_Select", "CubeProcedureDetails", SqlParams);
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
			}			

			public partial class CubeDimensionsClass
			{
				/// <summary>
				/// Its ClassName, declared in its other part, nests under CubeClass's name.
				/// </summary>
				public CubeDimensionsClass()	{}
			
				/// <summary>
				/// Reads sysaf_CubeDimensions_Select with a null parameter array into a table named
				/// CubeDimensionDetails.
				/// </summary>
				public DataSet SelectAll()
				{
					DateTime start = DateTime.Now;
					const string MethodName = "SelectAll";
					if (LogClass.ServerLogRequired)
					{
						start = LogClass.WriteMethodStart(ClassName, MethodName);
					}
					try
					{					
						return Helper.CallFillDataSet("sysaf_CubeDimensions_Select", "CubeDimensionDetails", null);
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
			}

			public DataSet SelectAll()
			{
				DateTime start = DateTime.Now;
				const string MethodName = "SelectAll";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName);
				}
				try
				{					
					return Helper.CallFillDataSet("sysaf_CubeMaster_Select", "CubeDetails", null);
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
			
			public DataSet Select(int CubeId)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Select";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CubeId);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, CubeId);
					
					return Helper.CallFillDataSet("sysaf_CubeMaster_Select", "CubeDetails", SqlParams);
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
			
			public DataSet Select(string CubeName)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Select";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CubeName);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Cube_Name", SqlDbType.VarChar, 50, CubeName);
					
					return Helper.CallFillDataSet("sysaf_CubeMaster_Select", "CubeDetails", SqlParams);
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
			/// Sends the id and name to sysaf_CubeMaster_Update and returns its rows as
			/// CubeDetails; a failure comes back as an error DataSet from Helper.
			/// </summary>
			public DataSet Update(int CubeId, string CubeName)
			{  
				DateTime start = DateTime.Now;
				const string MethodName = "Update";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CubeId, CubeName);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[2];
					SqlParams[0] = Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, CubeId);
					SqlParams[1] = Helper.NewParameter("@Cube_Name", SqlDbType.VarChar, 50, CubeName);

					return Helper.CallFillDataSet("sysaf_CubeMaster_Update", "CubeDetails", SqlParams);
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
			
			public string Delete(int CubeId)
			{
				DateTime start = DateTime.Now;
				const string MethodName = "Delete";
				if (LogClass.ServerLogRequired)
				{
					start = LogClass.WriteMethodStart(ClassName, MethodName, CubeId);
				}
				try
				{
					SqlParameter[] SqlParams = new SqlParameter[1];
					SqlParams[0] = Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, CubeId);
					Helper.CallExecuteNonQuery("sysaf_CubeMaster_Delete", SqlParams);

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
					// Runs after either return, so the end entry follows the start entry, and the
					// exception entry when one was written.
					if (LogClass.ServerLogRequired)
					{
						LogClass.WriteMethodEnd(ClassName, MethodName, start);
					}
				}
			}	
		}
	}
}
