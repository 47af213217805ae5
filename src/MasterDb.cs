/*
 * Wraps the master database's stored procedures in one object per area, each reached through a
 * public field of this class. The constructor stores the connection settings in static Helper
 * properties and the logging flag in LogClass, so both are shared process-wide. Each method
 * follows one pattern: an optional start log entry, a SqlParameter array, and one stored procedure
 * call. Reads go through Helper.CallFillDataSet, which names the result table, and writes go
 * through CallExecuteNonQuery. Exceptions come back as an error DataSet or error string instead of
 * being thrown, and an end log entry is written in finally.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Interfaces;
using BELMEVEL.Analytics.Olap2005;
using BELMEVEL.Analytics.Olap2008;
using BELMEVEL.Analytics.Olap2012;
using BELMEVEL.Analytics.Olap2014;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    public partial class MasterDb
    {
        /// <summary>
        /// Prefix for every nested class's ClassName, so log entries read as the full nested path,
        /// for example "BELMEVEL.Analytics.BusinessObjects.MasterDb.AnalysisObjectClass".
        /// </summary>
        private const string ClassName = "BELMEVEL.Analytics.BusinessObjects.MasterDb";
        
        #region Initialise

        /// <summary>
        /// The connection settings go into static Helper properties, not instance fields, so every
        /// MasterDb in the process uses the last values assigned. Constructing a second instance
        /// with another server or database also redirects calls made through the first one.
        /// </summary>
        public MasterDb(string SqlServer, bool UseNTSecurity, string LoginId, string Password, string Database, bool EnableLogging)
        {
            Helper.MasterSqlServer = SqlServer;
            Helper.MasterUseNTSecurity = UseNTSecurity;
            Helper.MasterSqlLoginId = LoginId;
            Helper.MasterSqlPassword = Password;
            Helper.MasterDatabase = Database;
            // This logging flag is global too. Every method below reads it separately at its
            // start, in its catch and in its finally, so a change made while a call is running
            // affects only that call's later entries.
            LogClass.ServerLogRequired = EnableLogging;

            // Each area object is created once, here. The fields are public and not readonly, so a
            // caller can replace them; none of the nested objects shown takes the connection
            // settings, since they all reach the database through Helper.
            AnalysisObject = new AnalysisObjectClass();
            Book = new BookClass();
            Company = new CompanyClass();
            Cube = new CubeClass();
            Diagnostic = new DiagnosticsClass();
            Dimension = new DimensionClass();
            Function = new FunctionClass();
            Script = new ScriptsClass();
            Server = new ServerClass();
            Settings = new SettingsClass();
            Site = new SiteClass();
            SiteVersion = new SiteVersionClass();
            Table = new TableClass();
            SourceFilter = new SourceFiltersClass();
            Template = new TemplateClass();
            User = new UserClass();
            Variables = new VariableClass();
            View = new ViewClass();
        }

        /// <summary>
        /// These fields are the entry points callers chain through, for example
        /// db.AnalysisObject.Cubes.Update(id, ids) for the cube links of one analysis object.
        /// </summary>
        public AnalysisObjectClass AnalysisObject;
        public BookClass Book;
        public CompanyClass Company;
        public CubeClass Cube;
        public DiagnosticsClass Diagnostic;
        public DimensionClass Dimension;
        public FunctionClass Function;
        public ScriptsClass Script;
        public ServerClass Server;
        public SettingsClass Settings;
        public SiteClass Site;
        public SiteVersionClass SiteVersion;
        public SourceFiltersClass SourceFilter;
        public TableClass Table;
        public TemplateClass Template;
        public UserClass User;
        public VariableClass Variables;
        public ViewClass View;
        
        /// <summary>
        /// Write-only: there is no getter. It sets the same global LogClass.ServerLogRequired flag
        /// as the constructor's EnableLogging argument, so it switches logging for all instances at
        /// once.
        /// </summary>
        public bool EnableLogging { set { LogClass.ServerLogRequired = value; } }
        #endregion

        #region "AnalysisObject"

        /// <summary>
        /// Handles the analysis object master rows plus two sets of link rows, one to cubes and one
        /// to dimensions. Delete below removes the links first and the master row last.
        /// </summary>
        public class AnalysisObjectClass
        {
            public AnalysisObjectClass()
            {
                // Both link objects are built with the parent, so Delete can call Cubes.Delete and
                // Dimensions.Delete without checking them for null.
                Cubes = new AnalysisObjectCubesClass();
                Dimensions = new AnalysisObjectDimensionsClass();
            }

            public AnalysisObjectCubesClass Cubes;
            public AnalysisObjectDimensionsClass Dimensions;

            /// <summary>
            /// This resolves to "BELMEVEL.Analytics.BusinessObjects.MasterDb.AnalysisObjectClass".
            /// The two nested link classes append their own names to it.
            /// </summary>
            private static string ClassName = MasterDb.ClassName + ".AnalysisObjectClass";

            /// <summary>
            /// Passes null instead of a parameter array, so the procedure runs with no arguments.
            /// It is the same procedure the two Select overloads call, and only the parameters sent
            /// tell the calls apart. The rows come back in a table named "AnalysisObjectDetails".
            /// </summary>
            public DataSet SelectAll()
            {
                // dtStart starts as the current time and is replaced by the value WriteMethodStart
                // returns when logging is on. The exception and end entries use it for timing.
                DateTime dtStart = DateTime.Now;
                string MethodName = "SelectAll";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName);
                }

                // On failure nothing is thrown to the caller. The catch logs the message and
                // returns Helper.ErrorDataSet, built from the message and stack trace. The finally
                // runs after either return, so a failed call writes both an exception entry and an
                // end entry.
                try
                {
                    return Helper.CallFillDataSet("sysaf_AnalysisObjectMaster_Select", "AnalysisObjectDetails", null);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }


            /// <summary>
            /// The Int32 id is sent as BigInt, a widening conversion, so every Int32 value fits.
            /// </summary>
            public DataSet Select(Int32 AnalysisObjectId)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "Select";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectId });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[1];
                    Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);

                    return Helper.CallFillDataSet("sysaf_AnalysisObjectMaster_Select", "AnalysisObjectDetails", Parms);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }


            /// <summary>
            /// Looks a row up by name rather than by id, using the same procedure and result table
            /// name as the id overload.
            /// </summary>
            public DataSet Select(String AnalysisObjectName, bool SelectFromTable)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "Select";

                if (LogClass.ServerLogRequired)
                {
                    // Only the name is logged. SelectFromTable is not included in the start entry.
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectName });
                }

                try
                {
                    SqlParameter[] Parms = null;
                    // When SelectFromTable is true, @SelectFromTable is sent with the value 1.
                    // When it is false, the parameter is left out entirely rather than sent as 0,
                    // so the procedure's own handling of a missing argument applies.
                    if (SelectFromTable)
                    {
                        Parms = new SqlParameter[2];
                        // The name is declared as VarChar with a size of 50.
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Name", SqlDbType.VarChar, 50, AnalysisObjectName);
                        Parms[1] = Helper.NewParameter("@SelectFromTable", SqlDbType.Bit, 1);
                    }
                    else 
                    {
                        Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Name", SqlDbType.VarChar, 50, AnalysisObjectName);
                    }

                    return Helper.CallFillDataSet("sysaf_AnalysisObjectMaster_Select", "AnalysisObjectDetails", Parms);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }


            /// <summary>
            /// Returns whatever result set the update procedure produces, under the same
            /// "AnalysisObjectDetails" table name that Select uses. All seven arguments are logged
            /// in order when logging is on.
            /// </summary>
            public DataSet Update(Int32 AnalysisObjectId, String Name, String Description, String PackageName, Int16 Standard, Int32 HistoryType, Int32 HistoryPeriod)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "Update";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
                        new object[] { AnalysisObjectId, Name, Description, PackageName, Standard, HistoryType, HistoryPeriod });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[7];
                    Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);
                    Parms[1] = Helper.NewParameter("@AnalysisObject_Name", SqlDbType.VarChar, 50, Name);
                    // Declared sizes are 100 for the description and 150 for the package name,
                    // against 50 for the name.
                    Parms[2] = Helper.NewParameter("@AnalysisObject_Description", SqlDbType.VarChar, 100, Description);
                    Parms[3] = Helper.NewParameter("@AnalysisObject_PackageName", SqlDbType.VarChar, 150, PackageName);
                    // Standard arrives as an Int16 but is declared TinyInt, whose range in SQL
                    // Server is 0 to 255.
                    Parms[4] = Helper.NewParameter("@AnalysisObject_Standard", SqlDbType.TinyInt, Standard);
                    Parms[5] = Helper.NewParameter("@AnalysisObject_HistoryType", SqlDbType.Int, HistoryType);
                    Parms[6] = Helper.NewParameter("@AnalysisObject_HistoryPeriod", SqlDbType.Int, HistoryPeriod);

                    return Helper.CallFillDataSet("sysaf_AnalysisObjectMaster_Update", "AnalysisObjectDetails", Parms);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }

            /// <summary>
            /// Returns string.Empty on success, or an error string. The master row is deleted only
            /// after both link sets are gone.
            /// </summary>
            public String Delete(Int32 AnalysisId)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "Delete";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisId });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[1];
                    Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisId);

                    // Cube links go first. Cubes.Delete catches its own exceptions and returns an
                    // error string, so a failure there arrives here as a non-empty string, not as
                    // an exception.
                    string LinkError = Cubes.Delete(AnalysisId);
                    // Dimension links are only tried when the cube delete returned empty. If this
                    // step fails, the cube links already removed stay removed.
                    if (LinkError == string.Empty) LinkError = Dimensions.Delete(AnalysisId);
                    // The master row stays, and the error is returned, when a link delete failed.
                    if (LinkError != string.Empty) return LinkError;
                    // The master delete runs last, and only when both link deletes reported
                    // success. An exception thrown here reaches the catch below.
                    Helper.CallExecuteNonQuery("sysaf_AnalysisObjectMaster_Delete", Parms);
                    return string.Empty;
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorString(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }

            #region "AnalysisObject.Cubes"

            /// <summary>
            /// Manages the link rows between one analysis object and its cubes, keyed by object id
            /// or by cube id.
            /// </summary>
            public class AnalysisObjectCubesClass
            {
                public AnalysisObjectCubesClass()
                {
                }

                /// <summary>
                /// This resolves to
                /// "BELMEVEL.Analytics.BusinessObjects.MasterDb.AnalysisObjectClass.AnalysisObjectCubesClass".
                /// </summary>
                private static string ClassName = AnalysisObjectClass.ClassName + ".AnalysisObjectCubesClass";

                public DataSet SelectByObject(Int32 AnalysisObjectId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "SelectByObject";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);

                        return Helper.CallFillDataSet("sysaf_AnalysisObjectCubes_Select", "AnalysisObjectCubesDetails", Parms);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

                public DataSet SelectByCube(Int32 CubeId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "SelectByCube";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { CubeId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, CubeId);

                        return Helper.CallFillDataSet("sysaf_AnalysisObjectCubes_Select", "AnalysisObjectCubesDetails", Parms);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }


                /// <summary>
                /// Makes one procedure call per cube id. For example, object 7 with CubeIds {4, 9}
                /// makes two calls: (7, 4), then (7, 9). Returns string.Empty when every call
                /// succeeds.
                /// </summary>
                public string Update(Int32 AnalysisObjectId, Int32[] CubeIds)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "Update";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectId, CubeIds });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[2];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);
                        // The same parameter array is reused on every pass. The initial 0 is
                        // overwritten with the current id before each call, so each call sees just
                        // one cube id.
                        Parms[1] = Helper.NewParameter("@Cube_Id", SqlDbType.BigInt, 0);

                        // An empty array makes no calls and still returns string.Empty. A null
                        // array throws inside the try and comes back as an error string. If a call
                        // fails partway through, the ids already sent stay applied and the rest
                        // are skipped.
                        for (Int32 i = 0; i < CubeIds.Length; i++)
                        {
                            Parms[1].Value = CubeIds[i];
                            Helper.CallExecuteNonQuery("sysaf_AnalysisObjectCubes_Update", Parms);
                        }
                        return string.Empty;
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorString(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

                /// <summary>
                /// Removes the cube links for one object id. AnalysisObjectClass.Delete calls it as
                /// its first step and checks the returned string for success.
                /// </summary>
                public string Delete(Int32 AnalysisObjectId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "Delete";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);

                        Helper.CallExecuteNonQuery("sysaf_AnalysisObjectCubes_Delete", Parms);
                        return string.Empty;
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorString(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

            }
            #endregion

            #region "AnalysisObject.Dimensions"

            /// <summary>
            /// Mirrors the cube link class for dimensions, with the same procedure-per-key pattern
            /// and the same string error convention.
            /// </summary>
            public class AnalysisObjectDimensionsClass
            {
                public AnalysisObjectDimensionsClass()
                {
                }

                /// <summary>
                /// This resolves to
                /// "BELMEVEL.Analytics.BusinessObjects.MasterDb.AnalysisObjectClass.AnalysisObjectDimensionsClass".
                /// </summary>
                private static string ClassName = AnalysisObjectClass.ClassName + ".AnalysisObjectDimensionsClass";

                public DataSet SelectByObject(Int32 AnalysisObjectId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "SelectByObject";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);

                        return Helper.CallFillDataSet("sysaf_AnalysisObjectDimensions_Select", "AnalysisObjectDimensionsDetails", Parms);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

                public DataSet SelectByDimension(Int32 DimensionId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "SelectByDimension";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { DimensionId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@Dimension_Id", SqlDbType.BigInt, DimensionId);

                        return Helper.CallFillDataSet("sysaf_AnalysisObjectDimensions_Select", "AnalysisObjectDimensionsDetails", Parms);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

                public DataSet SelectAll(Int32 AnalysisObjectId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "SelectAll";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName);
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);

                        return Helper.CallFillDataSet("sysaf_AnalysisObjectDimensions_Select", "AnalysisObjectDimensionsDetails", Parms);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }


                /// <summary>
                /// Follows the same per-id loop rules as the cube Update: one call per id, no calls
                /// for an empty array, an error string for a null array, and earlier ids kept when
                /// a later call fails.
                /// </summary>
                public string Update(Int32 AnalysisObjectId, Int32[] DimensionIds)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "Update";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
                            new object[] { AnalysisObjectId, DimensionIds });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[2];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);
                        Parms[1] = Helper.NewParameter("@Dimension_Id", SqlDbType.BigInt, 0);

                        for (Int32 i = 0; i < DimensionIds.Length; i++)
                        {
                            Parms[1].Value = DimensionIds[i];
                            Helper.CallExecuteNonQuery("sysaf_AnalysisObjectDimensions_Update", Parms);
                        }
                        return string.Empty;
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorString(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

                /// <summary>
                /// This is the second step of AnalysisObjectClass.Delete. It runs only after the
                /// cube link delete has returned string.Empty.
                /// </summary>
                public string Delete(Int32 AnalysisObjectId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "Delete";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { AnalysisObjectId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@AnalysisObject_Id", SqlDbType.BigInt, AnalysisObjectId);

                        Helper.CallExecuteNonQuery("sysaf_AnalysisObjectDimensions_Delete", Parms);
                        return string.Empty;
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorString(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

            }
            #endregion


        }
        #endregion

        #region "Book"

        public partial class BookClass
        {
            /// <summary>
            /// Category is created with the book object, so callers can reach db.Book.Category
            /// straight away.
            /// </summary>
            public BookClass()
            {
                Category = new BookCategoryClass();
            }

            public BookCategoryClass Category;

            /// <summary>
            /// This resolves to "BELMEVEL.Analytics.BusinessObjects.MasterDb.BookClass".
            /// </summary>
            private static string ClassName = MasterDb.ClassName + ".BookClass";

            public DataSet SelectAll(int SiteId)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "SelectAll";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { SiteId });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[1];
                    Parms[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

                    return Helper.CallFillDataSet("sysaf_BookMaster_Select", "BookDetails", Parms);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }

            public DataSet Select(int SiteId, int BookId)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "Select";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { SiteId, BookId });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[2];
                    Parms[0] = Helper.NewParameter("@Book_Id", SqlDbType.BigInt, BookId);
                    Parms[1] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

                    return Helper.CallFillDataSet("sysaf_BookMaster_Select", "BookDetails", Parms);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }

            /// <summary>
            /// Returns the update procedure's result set under "BookDetails". Failures come back as
            /// an error DataSet, as in the read methods.
            /// </summary>
            public DataSet Update(int SiteId, int BookId, string Description, string Author, string AuthorCode, bool HasPassword, string Password)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "Update";

                if (LogClass.ServerLogRequired)
                {
                    // The password is logged only as asterisks of the same length, for example
                    // "abc" becomes "***"; a null Password is logged as "".
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName,
                        new object[] { SiteId, BookId, Description, Author, AuthorCode, HasPassword, "".PadRight(Password == null ? 0 : Password.Length, '*') });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[7];
                    Parms[0] = Helper.NewParameter("@Book_Id", SqlDbType.BigInt, BookId);
                    Parms[1] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
                    Parms[2] = Helper.NewParameter("@Book_Description", SqlDbType.VarChar, 250, Description);
                    Parms[3] = Helper.NewParameter("@Book_Author", SqlDbType.VarChar, 100, Author);
                    Parms[4] = Helper.NewParameter("@Book_AuthorCode", SqlDbType.VarChar, 10, AuthorCode);
                    // HasPassword is sent as its own Bit parameter. The Password value is sent
                    // alongside it whether HasPassword is true or false.
                    Parms[5] = Helper.NewParameter("@Book_HasPassword", SqlDbType.Bit, HasPassword);
                    Parms[6] = Helper.NewParameter("@Book_Password", SqlDbType.VarChar, 50, Password);

                    return Helper.CallFillDataSet("sysaf_BookMaster_Update", "BookDetails", Parms);
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorDataSet(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }

            public string DeleteBySite(int SiteId)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "DeleteBySite";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { SiteId });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[1];
                    Parms[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

                    Helper.CallExecuteNonQuery("sysaf_BookMaster_Delete", Parms);
                    return string.Empty;
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorString(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }

            public string DeleteByBook(int BookId)
            {
                DateTime dtStart = DateTime.Now;
                string MethodName = "DeleteByBook";

                if (LogClass.ServerLogRequired)
                {
                    dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { BookId });
                }

                try
                {
                    SqlParameter[] Parms = new SqlParameter[1];
                    Parms[0] = Helper.NewParameter("@Book_Id", SqlDbType.BigInt, BookId);

                    Helper.CallExecuteNonQuery("sysaf_BookMaster_Delete", Parms);
                    return string.Empty;
                }
                catch (Exception e)
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                    return Helper.ErrorString(e.Message, e.StackTrace);
                }
                finally
                {
                    if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                }
            }


            #region "Book.BookCategory"

            public partial class BookCategoryClass
            {
                /// <summary>
                /// View is created with the category object, so db.Book.Category.View is reachable
                /// without a null check.
                /// </summary>
                public BookCategoryClass()
                {
                    View = new BookCategoryViewClass();
                }

                public BookCategoryViewClass View;

                public DataSet SelectAll(int BookId)
                {
                    DateTime dtStart = DateTime.Now;
                    string MethodName = "SelectAll";

                    if (LogClass.ServerLogRequired)
                    {
                        dtStart = LogClass.WriteMethodStart(ClassName, MethodName, new object[] { BookId });
                    }

                    try
                    {
                        SqlParameter[] Parms = new SqlParameter[1];
                        Parms[0] = Helper.NewParameter("@Book_Id", SqlDbType.BigInt, BookId);

                        return Helper.CallFillDataSet("sysaf_BookCategory_Select", "BookCategoryDetails", Parms);
                    }
                    catch (Exception e)
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, dtStart);
                        return Helper.ErrorDataSet(e.Message, e.StackTrace);
                    }
                    finally
                    {
                        if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, dtStart);
                    }
                }

            }
            #endregion
        }
        #endregion
    }
}
