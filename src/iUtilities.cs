/*
 * Declares the WCF contract for SQL Server database and script calls, Analysis Services (OLAP)
 * database calls, Integration Services package calls, and SQL Agent job and schedule calls. Most
 * SQL calls receive a server name, an NT security flag, a login and a password, plus a database
 * name where one is needed, so each call names its own connection. The OLAP calls other than
 * CreateOlap receive only an OLAP server name and, where needed, a database name. Lists come back
 * as a DataSet; CheckConnection returns a bool, ConvertSiteMax and ConvertSiteCount an int, and
 * the rest a string.
 */
using System;
using System.Data;
using System.ServiceModel;

namespace BELMEVEL.Analytics.Interfaces
{
    /// <summary>
    /// The WCF service contract of UtilitiesClass: the SQL, OLAP, SSIS and SQL Agent utility calls.
    /// </summary>
    [ServiceContract]
    public interface iUtilities
    {
        [OperationContract]
        String EnableLogging(bool value);

        [OperationContract]
        String SaveSqlScripts(bool value);

        /// <summary>
        /// CheckConnection, GetNtServers, ConvertSiteMax, ConvertSiteCount and GetSQLServers take
        /// no arguments at all.
        /// </summary>
        [OperationContract]
        bool CheckConnection();

        [OperationContract]
        DataSet GetNtServers();

        /// <summary>
        /// The whole file travels inside one WCF message as a byte array, so its size is bounded by
        /// the binding's message size limits.
        /// </summary>
        [OperationContract]
        string CopyBCPFilesToTemp(string FileName, byte[] Content);

        [OperationContract]
        string DeleteFile(string FileName);

        [OperationContract]
        int ConvertSiteMax();

        [OperationContract]
        int ConvertSiteCount();

        /// <summary>
        /// Here the database name comes last, after the login and password. GetFunctions,
        /// GetStoredProcedures, GetTables, GetViews, CallFillDataSet and GetRecoveryMethod put it
        /// second, right after the server name. Because these arguments are all strings and bools,
        /// a caller that mixes up the two orders still compiles.
        /// </summary>
        [OperationContract]
        String CheckValidSqlDatabase(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName);

        [OperationContract]
        String CheckSqlDatabaseCollation(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String CollationName);

        [OperationContract]
        String CreateSqlDatabase(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String Collation);

        /// <summary>
        /// Database-second order: server, database, NT flag, login, password.
        /// </summary>
        [OperationContract]
        DataSet GetFunctions(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password);

        [OperationContract]
        String GetServerMajorVersion(String ServerName, Boolean UseNTSecurity, String LoginId, String Password);

        [OperationContract]
        DataSet GetStoredProcedures(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password);

        [OperationContract]
        DataSet GetSqlDatabases(String ServerName, Boolean UseNTSecurity, String LoginId, String Password);

        [OperationContract]
        String GetSqlServerCollation(String ServerName, Boolean UseNTSecurity, String LoginId, String Password);

        [OperationContract]
        DataSet GetSqlServerCollations(String ServerName, Boolean UseNTSecurity, String LoginId, String Password);

        [OperationContract]
        DataSet GetSQLServers();

        [OperationContract]
        DataSet GetTables(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password);

        [OperationContract]
        DataSet GetViews(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password);

        /// <summary>
        /// The only query call where the caller supplies the SQL text; dsTableName and SqlScript
        /// follow the five connection arguments.
        /// </summary>
        [OperationContract]
        DataSet CallFillDataSet(string ServerName, string DatabaseName, bool UseNTSecurity, string LoginId, string Password, string dsTableName, string SqlScript);

        [OperationContract]
        String GetRecoveryMethod(String ServerName, String DatabaseName, Boolean UseNTSecurity, String LoginId, String Password);

        /// <summary>
        /// Only RunSqlScript takes a SplitScript flag; RunSqlTransScript takes the same connection
        /// arguments and a script, but no such flag.
        /// </summary>
        [OperationContract]
        String RunSqlScript(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String Script, Boolean SplitScript);

        [OperationContract]
        String RunSqlTransScript(String ServerName, Boolean UseNTSecurity, String LoginId, String Password, String DatabaseName, String Script);

        /// <summary>
        /// SiteDescription comes first, and the server and database that follow use the
        /// database-second order.
        /// </summary>
        [OperationContract]
        String ConvertSiteSQL(String SiteDescription, String ServerName, String DatabaseName, Boolean UseNTSecurity, String LoginId, String Password, String SqlScript);

        [OperationContract]
        String GetOLAPServerVersion(string OLAPServerName);

        [OperationContract]
        String GetOLAPServerCollation(string OLAPServerName);

        [OperationContract]
        String GetOLAPServerMode(string OLAPServerName);

        [OperationContract]
        DataSet GetOlapDatabases(string OLAPServerName, bool AllObjects);

        [OperationContract]
        DataSet GetOlapDatabaseObjects(string OLAPServerName, string OLAPDatabaseName);

