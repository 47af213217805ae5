/*
 * Maintains view records, each an id and a name, through the sysaf_ViewMaster select, update and
 * delete stored procedures. Lookups work by id, by name or with no filter, all filling a table
 * named ViewDetails. An update returns the DataSet its procedure produces, and a delete returns an
 * empty string on success. Every public method logs when server logging is on and converts
 * exceptions into an error DataSet or error string instead of throwing.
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
        /// Holds no state of its own; only the static log label is shared.
        /// </summary>
        public class ViewClass
        {
            #region Constructor

            public ViewClass()
            {
            }

            #endregion

            #region Public Methods

            public DataSet SelectAll()
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "SelectAll";

                // WriteMethodStart's return replaces the start time, so the exception and end
                // entries are given the value the log recorded.
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName);

                try
                {
                    // Get the list of all views from the database
                    return Helper.CallFillDataSet("sysaf_ViewMaster_Select", "ViewDetails", null);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                    // Returns an error DataSet built from the message and stack trace instead of
                    // throwing, so callers receive a DataSet on both paths.
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                }
            }

            public DataSet Select(int ViewId)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Select";
                
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, ViewId);
                
                try
                {
                    // Get the view details from the database
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@View_Id",System.Data.SqlDbType.BigInt,ViewId)
													};

                    return Helper.CallFillDataSet("sysaf_ViewMaster_Select","ViewDetails",paraParameters);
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

            public DataSet Select(string ViewName)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Select";

                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, ViewName);
                
                try
                {
                    // Get the view details from the database
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@View_Name",System.Data.SqlDbType.VarChar,50,ViewName)
													};

                    return Helper.CallFillDataSet("sysaf_ViewMaster_Select", "ViewDetails", paraParameters);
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
            /// Adds or updates a view and returns whatever the update procedure selects, filled
            /// into ViewDetails, so no second select is needed to see the result. The name uses the
            /// same VarChar(50) binding as the name lookup.
            /// </summary>
            public DataSet Update(int ViewId, string ViewName)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Update";

                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, ViewId, ViewName);
                
                try
                {
                    // Add or update the view details
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@View_Id",System.Data.SqlDbType.BigInt, ViewId),
														Helper.NewParameter("@View_Name",System.Data.SqlDbType.VarChar,50, ViewName),
													};
                    
                    // Return the latest data
                    return Helper.CallFillDataSet("sysaf_ViewMaster_Update", "ViewDetails", paraParameters);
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
            /// Deletes by id only; unlike VariableClass there is no name overload. Only an
            /// exception from the non-query signals failure; otherwise an empty string is returned.
            /// </summary>
            public string Delete(int ViewId)
            {
                DateTime pdteStartTime = DateTime.Now;
                string pstrMethodName = "Delete";
                
                if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, ViewId);

                try
                {
                    // Delete the view from the database
                    SqlParameter[] paraParameters = {
														Helper.NewParameter("@View_Id",System.Data.SqlDbType.BigInt,ViewId)
													};

                    Helper.CallExecuteNonQuery("sysaf_ViewMaster_Delete",paraParameters);

                    // Return the success status
                    return "";
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                    // The error text is built from the exception message and stack trace by
                    // Helper.ErrorString.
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
            /// Log label formed by appending to the MasterDb label.
            /// </summary>
            private static string ClassName = BusinessObjects.MasterDb.ClassName + ".ViewClass";

            #endregion
        }
    }
}
