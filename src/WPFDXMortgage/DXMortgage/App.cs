/*
 * Starts the program. Main builds the parameter dictionary from an Oracle connection made with the
 * OracleDB connection string, an empty DataSet and a null proxy. It passes the dictionary to an
 * FLTCOTS document's SetUp, then runs an App whose single window shows that document.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.Windows;

namespace WPFExcelReport
{
    public class App : Application
    {
        /// <summary>
        /// WPF needs its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection(ConfigurationManager.ConnectionStrings["OracleDB"].ConnectionString);
            dicParamater["dsParamaters"] = new DataSet();
            //no report server: the queries go to Oracle itself
            dicParamater["proxy"] = null;
            FLTCOTS document = new FLTCOTS();
            document.SetUp(dicParamater);
            new App().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
