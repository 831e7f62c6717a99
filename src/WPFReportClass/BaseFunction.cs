/*
 * Holds the Oracle connection and the optional report-server client that query classes share, and
 * runs a query through whichever one is set. The dictionary constructor reads both from the
 * OracleDB and proxy keys, so a dictionary that lacks either key throws. Connect2Proxy sends only
 * the command text to the proxy; otherwise it fills a new DataSet from the command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy = null;
        public OracleCommand orlReadCommand;

        public BaseFunction() { }
        public BaseFunction(Dictionary<String, Object> DicGlobalPara)
        {
            OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
            proxy = (IntexReptServBLClient)DicGlobalPara["proxy"];
        }

        //the report server runs the query when there is one, else the database itself
        public DataSet Connect2Proxy(OracleCommand orlReadCommand)
        {
            if (proxy != null)
                return proxy.GetData(orlReadCommand.CommandText);
            DataSet ds = new DataSet();
            new OracleDataAdapter(orlReadCommand).Fill(ds);
            return ds;
        }
    }
}
