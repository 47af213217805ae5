namespace BELMEVEL.Analytics.Olap2012
{
    /// <summary>
    /// The Analysis Services calls for a version 11 server: those of DataOlap2008, and the server's collation and mode.
    /// </summary>
    public class DataOlap2012 : BELMEVEL.Analytics.Olap2008.DataOlap2008
    {
        public DataOlap2012(bool logRequired, string logFileName) : base(logRequired, logFileName) { }

        public string ServerCollation(string server)
        {
            return Text("ServerCollation", server, olap => olap.ServerProperties["CollationName"].Value);
        }

        public string ServerMode(string server)
        {
            return Text("ServerMode", server, olap => olap.ServerMode.ToString());
        }
    }
}
