// PLACEHOLDER written so the library builds; the DataOlap issue replaces this file with the real class.
namespace BELMEVEL.Analytics.Olap2012
{
    public class DataOlap2012 : BELMEVEL.Analytics.Olap2008.DataOlap2008
    {
        public DataOlap2012(bool logRequired, string logFileName) : base(logRequired, logFileName) { }
        public string ServerCollation(string server) { throw new System.NotImplementedException(); }
        public string ServerMode(string server) { throw new System.NotImplementedException(); }
    }
}
