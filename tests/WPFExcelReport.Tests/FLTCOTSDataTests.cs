/*
 * Tests FLTCOTSData without a database. Each test queues DataSets in the proxy's Answers in the
 * order the code will query, makes the call, and then inspects the returned tables and the SQL
 * texts recorded in Queries. Text in the answers is stored as GB2312 bytes read as ISO-8859-1, so
 * each check also shows that the data class converts that text back.
 */
using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class FLTCOTSDataTests
    {
        //as FLTCOTS.SetUp joins it, with the report server's client as proxy
        private FLTCOTSData NewData(IntexReptServBLClient proxy)
        {
            FLTCOTSData data = new FLTCOTSData();
            // An unopened connection is enough, because Connect2Proxy never uses it while a proxy
            // is set.
            data.OracleDB = new OracleConnection();
            data.proxy = proxy;
            return data;
        }

        //the database hands GB2312 text over as ISO-8859-1 characters
        private static string AsStored(string text)
        {
            // ISO-8859-1 maps each byte to one char, so the result carries the GB2312 bytes
            // unchanged.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        /// <summary>
        /// One untyped table with the named columns in order; the caller adds the rows.
        /// </summary>
        private static DataSet Answer(params string[] columns)
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add();
            foreach (string column in columns)
                table.Columns.Add(column);
            return ds;
        }

        //the row FLTCOTS fills from txtORDER
        private static DataRow OrderRow(string strOrder)
        {
            DataTable tableUI = new DataTable("UIData");
            tableUI.Columns.Add("ORDER", typeof(string));
            DataRow dwUI = tableUI.NewRow();
            dwUI["ORDER"] = strOrder;
            return dwUI;
        }

        /// <summary>
        /// Two positions of one order; the VAFPVAR values keep a trailing space, which the ABPOS
        /// query is expected to preserve.
        /// </summary>
        private static DataSet VKPOSAnswer()
        {
            DataSet ds = Answer("VKPAUFLFD", "VKPAUFPOS", "REMARK", "VAFPART", "VAFPVAR", "VAFFFARBE");
            ds.Tables[0].Rows.Add("123456", "001", "", "ART1", "V1 ", "RED");
            ds.Tables[0].Rows.Add("123456", "002", "", "ART2", "V2 ", "BLUE");
            return ds;
        }

        /// <summary>
        /// The first answer holds the positions, followed by one remark answer per position in row
        /// order. The expected result joins each remark line with a trailing newline, sends three
        /// queries in all, and doubles the quote of 12'3456 in the SQL.
        /// </summary>
        [Fact]
        public void OrderQueryFillsEachPositionWithItsRemarks()
        {
            IntexReptServBLClient proxy = new IntexReptServBLClient();
            proxy.Answers.Enqueue(VKPOSAnswer());
            DataSet remark1 = Answer("FPOS", "TXTKTEXT");
            remark1.Tables[0].Rows.Add("000", AsStored("全部交货"));
            remark1.Tables[0].Rows.Add("001", AsStored("加急"));
            proxy.Answers.Enqueue(remark1);
            DataSet remark2 = Answer("FPOS", "TXTKTEXT");
            remark2.Tables[0].Rows.Add("002", AsStored("蓝色"));
            proxy.Answers.Enqueue(remark2);
            DataSet result = NewData(proxy).BuildFLTCOTSData(OrderRow("12'3456"));

            DataTable vkpos = result.Tables["VKPOS"];
            Assert.Equal(2, vkpos.Rows.Count);
            string nl = System.Environment.NewLine;
            Assert.Equal("全部交货" + nl + "加急" + nl, vkpos.Rows[0]["REMARK"]);
            Assert.Equal("蓝色" + nl, vkpos.Rows[1]["REMARK"]);
            Assert.Equal(3, proxy.Queries.Count);
            Assert.Contains("to_number(A.VKPAUFLFD) = '12''3456'", proxy.Queries[0]);
            Assert.Contains("SUBSTR(A.TXTISIND,9,3) = '002'", proxy.Queries[2]);
        }

        /// <summary>
        /// Passes the second position and expects one query filtered by its order number, article,
        /// variant and colour, with the SUPPLIER text converted back.
        /// </summary>
        [Fact]
        public void OrderPositionShowsOrdersWithDecodedSupplier()
        {
            IntexReptServBLClient proxy = new IntexReptServBLClient();
            DataSet abpos = Answer("CO", "ORDERTYP", "SUPPLIER");
            abpos.Tables[0].Rows.Add("123456/7", "Purchase Order", AsStored("纱厂"));
            proxy.Answers.Enqueue(abpos);
            DataRow dwVKPOS = VKPOSAnswer().Tables[0].Rows[1];

            DataSet result = NewData(proxy).GetABPOS(dwVKPOS);

            Assert.Equal("纱厂", result.Tables["ABPOS"].Rows[0]["SUPPLIER"]);
            Assert.Contains("TRIM(A.EKKKNTRNRL) ='123456'", proxy.Queries[0]);
            Assert.Contains("A.GAGART = 'ART2' AND A.GAGVAR ='V2 ' AND A.GAGFARBE ='BLUE'", proxy.Queries[0]);
        }

        /// <summary>
        /// The remark answer lacks TXTKTEXT. The test expects the error to be traced and to name
        /// the column, both positions to remain, and the second position's remark query to still be
        /// sent.
        /// </summary>
        [Fact]
        public void RemarkAnswerWithoutTextIsTracedAndPositionsStay()
        {
            IntexReptServBLClient proxy = new IntexReptServBLClient();
            proxy.Answers.Enqueue(VKPOSAnswer());
            DataSet remark = Answer("FPOS");
            remark.Tables[0].Rows.Add("001");
            proxy.Answers.Enqueue(remark);
            // Trace.Listeners is process-wide, so the listener is removed in finally even if the
            // call throws.
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);

            DataSet result;
            try
            {
                result = NewData(proxy).BuildFLTCOTSData(OrderRow("123456"));
            }
            finally
            {
                listener.Flush();
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("TXTKTEXT", log.ToString());
            Assert.Equal(2, result.Tables["VKPOS"].Rows.Count);
            Assert.Equal(3, proxy.Queries.Count);
        }
    }
}
