using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;


namespace BELMEVEL.Analytics.BusinessObjects
	{
	public partial class MasterDb
		{
		public partial class CubeClass
			{
			public partial class CubeDimensionsClass
				{
				/// <summary>
				/// Built from CubeClass.ClassName, so log entries nest under the cube class path.
				/// </summary>
				private static string ClassName = MasterDb.CubeClass.ClassName + ".CubeDimensionsClass";

				/// <summary>
				/// Returns all the Cube Dimensions records.
				/// </summary>
				/// <param name="CubeId">A Int32 containing the CubeId of the records to be returned.</param>
				/// <returns>DataSet.</returns>
				public DataSet Select (Int32 CubeId)
					{
					#region Method Code

					// Shares the "Select" log name. SelectByDimension logs under its own name.
					const string METHOD = "Select";

					// Logs the cube id.
					DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, CubeId) : DateTime.Now;

					try
						{
						#region Call Record Procedure

						// Only @Cube_Id is supplied, so the procedure is asked for the dimensions
						// of one cube.
						SqlParameter[] parameters = new SqlParameter[]
							{
							Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, CubeId),
							};

						// The same procedure and table name serve both methods in this class. Only
						// the parameter name changes what is filtered on.
						return Helper.CallFillDataSet(
							"sysaf_CubeDimensions_Select", // Procedure
							"CubeDimensionDetails", // DataTableName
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
				/// Returns all the Cube Dimensions records.
				/// </summary>
				/// <param name="DimensionId">A Int32 containing the DimensionId of the records to be returned.</param>
				/// <returns>DataSet.</returns>
				public DataSet SelectByDimension (Int32 DimensionId)
					{
					#region Method Code

					// A separate log name distinguishes this lookup from the cube-keyed Select.
					const string METHOD = "SelectByDimension";

					DateTime startTime = LogClass.ServerLogRequired ? LogClass.WriteMethodStart (ClassName, METHOD, DimensionId) : DateTime.Now;

					try
						{
						#region Call Record Procedure

						// Only @Dimension_Id is supplied. This asks for the cube-dimension rows
						// linked to one dimension rather than to one cube.
						SqlParameter[] parameters = new SqlParameter[]
							{
							Helper.NewParameter("@Dimension_Id", SqlDbType.BigInt, DimensionId),
							};

						// The result table is named "CubeDimensionDetails", exactly as in Select,
						// so callers can read either result the same way.
						return Helper.CallFillDataSet(
							"sysaf_CubeDimensions_Select", // Procedure
							"CubeDimensionDetails", // DataTableName
							parameters); // Parameters

						#endregion
						}
					catch (Exception ex)
						{
						if (LogClass.ServerLogRequired)
							LogClass.WriteMethodException (ClassName, METHOD, ex.Message, startTime);
						// Failure yields an error data set instead of an exception, the same as
						// every other method here.
						return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
						}
					finally
						{
						if (LogClass.ServerLogRequired)
							LogClass.WriteMethodEnd (ClassName, METHOD, startTime);
						}

					#endregion
					} // SelectByDimension
				} // CubeDimensionsClass
			} // CubeClass
		} // MasterDb
	} // BELMEVEL.Analytics.BusinessObjects
