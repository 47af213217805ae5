/*
 * Maintains variable records, each with a name, description and value, through the
 * sysaf_VariableMaster select, update and delete stored procedures. Reads and updates return a
 * DataSet whose table is named VariableDetails, and deletes return an empty string on success. On
 * any exception, every public method logs it when server logging is on and returns an error
 * DataSet or error string instead of throwing. The class keeps no state beyond its static log
 * label.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using BELMEVEL.Analytics.Data;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    public partial class MasterDb
    {
        /// <summary>
        /// Each call is independent of earlier ones; instances carry no fields of their own.
        /// </summary>
        public class VariableClass
        {
            #region Constructor

            public VariableClass()
            {
            }

            #endregion

            #region Public Methods

            public DataSet SelectAll()
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "SelectAll";

                // When server logging is off, the start time stays at DateTime.Now and no start
                // entry is written. The finally block still runs but writes nothing.
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName);

                try
                {
                    // Get the list of all variables from the database
                    return Helper.CallFillDataSet("sysaf_VariableMaster_Select", "VariableDetails", null);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                    // Returns an error DataSet built from the message and stack trace rather than
                    // propagating, so the caller must check the DataSet for the error.
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                }
            }

            public DataSet Select(int VariableId)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Select";
                
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, VariableId);
                
                try
                {
                    // Get the variable details from the database
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@Variable_Id",System.Data.SqlDbType.BigInt,VariableId)
													};

                    return Helper.CallFillDataSet("sysaf_VariableMaster_Select","VariableDetails",paraParameters);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                }
            }

            /// <summary>
            /// Adds or updates a variable and returns whatever the update procedure selects, filled
            /// into VariableDetails, so no second select is needed to see the result. Name is bound
            /// as VarChar(50), Description as VarChar(100) and Value as Text.
            /// </summary>
            public DataSet Update(int VariableId, string Name, string Description, string Value)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Update";

                // The start entry records all four arguments, including the full Value text.
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, VariableId, Name, Description, Value);
                
                try
                {
                    // Add or update the variable details
                    SqlParameter[] paraParameters = {
                                                                Helper.NewParameter("@Variable_Id",System.Data.SqlDbType.BigInt, VariableId),
														        Helper.NewParameter("@Variable_Name",System.Data.SqlDbType.VarChar,50, Name),
														        Helper.NewParameter("@Variable_Description",System.Data.SqlDbType.VarChar,100, Description),
														        Helper.NewParameter("@Variable_Value",System.Data.SqlDbType.Text, Value),
													        };
                    
                    // Return the latest data
                    return Helper.CallFillDataSet("sysaf_VariableMaster_Update", "VariableDetails", paraParameters);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                }
            }
            
            /// <summary>
            /// Deletes by id. The same delete procedure also serves the name overload below, and
            /// each overload sends only one of the two parameters.
            /// </summary>
            public string Delete(int VariableId)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Delete";
                
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, VariableId);

                try
                {
                    // Delete the variable from the database
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@Variable_Id",System.Data.SqlDbType.BigInt,VariableId)
													};

                    // Nothing returned by the call is examined; only an exception marks failure,
                    // so unless the procedure raises an error the method reports success.
                    Helper.CallExecuteNonQuery("sysaf_VariableMaster_Delete",paraParameters);
                    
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
            
            /// <summary>
            /// Deletes by name, bound as VarChar(50) like the name in Update, through the same
            /// procedure as the id overload.
            /// </summary>
            public string Delete(string VariableName)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Delete";

                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, VariableName);

                try
                {
                    // Delete the variable from the database
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@Variable_Name",System.Data.SqlDbType.VarChar,50,VariableName)
													};

                    Helper.CallExecuteNonQuery("sysaf_VariableMaster_Delete",paraParameters);
                    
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
            /// Log label formed by appending to the MasterDb label; it is static, so every instance
            /// logs under the same name.
            /// </summary>
            private static string ClassName = BusinessObjects.MasterDb.ClassName + ".VariableClass";

            #endregion
        }
    }
}
