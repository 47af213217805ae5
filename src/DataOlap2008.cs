namespace BELMEVEL.Analytics.Olap2008
{
    /// <summary>
    /// The Analysis Services calls for a version 10 server: those of DataOlap2005.
    /// </summary>
    public class DataOlap2008 : BELMEVEL.Analytics.Olap2005.DataOlap2005
    {
        public DataOlap2008(bool logRequired, string logFileName) : base(logRequired, logFileName) { }
    }
}
