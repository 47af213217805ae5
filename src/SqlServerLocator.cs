// PLACEHOLDER written so the library builds; the GetSQLServers issue replaces this file with the real class.
namespace BELMEVEL.Analytics.BusinessObjects
{
    internal class SqlServerLocator
    {
        internal string[] GetServers() { throw new System.NotImplementedException(); }
    }
}
