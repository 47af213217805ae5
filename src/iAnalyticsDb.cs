/*
 * Declares the WCF contract for reading and changing company, date range and fiscal period data in
 * a SQL database that the caller names. Every operation except EnableLogging receives a server
 * name, an NT security flag, a login, a password and a database name, so each call names its own
 * connection. Operations whose names start with Select return a DataSet, and all others return a
 * string.
 */
using System;
using System.Data;
using System.ServiceModel;

namespace BELMEVEL.Analytics.Interfaces
{
    /// <summary>
    /// The WCF service contract of AnalyticsDb: the site database dimension calls.
    /// </summary>
    [ServiceContract]
    public interface iAnalyticsDb
    {
        /// <summary>
        /// Takes no connection arguments, unlike every other operation here.
        /// </summary>
        [OperationContract]
        string EnableLogging(bool value);

        [OperationContract]
        DataSet SelectCompanyDimension(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, int CompanyId, string CompanyCode);

        [OperationContract]
        string InsertCompanyDimension(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, string CompanyCode, string CompanyName);

        [OperationContract]
        string UpdateCompanyDimension(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, int CompanyId, string CompanyCode, string CompanyName);

        [OperationContract]
        DataSet SelectDateDimensionRange(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase);

        /// <summary>
        /// The range travels as two DateTime values, while SelectDateDimensionRange takes no range
        /// arguments at all.
        /// </summary>
        [OperationContract]
        string SetDateDimensionRange(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, DateTime StartDate, DateTime EndDate);

        [OperationContract]
        DataSet SelectAllFiscalPeriod(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase);

        [OperationContract]
        DataSet SelectFiscalPeriod(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, int PeriodId, int PeriodMonth);

        [OperationContract]
        string InsertFiscalPeriod(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, int PeriodMonth, string Description);

        /// <summary>
        /// Sets all twelve periods in one call, each as its own string argument from Period1 to
        /// Period12, whereas UpdateFiscalPeriod sets a single one, chosen by PeriodMonth.
        /// </summary>
        [OperationContract]
        string UpdateAllFiscalPeriod(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, string Period1, string Period2, string Period3, string Period4, string Period5, string Period6, string Period7, string Period8, string Period9, string Period10, string Period11, string Period12);

        [OperationContract]
        string UpdateFiscalPeriod(string SQLServer, bool NTSecurity, string SQLLoginId, string SQLPassword, string SQLDatabase, int PeriodMonth, string Description);
    }
}