        /// <summary>
        /// The only call that takes both a SQL Server connection (server, database, NT flag, user,
        /// password) and an OLAP server and database, plus a script.
        /// </summary>
        [OperationContract]
        String CreateOlap(String SQLServerName, String SQLDatabaseName, Boolean UseNtSecurity, String SqlUser, String SQLPassword, String OlapServerName, String OlapDatabaseName, String Script);

        [OperationContract]
        String RunOlapScript(string OlapServerName, string OlapDatabaseName, String Script);

        [OperationContract]
        String GetDatabaseId(string OLAPServerName, String OLAPDatabaseName);

        /// <summary>
        /// Takes the source database and the new database name, both on the one OLAP server named.
        /// </summary>
        [OperationContract]
        String CloneDatabase(string OLAPServerName, String OLAPDatabaseName, String NewOLAPDatabaseName);

        [OperationContract]
        String DropDatabase(string OLAPServerName, String OLAPDatabaseName);

        /// <summary>
        /// Seventeen positional arguments, with several strings side by side: three connection
        /// strings and the source table, then sqlServer and ssisServer. A C# caller that swaps two
        /// of them is not stopped by the compiler.
        /// </summary>
        [OperationContract]
        String CreatePackage(Int32 SQLVer, string MasterDbConn, string BELMEVELDbConn, String SiteDbConn, String SourceTable, Int32 SiteId, String siteDescription, Int32 MasterCompanyId, Int32 CompanyId, String CompanyCode, String CompanyDescription, String sqlServer, String ssisServer, Boolean ReCreatePackage, Boolean RunAsTransaction, String keyString, String Columns);

        /// <summary>
        /// The defaults for CompanyName, PackageName and DeleteCustom are filled in by the C#
        /// compiler only at call sites that go through this interface type.
        /// </summary>
        [OperationContract]
        string DeletePackage(String SiteName, String CompanyName = "", String PackageName = "", bool DeleteCustom = false);

        /// <summary>
        /// The SQL Agent calls take the usual five connection arguments, followed by a job, step or
        /// schedule name where one is needed.
        /// </summary>
        [OperationContract]
        DataSet SelectAllJobs(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase);

        [OperationContract]
        DataSet SelectJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);

        /// <summary>
        /// JobId is passed as a String, not a Guid, alongside both JobName and NewJobName.
        /// </summary>
        [OperationContract]
        String UpdateJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobId, String JobName, Boolean Enabled, String Description, String CategoryName, String NewJobName);

        [OperationContract]
        String DeleteJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);

        /// <summary>
        /// Takes a StepName besides the job name, whereas StopJob takes only the job name.
        /// </summary>
        [OperationContract]
        string StartJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String StepName);

        [OperationContract]
        string StopJob(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);

        [OperationContract]
        DataSet SelectAllJobStep(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);

        /// <summary>
        /// ServerName has an empty default, which the compiler applies only for callers that go
        /// through this interface; OnSuccess and OnFail are Int32 values.
        /// </summary>
        [OperationContract]
        String UpdateJobStep(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String StepName, String SubSystem, String SqlCommand, Int32 OnSuccess, Int32 OnFail, String ServerName = "");

        [OperationContract]
        DataSet SelectAllSchedules(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase);

        /// <summary>
        /// All schedule timing travels as Int32 values, including the active start and end dates
        /// and times, rather than as DateTime.
        /// </summary>
        [OperationContract]
        String AddSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String ScheduleName, Boolean Enabled, Int32 FrequencyType, Int32 FrequencyInterval, Int32 FrequencySubDayType, Int32 FrequencySubDayInterval, Int32 FrequencyRelativeInterval, Int32 FrequencyRecurranceFactor, Int32 ActiveStartDate, Int32 ActiveEndDate, Int32 ActiveStartTime, Int32 ActiveEndTime);

        /// <summary>
        /// Same arguments as AddSchedule, but with NewScheduleName inserted after ScheduleName, so
        /// positional calls to the two differ from that point on.
        /// </summary>
        [OperationContract]
        String UpdateSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String ScheduleName, String NewScheduleName, Boolean Enabled, Int32 FrequencyType, Int32 FrequencyInterval, Int32 FrequencySubDayType, Int32 FrequencySubDayInterval, Int32 FrequencyRelativeInterval, Int32 FrequencyRecurranceFactor, Int32 ActiveStartDate, Int32 ActiveEndDate, Int32 ActiveStartTime, Int32 ActiveEndTime);

        [OperationContract]
        String DeleteSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String ScheduleName, Boolean ForceDelete);

        /// <summary>
        /// AttachSchedule and DetachSchedule take the same arguments: the job name first, then the
        /// schedule name.
        /// </summary>
        [OperationContract]
        String AttachSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String ScheduleName);

        [OperationContract]
        String DetachSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName, String ScheduleName);

        [OperationContract]
        DataSet SelectJobSchedule(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);

        [OperationContract]
        DataSet SelectJobHistory(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);

        [OperationContract]
        String DeleteJobHistory(String SQLServer, Boolean NTSecurity, String SQLLoginId, String SQLPassword, String SQLDatabase, String JobName);
    }
}
