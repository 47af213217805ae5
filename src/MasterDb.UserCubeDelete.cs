/*
 * Deletes one user cube assignment through the sysaf_UserCubes_Delete stored procedure, keyed by
 * the assignment, user and site ids. The outcome comes back as a string rather than an exception.
 * Timing and exception entries go through LogClass only when server logging is switched on.
 */
using System;
using System.Data.SqlClient;
using BELMEVEL.Analytics.Data;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    public partial class MasterDb
    {
        public partial class UserClass
        {
            public partial class UserCubeClass
            {
                #region Public Methods

                /// <summary>
                /// Returns an empty string when the procedure runs without error. Any exception is
                /// logged and turned into Helper.ErrorString text built from its message and stack
                /// trace, so callers test the returned string instead of catching.
                /// </summary>
                public string Delete(int UserCubeId, int UserId, int SiteId)
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "Delete";

                    // The start time is replaced by WriteMethodStart's return, so the later
                    // exception and end entries receive the same start value the log recorded.
                    if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, UserCubeId, UserId, SiteId);

                    try
                    {
                        // Delete the user cube assignment from the database
                        SqlParameter[] paraParameters = {
														Helper.NewParameter("@UserCube_Id",System.Data.SqlDbType.BigInt,UserCubeId),
														Helper.NewParameter("@User_Id",System.Data.SqlDbType.BigInt,UserId),
														Helper.NewParameter("@Site_Id",System.Data.SqlDbType.BigInt,SiteId),
													};

                        Helper.CallExecuteNonQuery("sysaf_UserCubes_Delete", paraParameters);

                        // Return the success status
                        return "";
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                        return Helper.ErrorString(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                    }
                }


                #endregion

                #region Private Variables

                /// <summary>
                /// Log label formed by appending to the enclosing UserClass label.
                /// </summary>
                private static string ClassName = BusinessObjects.MasterDb.UserClass.ClassName + ".UserCubeClass";

                #endregion
            }
        }
    }
}
