using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
	public partial class MasterDb
	{
		public partial class ServerClass
		{
			/// <summary>
			/// Initializes a new instance of the ServerClass class.
			/// </summary>
			public ServerClass()
			{
			}

			/// <summary>
			/// Returns all the Server records.
			/// </summary>
			/// <returns>DataSet.</returns>
			public DataSet SelectAll()
			{
				#region Method Code

				// This method uses the ClassName defined for ServerClass as its log prefix.
				const string METHOD = "SelectAll";

				// When logging is off, startTime is only a placeholder. Nothing reads it under
				// that flag.
				DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart(ClassName, METHOD) : DateTime.Now;

				try
				{
					#region Call Record Procedure

					// No parameters are passed, so all server rows are requested under
					// "ServerDetails".
					return Helper.CallFillDataSet(
						"sysaf_ServerMaster_Select", // Procedure
						"ServerDetails", // DataTableName
						null); // Parameters

					#endregion
				}
				catch (Exception ex)
				{
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodException(ClassName, METHOD, ex.Message, startTime);
					// An error data set is returned instead of throwing.
					return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
				}
				finally
				{
					// Runs on both the success and failure paths, so the end entry follows any
					// exception entry.
					if (LogClass.ServerLogRequired)
						LogClass.WriteMethodEnd(ClassName, METHOD, startTime);
				}

				#endregion
			} // SelectAll
		} // ServerClass
	} // MasterDb
} // BELMEVEL.Analytics.BusinessObjects
