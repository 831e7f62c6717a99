using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    public class BaseReport
    {
        public DataSet dsSource = null;
        /// <summary>
        /// each report writes through its own agent
        /// </summary>
        public ExcelAgent exAgent = new ExcelAgent();

        public BaseReport() { }
        public BaseReport(Dictionary<string, object> dicParamater)
        {
            // the dictionary must hold a DataSet under dsSource, or this throws
            dsSource = (DataSet)dicParamater["dsSource"];
        }

        //"DirectPrint": the workbook goes straight to its file, there is no Excel window or printer here
        public virtual void WriteExcelReport(string fileType)
        {
            exAgent.Save();
        }
    }
}
