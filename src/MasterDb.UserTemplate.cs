/*
 * Reads and writes user template assignments through three stored procedures. One select procedure
 * serves the all, by-user and by-site queries by varying which parameter is sent; an update
 * procedure adds or changes a single assignment; a delete procedure removes one. The public bulk
 * Update walks a DataTable and hands each complete row to the private per-row Update, which
 * rethrows so the bulk method stops and reports the first failure. Every public method turns
 * exceptions into an error DataSet or error string instead of throwing, and each wraps its work in
 * optional LogClass start, exception and end entries.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BELMEVEL.Analytics.Data;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    public partial class MasterDb
    {
        public partial class UserClass
        {
            /// <summary>
            /// Holds no state besides the static log label, so every call stands on its own.
            /// </summary>
            public class UserTemplateClass
            {
                #region Constructor
                public UserTemplateClass()
                {
                }
                #endregion

                #region Public Methods

                /// <summary>
                /// Sends no parameters, so the select procedure gets neither a user nor a site
                /// filter. The rows go into a table named UserTemplateDetails, the same name the
                /// filtered selects use.
                /// </summary>
                public DataSet SelectAll()
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "SelectAll";

                    // pdteStartTime starts as the current time and is replaced by
                    // WriteMethodStart's return when server logging is on. The same value is then
                    // handed to the exception and end entries.
                    if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName);

                    try
                    {
                        // Get the list of all template assignments from the database
                        return Helper.CallFillDataSet("sysaf_UserTemplates_Select", "UserTemplateDetails", null);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                        // Failures come back as a DataSet built by Helper.ErrorDataSet from the
                        // message and stack trace. Callers receive a DataSet on both paths and
                        // must inspect it.
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                    }
                }

                public DataSet SelectByUser(int UserId)
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "SelectByUser";

                    if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, UserId);
                    
                    try
                    {
                        // Get the list of template assignments for the user from the database
                        SqlParameter[] paraParameters = { Helper.NewParameter("@User_Id", System.Data.SqlDbType.BigInt, UserId) };
                        return Helper.CallFillDataSet("sysaf_UserTemplates_Select", "UserTemplateDetails", paraParameters);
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

                public DataSet SelectBySite(int SiteId)
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "SelectBySite";

                    if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, SiteId);
                    
                    try
                    {
                        // Get the list of template assignments for the site from the database
                        SqlParameter[] paraParameters = { Helper.NewParameter("@Site_Id", System.Data.SqlDbType.BigInt, SiteId) };
                        return Helper.CallFillDataSet("sysaf_UserTemplates_Select", "UserTemplateDetails", paraParameters);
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
                /// Applies each complete row of UserTemplates and returns an empty string on
                /// success. Rows whose User_Id, Site_Id or Item_Id parse to zero are skipped. A
                /// null table, or one with no rows, returns an empty string without touching the
                /// database.
                /// </summary>
                public string Update(DataTable UserTemplates)
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "Update";

                    // This method's entries are gated by LogClass.LogRequired, while the per-row
                    // Update it calls is gated by ServerLogRequired, so the outer and per-row
                    // entries depend on different switches.
                    if (LogClass.LogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName);

                    try
                    {
                        // Check if we have templates defined
                        if (UserTemplates != null)
                        {
                            // Loop through each template defined
                            foreach (DataRow dr in UserTemplates.Rows)
                            {
                                // A failed TryParse also leaves zero, which the check below treats
                                // as a missing id.
                                int plngUserId = 0;
                                int plngSiteId = 0;
                                int plngTemplateId = 0;
                                bool pblnEnabled = false;

                                // Get the details for the template to update
                                int.TryParse(dr["User_Id"].ToString(), out plngUserId);
                                // A DBNull cell converts to an empty string, fails to parse and
                                // yields zero. For example, a DBNull Site_Id gives plngSiteId 0,
                                // so the row is skipped.
                                int.TryParse(dr["Site_Id"].ToString(), out plngSiteId);
                                // The template id is read from the Item_Id column. For example, a
                                // row with User_Id 7, Site_Id 3, Item_Id 12 and Enabled True
                                // becomes Update(3, 7, 12, true), because the private overload
                                // takes the site id first.
                                int.TryParse(dr["Item_Id"].ToString(), out plngTemplateId);
                                // bool.TryParse accepts only True or False text, ignoring case.
                                // Anything else, including an empty cell, leaves the assignment
                                // disabled.
                                bool.TryParse(dr["Enabled"].ToString(), out pblnEnabled);

                                // Update data if id is present
                                if (plngUserId != 0 && plngSiteId != 0 && plngTemplateId != 0) Update(plngSiteId, plngUserId, plngTemplateId, pblnEnabled);
                            }
                        }
                        // Reached only when no row threw. A failing row leaves the loop through
                        // the catch below, with earlier rows already saved and later ones not
                        // attempted.
                        return "";
                    }
                    catch (Exception e)
                    {
                        if (LogClass.LogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                        return Helper.ErrorString(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.LogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                    }
                }

                /// <summary>
                /// Writes one assignment through sysaf_UserTemplates_Update, which adds or updates
                /// it. Unlike the public methods it rethrows after logging, which is what lets the
                /// bulk Update abort and report the failure.
                /// </summary>
                private void Update(int SiteId, int UserId, int TemplateId, bool Enabled)
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "Update";

                    if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, SiteId, UserId, TemplateId, Enabled);

                    try
                    {
                        // Add or update the user template assignment details
                        SqlParameter[] paraParameters = {
														Helper.NewParameter("@Site_Id",System.Data.SqlDbType.BigInt, SiteId),
														Helper.NewParameter("@User_Id",System.Data.SqlDbType.BigInt, UserId),
														Helper.NewParameter("@Template_Id",System.Data.SqlDbType.BigInt, TemplateId),
														Helper.NewParameter("@Enabled",System.Data.SqlDbType.BigInt, Enabled),
													};
                        
                        Helper.CallExecuteNonQuery("sysaf_UserTemplates_Update", paraParameters);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                        // throw; keeps the original stack trace, which the caller then uses to
                        // build its error string.
                        throw;
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
                    }
                }

                /// <summary>
                /// Removes one template assignment identified by its own id together with the user
                /// and site ids. Returns an empty string on success or the ErrorString text on
                /// failure.
                /// </summary>
                public string Delete(int UserTemplateId, int UserId, int SiteId)
                {
                    DateTime pdteStartTime = DateTime.Now;
                    string pstrMethodName = "Delete";

                    if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName, UserTemplateId, UserId, SiteId);

                    try
                    {
                        // Delete the user template assignment from the database
                        SqlParameter[] paraParameters = {
														Helper.NewParameter("@UserTemplate_Id",System.Data.SqlDbType.BigInt,UserTemplateId),
														Helper.NewParameter("@User_Id",System.Data.SqlDbType.BigInt,UserId),
														Helper.NewParameter("@Site_Id",System.Data.SqlDbType.BigInt,SiteId)
													};

                        Helper.CallExecuteNonQuery("sysaf_UserTemplates_Delete",paraParameters);
                        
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
                /// Log label built by appending to the enclosing UserClass label.
                /// </summary>
                private static string ClassName = BusinessObjects.MasterDb.UserClass.ClassName + ".UserTemplateClass";

                #endregion
            }
        }
    }
}
