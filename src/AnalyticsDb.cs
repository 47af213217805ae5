/*
 * Exposes an analytics database's company, date and fiscal-period dimension tables as service
 * operations, each of which runs one or more named stored procedures through Helper. Every
 * operation receives its full connection details (server, Windows or SQL login, password,
 * database), builds typed SqlParameter arrays and hands them to Helper.CallFillDataSet for reads
 * or Helper.CallExecuteNonQuery for writes. Failures are caught and turned into a value rather
 * than thrown: reads return Helper.ErrorDataSet and writes return Helper.ErrorString, while an
 * empty string means success. Logging is controlled by the static LogClass.ServerLogRequired flag,
 * which EnableLogging sets for the whole process and which every other operation checks before
 * writing its start, exception and end entries.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;
using BELMEVEL.Analytics.Data;
using BELMEVEL.Analytics.Interfaces;
using BELMEVEL.Analytics.Utilities;

namespace BELMEVEL.Analytics.BusinessObjects
{
    /// <summary>
    /// Implements iAnalyticsDb with no instance state, so each call depends only on its arguments
    /// and on the static logging flag in LogClass.
    /// </summary>
    public class AnalyticsDb : iAnalyticsDb
    {
        /// <summary>
        /// Passed as the first argument of every log call so that all entries from these operations
        /// carry the same class name.
        /// </summary>
        static private string ClassName = "BELMEVEL.Analytics.BusinessObjects.AnalyticsDb";

        /// <summary>
        /// Needs no setup, because every operation receives its connection details as arguments
        /// rather than reading them from fields.
        /// </summary>
        public AnalyticsDb() { }

        /// <summary>
        /// Sets the process-wide logging flag that every other operation reads, so the change
        /// affects later calls from any client; the attribute gives each operation a transaction
        /// scope that WCF completes whenever the method returns without throwing, and releases the
        /// service instance after the call.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string EnableLogging(bool value)
        {
            // Used only when the exception is logged; this operation writes no start or end
            // entries.
            DateTime startTime = DateTime.Now;
            string methodName = "EnableLogging";
            try
            {
                // A static setting, so it takes effect for all instances and all later calls, not
                // only for this client.
                LogClass.ServerLogRequired = value;
                return String.Empty;
            }
            catch (System.Exception ex)
            {
                // The flag is read after the assignment, so a failure is logged only when logging
                // is on at that point.
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                // Callers tell success from failure by the result: an empty string means success
                // and anything else is the formatted error.
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the company dimension rows that match the given id and code by running
        /// Dim_Company_Select and returning the filled DataSet, or an error DataSet built from the
        /// exception if the call fails.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public DataSet SelectCompanyDimension(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase, int CompanyId,
            string CompanyCode)
        {
            // Holds the local clock time until WriteMethodStart replaces it, and is then handed to
            // the exception and end log calls so they refer to the same start.
            DateTime startTime = DateTime.Now;
            string methodName = "SelectCompanyDimension";

            // Only the password's length reaches the log, as a row of asterisks; for example, a
            // six-character password is logged as ******.
            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    CompanyId,
                    CompanyCode);
            try
            {
                // Company id is sent as BigInt and code as VarChar(10), so a code longer than ten
                // characters does not fit the declared size.
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = Helper.NewParameter("@Company_Id",
                    SqlDbType.BigInt, CompanyId);
                parameters[1] = Helper.NewParameter("@Company_Code",
                    SqlDbType.VarChar, 10, CompanyCode);

                // SiteCompanyDetails is passed to Helper.CallFillDataSet together with the
                // procedure name, and the DataSet it returns goes straight back to the caller.
                return Helper.CallFillDataSet(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_Company_Select", "SiteCompanyDetails",
                    parameters);
            }
            catch (System.Exception ex)
            {
                // Logged before the error DataSet is built, and the finally block still writes the
                // end entry afterwards, so a failed call produces both an exception entry and an
                // end entry.
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                // Returning rather than throwing means the caller must inspect the DataSet to
                // detect a failure.
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                // Runs on both the success and the error path because it sits in finally.
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Adds a company dimension row from a code and name through Dim_Company_Insert; the new
        /// row's id is not returned, only an empty string on success or an error string.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string InsertCompanyDimension(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase, string CompanyCode,
            string CompanyName)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "InsertCompanyDimension";

            // The logged argument list mirrors the method's parameters in order, with the password
            // masked.
            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    CompanyCode,
                    CompanyName);
            try
            {
                // Code is VarChar(10) and name VarChar(50); the id is left out, so the procedure
                // receives only the two text values.
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = Helper.NewParameter("@Company_Code",
                    SqlDbType.VarChar, 10, CompanyCode);
                parameters[1] = Helper.NewParameter("@Company_Name",
                    SqlDbType.VarChar, 50, CompanyName);

                // Any result of the procedure is discarded; success is signalled only by reaching
                // the return below without an exception.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_Company_Insert", parameters);

                return String.Empty;
            }
            catch (System.Exception ex)
            {
                // Exceptions from building parameters or running the procedure are logged here and
                // turned into an error string instead of reaching the client.
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Changes the code and name of the company row identified by CompanyId through
        /// Dim_Company_Update, returning an empty string on success or an error string.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string UpdateCompanyDimension(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase, int CompanyId,
            string CompanyCode, string CompanyName)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "Update";

            // Logs all three business values along with the connection details, the password
            // masked as asterisks.
            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    CompanyId,
                    CompanyCode,
                    CompanyName);
            try
            {
                // Same id, code and name types and sizes as the select and insert operations:
                // BigInt, VarChar(10) and VarChar(50).
                SqlParameter[] parameters = new SqlParameter[3];
                parameters[0] = Helper.NewParameter("@Company_Id",
                    SqlDbType.BigInt, CompanyId);
                parameters[1] = Helper.NewParameter("@Company_Code",
                    SqlDbType.VarChar, 10, CompanyCode);
                parameters[2] = Helper.NewParameter("@Company_Name",
                    SqlDbType.VarChar, 50, CompanyName);

                // The number of affected rows is not checked, so an id that matches no row still
                // returns an empty string.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_Company_Update", parameters);

                return String.Empty;
            }
            catch (System.Exception ex)
            {
                // The finally block still writes the end entry after this exception entry.
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Reads the date dimension through Dim_Date_Select, which takes no parameters, and returns
        /// the filled DataSet or an error DataSet.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public DataSet SelectDateDimensionRange(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "SelectDateDimensionRange";

            // Only connection details are logged because this operation has no business arguments.
            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase);
            try
            {
                // A typed null array is passed explicitly so the call has no parameters to add.
                SqlParameter[] noParameters = null;
                // SiteDateDetails is handed to Helper.CallFillDataSet with the procedure name, as
                // with the company select.
                return Helper.CallFillDataSet(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_Date_Select", "SiteDateDetails",
                    noParameters);
            }
            catch (System.Exception ex)
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                // Returned in place of the data so the client gets a DataSet whichever way the
                // call ends.
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string SetDateDimensionRange(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase, DateTime StartDate,
            DateTime EndDate)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "SetDateDimensionRange";

            // Both range ends are logged so a partial fill can be matched against the requested
            // range.
            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    StartDate,
                    EndDate);
            try
            {
                // tempStart and tempEnd bound the slice sent in the current pass of the loop.
                DateTime tempStart,tempEnd;
                // Cleared once a slice reaches EndDate, which ends the loop after that slice has
                // been sent.
                bool again = true;
                // True only for the first procedure call, which lets the procedure treat the first
                // slice differently from the ones that follow.
                bool firstTime = true;
                // One array is reused on every pass; all three slots are reassigned before each
                // call.
                SqlParameter[] parameters = new SqlParameter[3];

                tempStart = StartDate;
                // Trace: from 2000-01-01 to 2012-06-30 the passes send 2000-01-01..2005-01-01,
                // then 2005-01-02..2010-01-02, then 2010-01-03..2012-06-30, so three calls in all.
                while (again)
                {
                    // AddYears keeps the day and the time of day, so each slice spans five
                    // calendar years plus one day when both ends are counted.
                    tempEnd = tempStart.AddYears(5);
                    // Clamps the last slice so no call extends past the requested end.
                    if (tempEnd > EndDate)
                        tempEnd = EndDate;

                    // Both ends are sent as DateTime, so any time-of-day part of the arguments
                    // reaches the procedure unchanged.
                    parameters[0] = Helper.NewParameter("@StartDate",
                        SqlDbType.DateTime, tempStart);
                    parameters[1] = Helper.NewParameter("@EndDate",
                        SqlDbType.DateTime, tempEnd);
                    parameters[2] = Helper.NewParameter("@FirstCall",
                        SqlDbType.Bit, firstTime);
                    // A failure in any slice jumps to the catch block; slices sent earlier are not
                    // undone by this method.
                    Helper.CallExecuteNonQuery(SQLServer, NTSecurity,
                        SQLLoginId, SQLPassword, SQLDatabase,
                        "Dim_Date_Insert", parameters);
                    
                    // Cleared after the first call so every later slice is sent with @FirstCall
                    // false.
                    firstTime = false;
                    // The next slice starts the day after this one ends, so consecutive slices
                    // neither overlap nor leave a gap at day level.
                    tempStart = tempEnd.AddDays(1);
                    // Tested after the call, so at least one call is made even when StartDate is
                    // not before EndDate; in that case tempEnd is clamped to EndDate and the loop
                    // stops after that single call.
                    if (tempEnd >= EndDate)
                        again = false;
                }
                return String.Empty;
            }
            catch (System.Exception ex)
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                // The error string replaces the normal empty result, so the caller cannot tell how
                // many slices were written before the failure.
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /* Fiscal Period */
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public DataSet SelectAllFiscalPeriod(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase)
        {
            // Returns every fiscal period definition by sending zero for both the id and month
            // filters of Dim_FiscalPeriodDef_Select.
            DateTime startTime = DateTime.Now;
            string methodName = "SelectAllFiscalPeriod";

            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase);
            try
            {
                // These fixed zero values are the only difference from SelectFiscalPeriod, which
                // sends caller-supplied values to the same procedure.
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = Helper.NewParameter("@FiscalPeriod_Id",
                    SqlDbType.BigInt, 0);
                parameters[1] = Helper.NewParameter("@Month_Of_Year",
                    SqlDbType.Int, 0);

                // Uses the same procedure and the same FiscalPeriodDetails name as
                // SelectFiscalPeriod, so both operations hand back the same DataSet shape.
                return Helper.CallFillDataSet(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_FiscalPeriodDef_Select", "FiscalPeriodDetails",
                    parameters);
            }
            catch (System.Exception ex)
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Reads fiscal period definitions filtered by id and month through
        /// Dim_FiscalPeriodDef_Select and returns the filled DataSet or an error DataSet.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public DataSet SelectFiscalPeriod(string SQLServer, bool NTSecurity,
                        string SQLLoginId, string SQLPassword,
                        string SQLDatabase, int PeriodId, int PeriodMonth)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "SelectFiscalPeriod";

            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    PeriodId,
                    PeriodMonth);
            try
            {
                SqlParameter[] parameters = new SqlParameter[2];
                // PeriodId is an int widened into a BigInt parameter, and the month goes in as
                // Int.
                parameters[0] = Helper.NewParameter("@FiscalPeriod_Id",
                    SqlDbType.BigInt, PeriodId);
                parameters[1] = Helper.NewParameter("@Month_Of_Year",
                    SqlDbType.Int, PeriodMonth);

                return Helper.CallFillDataSet(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_FiscalPeriodDef_Select", "FiscalPeriodDetails",
                    parameters);
            }
            catch (System.Exception ex)
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                return Helper.ErrorDataSet(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Adds a fiscal period definition for one month with its description through
        /// Dim_FiscalPeriodDef_Insert, returning an empty string on success or an error string.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string InsertFiscalPeriod(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase, int PeriodMonth,
            string Description)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "InsertFiscalPeriod";

            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    PeriodMonth,
                    Description);
            try
            {
                SqlParameter[] parameters = new SqlParameter[2];
                // The month number is sent as Int; its range is not checked here, so any value
                // reaches the procedure.
                parameters[0] = Helper.NewParameter("@Month_Of_Year",
                    SqlDbType.Int, PeriodMonth);
                // The description goes to @The_Month as VarChar(15), the same size the update
                // operation uses.
                parameters[1] = Helper.NewParameter("@The_Month",
                    SqlDbType.VarChar, 15, Description);

                Helper.CallExecuteNonQuery(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_FiscalPeriodDef_Insert", parameters);

                return String.Empty;
            }
            catch (System.Exception ex)
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Sets the descriptions of months one to twelve in order by calling UpdateFiscalPeriod
        /// once per month, stopping at the first failure and returning its error string.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string UpdateAllFiscalPeriod(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase,
            string Period1, string Period2, string Period3, string Period4,
            string Period5, string Period6, string Period7, string Period8,
            string Period9, string Period10, string Period11, string Period12)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "UpdateAllFiscalPeriod";

            // The twelve descriptions are logged here, and each inner UpdateFiscalPeriod call
            // writes its own start and end entries as well.
            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    Period1, Period2, Period3, Period4,
                    Period5, Period6, Period7, Period8,
                    Period9, Period10, Period11, Period12);
            try
            {
                // Called as an ordinary method rather than through the service, so its attribute
                // adds no separate scope and the inner call runs inside this operation's
                // transaction scope.
                string result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 1, Period1);
                // UpdateFiscalPeriod catches its own exceptions and returns them as text, so a
                // non-empty result is the only failure signal; months updated before it keep their
                // changes as far as this method is concerned.
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 2, Period2);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 3, Period3);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 4, Period4);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 5, Period5);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 6, Period6);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 7, Period7);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 8, Period8);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 9, Period9);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 10, Period10);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 11, Period11);
                if (!String.IsNullOrEmpty(result))
                    return result;

                result = UpdateFiscalPeriod(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase, 12, Period12);
                if (!String.IsNullOrEmpty(result))
                    return result;

                // Reached only when all twelve calls returned empty strings.
                return String.Empty;
            }
            catch (System.Exception ex)
            {
                // Reached only by an exception outside the inner calls, such as one raised while
                // logging, because each inner call catches its own.
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }

        /// <summary>
        /// Changes the description of the fiscal period for one month through
        /// Dim_FiscalPeriodDef_Update; it is exposed directly and also called twelve times in a row
        /// by UpdateAllFiscalPeriod.
        /// </summary>
        [OperationBehavior(
        AutoDisposeParameters = true,
        ReleaseInstanceMode = ReleaseInstanceMode.AfterCall,
        TransactionAutoComplete = true,
        TransactionScopeRequired = true)]
        public string UpdateFiscalPeriod(
            string SQLServer, bool NTSecurity, string SQLLoginId,
            string SQLPassword, string SQLDatabase, int PeriodMonth,
            string Description)
        {
            DateTime startTime = DateTime.Now;
            string methodName = "UpdateFiscalPeriod";

            if (LogClass.ServerLogRequired)
                startTime = LogClass.WriteMethodStart(ClassName, methodName,
                    SQLServer,
                    NTSecurity,
                    SQLLoginId,
                    "".PadRight(SQLPassword.Length, '*'),
                    SQLDatabase,
                    PeriodMonth,
                    Description);
            try
            {
                // The month identifies the row and the description is sent as VarChar(15),
                // matching the insert operation.
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = Helper.NewParameter("@Month_Of_Year",
                    SqlDbType.Int, PeriodMonth);
                parameters[1] = Helper.NewParameter("@The_Month",
                    SqlDbType.VarChar, 15, Description);

                // The affected row count is not checked, so a month with no existing definition
                // still returns an empty string.
                Helper.CallExecuteNonQuery(SQLServer, NTSecurity,
                    SQLLoginId, SQLPassword, SQLDatabase,
                    "Dim_FiscalPeriodDef_Update", parameters);

                return String.Empty;
            }
            catch (System.Exception ex)
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodException(ClassName, methodName, ex.Message, startTime);
                // UpdateAllFiscalPeriod relies on this non-empty return to stop before updating
                // the next month.
                return Helper.ErrorString(ex.Message, ex.StackTrace);
            }
            finally
            {
                if (LogClass.ServerLogRequired)
                    LogClass.WriteMethodEnd(ClassName, methodName, startTime);
            }
        }
    }
}
