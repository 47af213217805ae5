/*
 * Wraps database stored procedures for site company links, site user links, site versions, source
 * filters, the table list and templates. Each data method records a start time, may write a start
 * log entry, builds a SqlParameter array and runs a procedure through Helper.CallFillDataSet or
 * Helper.CallExecuteNonQuery; a finally block then writes an end entry. Failures are caught and
 * not rethrown: string methods return string.Empty on success and Helper.ErrorString text on
 * failure, while DataSet methods return Helper.ErrorDataSet. TemplateClass owns a
 * TemplateDefinitionsClass, and deleting a template first removes its definitions through that
 * object.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    public partial class MasterDb
    {
        #region Classes
        public partial class SiteClass
        {
            #region Nested Type: SiteCompanyClass

            public partial class SiteCompanyClass
            {
                #region Fields (1) 

                /// <summary>
                /// Static name attached to every log entry from this class, made by appending
                /// ".SiteCompanyClass" to the enclosing SiteClass name. It is set once, when the
                /// type is first used.
                /// </summary>
                private static string ClassName = MasterDb.SiteClass.ClassName + ".SiteCompanyClass";

                #endregion Fields 

                #region Methods (2) 

                // Public Methods (2) 

                public string Delete(int SiteId)
                {
                    // start needs a value before the try because the catch and finally read it.
                    // When logging is on, it is replaced by what WriteMethodStart returns, and
                    // that value is passed on to the exception and end entries.
                    var start = DateTime.Now;
                    const string methodName = "Delete";
                    // ServerLogRequired is checked again at each logging point. When it is false,
                    // no log calls are made and start keeps the plain current time.
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, SiteId);
                    try
                    {
                        var commandParameters = new SqlParameter[1];
                        /* Site_Id */
                        commandParameters[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

                        // Only the site id is sent, so this overload passes no company filter to
                        // the delete procedure. Any rows the procedure returns are not read;
                        // success is reported only by the empty string below.
                        Helper.CallExecuteNonQuery("sysaf_SiteCompanies_Delete", commandParameters);
                        return string.Empty;
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        // Callers tell success from failure by comparing the returned string with
                        // string.Empty. Any non-empty text is the error built from the exception's
                        // message and stack trace.
                        return Helper.ErrorString(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        // The finally block runs after the return in either the try or the catch,
                        // so when logging is on a failed call writes both an exception entry and
                        // an end entry.
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                /// <summary>
                /// Deletes the link between one site and each listed company, making one procedure
                /// call per company id with the same site id.
                /// </summary>
                public string Delete(int SiteId, int[] CompanyId)
                {
                    var start = DateTime.Now;
                    const string methodName = "Delete";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, SiteId);
                    try
                    {
                        // The array is built once outside the loop. Only the company parameter's
                        // Value changes between calls; the site parameter stays the same.
                        var commandParameters = new SqlParameter[2];
                        /* Site_Id */
                        commandParameters[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
                        /* Company_Id */
                        commandParameters[1] = Helper.NewParameter("@Company_Id", SqlDbType.BigInt, 0);

                        // index <= Length - 1 visits the same items as index < Length. For ids {4,
                        // 9, 12} the procedure runs three times, with @Company_Id set to 4, then
                        // 9, then 12. An empty array runs no call. A null array throws inside the
                        // try and is returned as an error string.
                        for (int index = 0; index <= CompanyId.Length - 1; index++)
                        {
                            commandParameters[1].Value = CompanyId[index];
                            // If one call throws, the loop stops and the remaining ids are not
                            // sent. This method does not undo the deletes that already ran before
                            // the failure.
                            Helper.CallExecuteNonQuery("sysaf_SiteCompanies_Delete", commandParameters);
                        }
                        // Also reached with an empty array, so success means only that no call
                        // failed, not that any row was removed.
                        return string.Empty;
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorString(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                #endregion Methods 
            }

            #endregion

            #region Nested Type: SiteUserClass

            /// <summary>
            /// Reads and changes the links between sites and users. Both single-key selects call
            /// one procedure, and both deletes call another; each pair differs only in the
            /// parameters it sends.
            /// </summary>
            public class SiteUserClass
            {
                #region Fields (1) 

                /// <summary>
                /// Log name for this class: the enclosing SiteClass name followed by
                /// ".SiteUserClass".
                /// </summary>
                private static string ClassName = MasterDb.SiteClass.ClassName + ".SiteUserClass";

                #endregion Fields 

                #region Constructors (1) 

                public SiteUserClass()
                {
                }

                #endregion Constructors 

                #region Methods (5) 

                // Public Methods (5) 

                public DataSet SelectBySite(int SiteId)
                {
                    // Sends only @Site_Id to sysaf_SiteUsers_Select; SelectByUser calls the same
                    // procedure with only @User_Id. The result table is named "SiteUserDetails" in
                    // both cases, so callers read the same table name either way.
                    var start = DateTime.Now;
                    const string methodName = "SelectBySite";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, SiteId);
                    try
                    {
                        var commandParameters = new SqlParameter[1];
                        /* Site_Id */
                        commandParameters[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
                        // On success the procedure's rows come back in a DataSet. On failure the
                        // catch returns Helper.ErrorDataSet, so callers get a DataSet on both
                        // paths and must inspect it to tell the two apart.
                        return Helper.CallFillDataSet("sysaf_SiteUsers_Select", "SiteUserDetails", commandParameters);
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                /// <summary>
                /// selects all site details for the selected User Id
                /// </summary>
                /// <param name="UserId">User Id to seach for</param>
                /// <returns></returns>
                public DataSet SelectByUser(int UserId)
                {
                    // Same procedure and result table name as SelectBySite; the only difference is
                    // the @User_Id parameter in place of @Site_Id.
                    var start = DateTime.Now;
                    const string methodName = "SelectByUser";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, UserId);
                    try
                    {
                        var commandParameters = new SqlParameter[1];
                        /* User_Id */
                        commandParameters[0] = Helper.NewParameter("@User_Id", SqlDbType.BigInt, UserId);
                        return Helper.CallFillDataSet("sysaf_SiteUsers_Select", "SiteUserDetails", commandParameters);
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                public string Update(int SiteId, int[] UserId)
                {
                    var start = DateTime.Now;
                    const string methodName = "Update";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, SiteId);
                    try
                    {
                        // Three parameters are built once. Only the third one, @User_Id, is
                        // reassigned inside the loop.
                        var commandParameters = new SqlParameter[3];
                        /* SiteUser_Id */
                        commandParameters[0] = Helper.NewParameter("@SiteUser_Id", SqlDbType.BigInt, -1);
                        /* Site_Id */
                        commandParameters[1] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
                        /* User_Id */
                        commandParameters[2] = Helper.NewParameter("@User_Id", SqlDbType.BigInt, 0);

                        // Example: SiteId 7 with users {2, 5} makes two calls, (-1, 7, 2) and then
                        // (-1, 7, 5). An empty array makes no call and still returns string.Empty.
                        for (int index = 0; index <= UserId.Length - 1; index++)
                        {
                            commandParameters[2].Value = UserId[index];
                            // A failure stops the loop at the current user. This method does not
                            // reverse the calls already made for earlier users.
                            Helper.CallExecuteNonQuery("sysaf_SiteUsers_Update", commandParameters);
                        }
                        return string.Empty;
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorString(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                /// <summary>
                /// Deletes by site id only, using the same procedure that the two-argument overload
                /// calls once per user.
                /// </summary>
                public string Delete(int SiteId)
                {
                    var start = DateTime.Now;
                    const string methodName = "Delete";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, SiteId);
                    try
                    {
                        var commandParameters = new SqlParameter[1];
                        /* Site_Id */
                        commandParameters[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

                        // The procedure's affected-row count is not used. The result is only the
                        // empty string, or the error text if the call throws.
                        Helper.CallExecuteNonQuery("sysaf_SiteUsers_Delete", commandParameters);
                        return string.Empty;
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorString(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                public string Delete(int SiteId, int[] UserId)
                {
                    var start = DateTime.Now;
                    const string methodName = "Delete";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName, SiteId);
                    try
                    {
                        // The @User_Id parameter starts at 0 and is set to each array item in turn
                        // before its call.
                        var commandParameters = new SqlParameter[2];
                        /* Site_Id */
                        commandParameters[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
                        /* User_Id */
                        commandParameters[1] = Helper.NewParameter("@User_Id", SqlDbType.BigInt, 0);

                        // For users {3, 8} the calls are (SiteId, 3) and then (SiteId, 8). An
                        // empty array runs nothing. A null array throws inside the try and comes
                        // back as an error string.
                        for (int index = 0; index <= UserId.Length - 1; index++)
                        {
                            commandParameters[1].Value = UserId[index];
                            // If a later call throws, deletes already run for earlier users stay
                            // as they are; the method just returns the error string.
                            Helper.CallExecuteNonQuery("sysaf_SiteUsers_Delete", commandParameters);
                        }
                        return string.Empty;
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorString(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                #endregion Methods 
            }

            #endregion
        }

        /// <summary>
        /// Reads and maintains site version rows. All four selects call sysaf_SiteVersions_Select
        /// with different parameter sets, and every result table is named "SiteVersionDetails".
        /// </summary>
        public class SiteVersionClass
        {
            #region Fields (1) 

            /// <summary>
            /// Log name: the MasterDb name followed by ".SiteVersionClass".
            /// </summary>
            private static string ClassName = MasterDb.ClassName + ".SiteVersionClass";

            #endregion Fields 

            #region Constructors (1) 

            public SiteVersionClass()
            {
            }

            #endregion Constructors 

            #region Methods (6) 

            /// <summary>
            /// Passes null in place of a parameter array, so the select procedure runs with no
            /// arguments.
            /// </summary>
            public DataSet SelectAll()
            {
                var start = DateTime.Now;
                const string methodName = "SelectAll";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName);
                try
                {
                    // The second argument names the table inside the returned DataSet, and callers
                    // look for it under that name.
                    return Helper.CallFillDataSet("sysaf_SiteVersions_Select", "SiteVersionDetails", null);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            public DataSet SelectMax()
            {
                var start = DateTime.Now;
                const string methodName = "Select";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName);
                try
                {
                    // Sends a single bit parameter set to true and nothing else, so the procedure
                    // gets no id or version value.
                    var commandParameters = new SqlParameter[1];
                    /* @SelectMax */
                    commandParameters[0] = Helper.NewParameter("@SelectMax", SqlDbType.Bit, true);
                    // The result goes into the same "SiteVersionDetails" table name as the other
                    // selects, so callers read it the same way.
                    return Helper.CallFillDataSet("sysaf_SiteVersions_Select", "SiteVersionDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Selects by the numeric version id. The int widens into a BigInt parameter.
            /// </summary>
            public DataSet Select(int SiteVersionId)
            {
                var start = DateTime.Now;
                const string methodName = "Select";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, SiteVersionId);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* SiteVersion_Id */
                    commandParameters[0] = Helper.NewParameter("@SiteVersion_Id", SqlDbType.BigInt, SiteVersionId);
                    return Helper.CallFillDataSet("sysaf_SiteVersions_Select", "SiteVersionDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Selects by version text. The 10 passed with the VarChar type is the parameter's
            /// declared length.
            /// </summary>
            public DataSet Select(string Version)
            {
                var start = DateTime.Now;
                const string methodName = "Select";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, Version);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* SiteVersion_Version */
                    commandParameters[0] = Helper.NewParameter("@SiteVersion_Version", SqlDbType.VarChar, 10, Version);
                    return Helper.CallFillDataSet("sysaf_SiteVersions_Select", "SiteVersionDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Sends id, date and version text to the update procedure and returns whatever rows it
            /// yields, rather than a status string.
            /// </summary>
            public DataSet Update(int SiteVersionID, DateTime Date, string Version)
            {
                var start = DateTime.Now;
                const string methodName = "Update";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, SiteVersionID, Date, Version);
                try
                {
                    // The order here is id, date, version. The parameters are named, so the order
                    // matters only as array positions.
                    var commandParameters = new SqlParameter[3];
                    /* SiteVersion_Id */
                    commandParameters[0] = Helper.NewParameter("@SiteVersion_Id", SqlDbType.BigInt, SiteVersionID);
                    /* SiteVersion_Date */
                    commandParameters[1] = Helper.NewParameter("@SiteVersion_Date", SqlDbType.DateTime, Date);
                    /* SiteVersion_Version */
                    commandParameters[2] = Helper.NewParameter("@SiteVersion_Version", SqlDbType.VarChar, 10, Version);
                    // Uses CallFillDataSet rather than CallExecuteNonQuery, so rows returned by
                    // the update procedure reach the caller as "SiteVersionDetails".
                    return Helper.CallFillDataSet("sysaf_SiteVersions_Update", "SiteVersionDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Deletes one version row by id and reports only success or the error string.
            /// </summary>
            public string Delete(int SiteVersionId)
            {
                var start = DateTime.Now;
                const string methodName = "Delete";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, SiteVersionId);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* SiteVersion_Id */
                    commandParameters[0] = Helper.NewParameter("@SiteVersion_Id", SqlDbType.BigInt, SiteVersionId);
                    // The affected-row count is not checked, so an id with no matching row still
                    // returns string.Empty unless the procedure raises an error.
                    Helper.CallExecuteNonQuery("sysaf_SiteVersions_Delete", commandParameters);
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorString(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            #endregion Methods 
        }

        /// <summary>
        /// Writes source filter rows through a single procedure. Each row ties a site and a company
        /// to a table name and a filter value.
        /// </summary>
        public class SourceFiltersClass
        {
            #region Fields (1) 

            /// <summary>
            /// Log name: the MasterDb name followed by ".SourceFiltersClass".
            /// </summary>
            private static string ClassName = MasterDb.ClassName + ".SourceFiltersClass";

            #endregion Fields 

            #region Constructors (1) 

            public SourceFiltersClass()
            {
            }

            #endregion Constructors 

            #region Methods (1) 

            // Public Methods (1) 

            /// <summary>
            /// updates/inserts a new record for the refernec requested
            /// </summary>
            /// <param name="FilterId">if &lt;0 it inserts/ &gt;0 Updates</param>
            /// <param name="SiteId">Foreign key for the Site record</param>
            /// <param name="CompanyId">Foreign key for the Company record</param>
            /// <param name="FilterTableName">Name of the table to be filtered</param>
            /// <param name="FilterTableValue">Value for this source to be filtered by</param>
            /// <returns></returns>
            public DataSet Update(int FilterId, int SiteId, int CompanyId, string FilterTableName, string FilterTableValue)
            {
                // Every argument goes to the start log entry, including both strings.
                var start = DateTime.Now;
                const string methodName = "Update";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, FilterId, SiteId, CompanyId, FilterTableName, FilterTableValue);
                try
                {
                    // The table name is sent with a declared length of 30 and the value with a
                    // declared length of 20. Both are VarChar, as the procedure's parameters are
                    // declared here.
                    var commandParameters = new SqlParameter[5];
                    /* Filter_Id */
                    commandParameters[0] = Helper.NewParameter("@Filter_Id", SqlDbType.BigInt, FilterId);
                    /* Filter_Site */
                    commandParameters[1] = Helper.NewParameter("@Filter_Site", SqlDbType.BigInt, SiteId);
                    /* Filter_Company */
                    commandParameters[2] = Helper.NewParameter("@Filter_Company", SqlDbType.BigInt, CompanyId);
                    /* Filter_Table */
                    commandParameters[3] = Helper.NewParameter("@Filter_Table", SqlDbType.VarChar, 30, FilterTableName);
                    /* Filter_Value */
                    commandParameters[4] = Helper.NewParameter("@Filter_Value", SqlDbType.VarChar, 20, FilterTableValue);
                    // Returns the procedure's result rows under "SourceFilterDetails", so a caller
                    // can read back the row that was written.
                    return Helper.CallFillDataSet("sysaf_SourceFilters_Update", "SourceFilterDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            #endregion Methods 
        }

        /// <summary>
        /// Reads and maintains the table list. The id and name selects share one procedure with the
        /// no-argument select, and every result table is named "TableDetails".
        /// </summary>
        public class TableClass
        {
            #region Fields (1) 

            /// <summary>
            /// Log name: the MasterDb name followed by ".TableClass".
            /// </summary>
            private static string ClassName = MasterDb.ClassName + ".TableClass";

            #endregion Fields 

            #region Constructors (1) 

            public TableClass()
            {
            }

            #endregion Constructors 

            #region Methods (5) 

            // Public Methods (5) 

            public DataSet SelectAll()
            {
                // With a null parameter array, sysaf_TableMaster_Select runs with no filter
                // arguments.
                var start = DateTime.Now;
                const string methodName = "SelectAll";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName);
                try
                {
                    return Helper.CallFillDataSet("sysaf_TableMaster_Select", "TableDetails", null);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Looks up by numeric table id, sent as BigInt.
            /// </summary>
            public DataSet Select(int TableId)
            {
                var start = DateTime.Now;
                const string methodName = "Select";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, TableId);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* Table_Id */
                    commandParameters[0] = Helper.NewParameter("@Table_Id", SqlDbType.BigInt, TableId);
                    return Helper.CallFillDataSet("sysaf_TableMaster_Select", "TableDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Looks up by table name, sent as VarChar with a declared length of 50. The same
            /// length is used by Update.
            /// </summary>
            public DataSet Select(string FullTableName)
            {
                var start = DateTime.Now;
                const string methodName = "Select";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, FullTableName);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* Table_Name */
                    commandParameters[0] = Helper.NewParameter("@Table_Name", SqlDbType.VarChar, 50, FullTableName);
                    return Helper.CallFillDataSet("sysaf_TableMaster_Select", "TableDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Sends the id and name to the update procedure and returns the rows it yields as
            /// "TableDetails".
            /// </summary>
            public DataSet Update(int TableId, string FullTableName)
            {
                var start = DateTime.Now;
                const string methodName = "Update";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, TableId, FullTableName);
                try
                {
                    // Two named parameters; their positions in the array do not affect how the
                    // procedure binds them.
                    var commandParameters = new SqlParameter[2];
                    /* Table_Id */
                    commandParameters[0] = Helper.NewParameter("@Table_Id", SqlDbType.BigInt, TableId);
                    /* Table_Name */
                    commandParameters[1] = Helper.NewParameter("@Table_Name", SqlDbType.VarChar, 50, FullTableName);
                    return Helper.CallFillDataSet("sysaf_TableMaster_Update", "TableDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Removes one table row by id. Success is reported as string.Empty.
            /// </summary>
            public string Delete(int TableId)
            {
                var start = DateTime.Now;
                const string methodName = "Delete";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, TableId);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* Table_Id */
                    commandParameters[0] = Helper.NewParameter("@Table_Id", SqlDbType.BigInt, TableId);

                    // The call's return value is not read; only a thrown exception turns into an
                    // error string.
                    Helper.CallExecuteNonQuery("sysaf_TableMaster_Delete", commandParameters);
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorString(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            #endregion Methods 
        }

        public partial class TemplateClass
        {
            #region Nested Type: TemplateDefinitionsClass

            public partial class TemplateDefinitionsClass
            {
                #region Constructors (1) 

                // Constructors (1) 

                public TemplateDefinitionsClass()
                {
                }

                #endregion Constructors 

                #region Methods (1) 

                // Public Methods (1) 

                /// <summary>
                ///get all Template Definition-Source link for a specific Template Id
                /// </summary>
                /// <param name="TemplateId">specified Template Id</param>
                /// <returns>list of TemplateDefinition Sources</returns>
                public DataSet SelectAll(int TemplateId)
                {
                    // ClassName is this class's own, declared in its other part, so its log
                    // entries appear under TemplateClass.TemplateDefinitionsClass.
                    var start = DateTime.Now;
                    // Fetches the definition rows for one template id into a DataSet table named
                    // "TemplateDefinitionsDetails".
                    const string methodName = "SelectAll";
                    if (LogClass.ServerLogRequired)
                        start = LogClass.WriteMethodStart(ClassName, methodName);
                    try
                    {
                        // TemplateId widens from int to the BigInt parameter.
                        var commandParameters = new SqlParameter[1];
                        /* @Template_Id */
                        commandParameters[0] = Helper.NewParameter("@Template_Id", SqlDbType.BigInt, TemplateId);
                        // Failure returns Helper.ErrorDataSet from the catch, the same convention
                        // as the other select methods.
                        return Helper.CallFillDataSet("sysaf_TemplateDefinitions_Select", "TemplateDefinitionsDetails", commandParameters);
                    }
                    catch (Exception ex)
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                        return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired)
                            LogClass.WriteMethodEnd(ClassName, methodName, start);
                    }
                }

                #endregion Methods 
            }

            #endregion

            #region TemplateClass Fields (1)

            /// <summary>
            /// The nested TemplateDefinitionsClass builds its log name from this one.
            /// </summary>
            private static string ClassName = MasterDb.ClassName + ".TemplateClass";

            #endregion TemplateClass Fields 

            #region TemplateClass Constructors (1)

            /// <summary>
            /// Creates the Definitions helper at construction, so Delete can call it without a null
            /// check. If a caller later sets the public field to null, Delete throws inside its try
            /// and returns an error string.
            /// </summary>
            public TemplateClass()
            {
                Definitions = new TemplateDefinitionsClass();
            }

            #endregion TemplateClass Constructors 

            #region Methods (5)

            // Public Methods (5) 

            public DataSet SelectAll()
            {
                // Lists every template through sysaf_TemplateMaster_Select with no parameters.
                var start = DateTime.Now;
                const string methodName = "SelectAll";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName);
                try
                {
                    return Helper.CallFillDataSet("sysaf_TemplateMaster_Select", "TemplateDetails", null);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            public DataSet Select(int TemplateId)
            {
                var start = DateTime.Now;
                const string methodName = "Select";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, TemplateId);
                try
                {
                    var commandParameters = new SqlParameter[1];
                    /* Template_Id */
                    commandParameters[0] = Helper.NewParameter("@Template_Id", SqlDbType.BigInt, TemplateId);
                    return Helper.CallFillDataSet("sysaf_TemplateMaster_Select", "TemplateDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Sends name, description and standard flag to the update procedure and returns its
            /// rows as "TemplateDetails".
            /// </summary>
            public DataSet Update(int TemplateId, string Name, string Description, short Standard)
            {
                var start = DateTime.Now;
                const string methodName = "Update";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, TemplateId, Name, Description, Standard);
                try
                {
                    // Description is sent as @Template_Target, VarChar with a declared length of
                    // 150. Standard arrives as a short but is typed TinyInt, which holds only 0 to
                    // 255; if a value outside that range fails to convert, the catch returns the
                    // error DataSet.
                    var commandParameters = new SqlParameter[4];
                    /* Template_Id */
                    commandParameters[0] = Helper.NewParameter("@Template_Id", SqlDbType.BigInt, TemplateId);
                    /* Template_Name */
                    commandParameters[1] = Helper.NewParameter("@Template_Name", SqlDbType.VarChar, 50, Name);
                    /* Template_Target */
                    commandParameters[2] = Helper.NewParameter("@Template_Target", SqlDbType.VarChar, 150, Description);
                    /* Template_Standard */
                    commandParameters[3] = Helper.NewParameter("@Template_Standard", SqlDbType.TinyInt, Standard);


                    // Uses CallFillDataSet so that the rows returned by the update procedure reach
                    // the caller.
                    return Helper.CallFillDataSet("sysaf_TemplateMaster_Update", "TemplateDetails", commandParameters);
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            /// <summary>
            /// Deletes one template in two steps: first its definitions through
            /// Definitions.DeleteByTemplate, then the master row.
            /// </summary>
            public string Delete(int TemplateId)
            {
                var start = DateTime.Now;
                const string methodName = "Delete";
                if (LogClass.ServerLogRequired)
                    start = LogClass.WriteMethodStart(ClassName, methodName, TemplateId);
                try
                {
                    // The parameter array is built before the definitions step. It is used only by
                    // the master delete below, after that step succeeds.
                    var commandParameters = new SqlParameter[1];
                    /* Template_Id */
                    commandParameters[0] = Helper.NewParameter("@Template_Id", SqlDbType.BigInt, TemplateId);

                    // The definitions go before the master row. If their delete fails, the master
                    // delete is skipped and that error string is returned.
                    string DefinitionsError = Definitions.DeleteByTemplate(TemplateId);
                    if (DefinitionsError != string.Empty) return DefinitionsError;
                    // Reached only when the definitions step returned string.Empty. A throw here
                    // leaves the definitions already deleted and returns an error string from the
                    // catch.
                    Helper.CallExecuteNonQuery("sysaf_TemplateMaster_Delete", commandParameters);
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodException(ClassName, methodName, ex.Message, start);
                    return Helper.ErrorString(ex.Message, ex.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired)
                        LogClass.WriteMethodEnd(ClassName, methodName, start);
                }
            }

            #endregion Methods 

            #region Fields (1) 

            /// <summary>
            /// Public and assigned in the constructor. Callers use it for definition queries, and
            /// Delete relies on it for the cascade.
            /// </summary>
            public TemplateDefinitionsClass Definitions;

            #endregion Fields 
        }
        #endregion
    }
}
