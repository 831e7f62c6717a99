// Stand-in for the client of the INTEX report server. The real one is a WCF client of a server
// that runs the SQL it is sent on the INTEX Oracle database; neither can be had here.
// It keeps each query text, in order, in Queries, and answers with the next DataSet that its
// caller put into Answers, or an empty DataSet when none is left.
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        public List<string> Queries = new List<string>();
        public Queue<DataSet> Answers = new Queue<DataSet>();

        public DataSet GetData(string strSQL)
        {
            Queries.Add(strSQL);
            return Answers.Count > 0 ? Answers.Dequeue() : new DataSet();
        }
    }
}
