// PLACEHOLDER written so the library builds; the DataOlap issue replaces this file with the real class.
namespace BELMEVEL.Analytics.Olap2014
{
    public class DataOlap2014 : BELMEVEL.Analytics.Olap2012.DataOlap2012
    {
        public DataOlap2014(bool logRequired, string logFileName) : base(logRequired, logFileName) { }
    }
}
