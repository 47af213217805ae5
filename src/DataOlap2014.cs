namespace BELMEVEL.Analytics.Olap2014
{
    /// <summary>
    /// The Analysis Services calls for a version 12 server: those of DataOlap2012.
    /// </summary>
    public class DataOlap2014 : BELMEVEL.Analytics.Olap2012.DataOlap2012
    {
        public DataOlap2014(bool logRequired, string logFileName) : base(logRequired, logFileName) { }
    }
}
