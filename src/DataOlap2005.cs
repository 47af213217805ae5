using System;
using System.Data;

// PLACEHOLDER written so the library builds; the DataOlap issue replaces this file with the real class.
namespace BELMEVEL.Analytics.Olap2005
{
    public class DataOlap2005
    {
        public DataOlap2005(bool logRequired, string logFileName) { }
        public string ServerVersion(string server) { throw new NotImplementedException(); }
        public DataSet GetDatabases(string server, bool allObjects) { throw new NotImplementedException(); }
        public DataSet GetDatabaseObjects(string server, string database) { throw new NotImplementedException(); }
        public string RunOlapScript(string server, string script) { throw new NotImplementedException(); }
        public string GetDatabaseId(string server, string database) { throw new NotImplementedException(); }
        public string CloneDatabase(string server, string database, string newDatabase) { throw new NotImplementedException(); }
        public string DropDatabase(string server, string database) { throw new NotImplementedException(); }
        public string CreatePackage(string MasterDbConn, string BELMEVELDbConn, string SiteDbConn, string SourceTable, int SiteId, string siteDescription, int MasterCompanyId, int CompanyId, string CompanyCode, string CompanyDescription, string sqlServer, string ssisServer, bool ReCreatePackage, bool RunAsTransaction, string keyString, string Columns) { throw new NotImplementedException(); }
    }
}
