/*
 * A BaseFunction built directly from a connection and a report-server client instead of from a
 * parameter dictionary.
 */
using System.Data.OracleClient;
using WPFExcelReport;

namespace INTEX.DataBase.Tools
{
    public class INTEXDBC : BaseFunction
    {
        public INTEXDBC(OracleConnection OracleDB, IntexReptServBLClient proxy)
        {
            this.OracleDB = OracleDB;
            this.proxy = proxy;
        }
    }
}
