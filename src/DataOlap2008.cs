// PLACEHOLDER written so the library builds; the DataOlap issue replaces this file with the real class.
namespace BELMEVEL.Analytics.Olap2008
{
    public class DataOlap2008 : BELMEVEL.Analytics.Olap2005.DataOlap2005
    {
        public DataOlap2008(bool logRequired, string logFileName) : base(logRequired, logFileName) { }
    }
}
