/*
 * Fills Excel sheets for warp-yarn and weft-yarn cards from the WARPYARN and WEFTYARN tables of
 * dsSource, writing through exAgent. WriteExcelReport handles the warp table and WriteExcel the
 * weft table. Each opens the same template workbook and creates a sheet whose name is taken from
 * the first row's ARTICLE. It then writes every row and hands over to the base report with
 * DirectPrint. The fill methods place each data row on two sheet rows starting at row 4, and they
 * log any failure instead of raising it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    class FLTCOTSReport : BaseReport
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy = null;
        Dictionary<string, object> dicParamater = null;
        public DataSet dsResult = null;
        
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet setUI = new DataSet();
        private string ABPAUFFKRS;
        private string ABPAUFFLFD;
        private string ABPAUFFPOS;
        private string DocType;
        private string strCompany;
        private string strExcelFile = null;
        private string CellName = "";
        private string CellValue = "";

        public FLTCOTSReport() { }
        /// <summary>
        /// A missing DocType, Company or ExcelFile key throws here, and a null value fails on
        /// ToString.
        /// </summary>
        public FLTCOTSReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {

            DocType = dicParamater["DocType"].ToString().Trim();
            strCompany = dicParamater["Company"].ToString().Trim();
            
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            
        }

        public void FillInWARPYARN(DataSet setSource)
        { 
            try
            {  //先填写表头信息
                
                // Each data row uses a pair of sheet rows plus one summary row from 64 on; the
                // third row, for example, writes rows 8 and 9 and summary row 66.
                int RowNum = 4;
                int RowNumT = 64;
                DataTable tabWARPYARN = setSource.Tables["WARPYARN"];                
                foreach (DataRow dwLocal in tabWARPYARN.Rows)
                {
                    // The header cell is rewritten on each pass, so the last row's ARTICLE
                    // remains.
                    exAgent.SetCellValue(2, 6, dwLocal["ARTICLE"].ToString(),false);
                    exAgent.SetCellValue(RowNum, 1, dwLocal["BAGGFARBE"].ToString(), false);
                    exAgent.SetCellValue(RowNum+1, 1, dwLocal["BAGBEM"].ToString(), false);
                    exAgent.SetCellValue(RowNum, 6, dwLocal["COUNTS"].ToString(), false);
                    exAgent.SetCellValue(RowNum, 10, dwLocal["REQ1"].ToString(), false);
                    exAgent.ShowRows(RowNum+1,1,RowNum+1,26);
                    // Summary text combines BAGBEM with COUNTS in parentheses, one line per row.
                    exAgent.SetCellValue(RowNumT, 1, dwLocal["BAGBEM"].ToString()+"("+dwLocal["COUNTS"].ToString()+")", false);
                    exAgent.SetCellValue(RowNumT, 9, dwLocal["REMARK"].ToString(), false); 
                    RowNum = RowNum + 2;
                    RowNumT = RowNumT + 1;
                }
            }
            catch (Exception ex)
			{
				Tracer.Error(ex.StackTrace, ex);
			}
        
        
        }

        public void FillInWEFTYARN(DataSet setSource)
        {
            try
            {  //先填写表头信息
                
                int RowNum = 4;
                DataTable tabWEFTYARN = setSource.Tables["WEFTYARN"];
                foreach (DataRow dwLocal in tabWEFTYARN.Rows)
                {
                    exAgent.SetCellValue(2, 5, dwLocal["ARTICLE"].ToString(), false);
                    // Same two-row layout as the warp card, starting at row 4 but with no summary
                    // block; row 2 also receives WAFMUDESS in column 15.
                    exAgent.SetCellValue(2, 15, dwLocal["WAFMUDESS"].ToString(), false);
                    exAgent.SetCellValue(RowNum, 1, dwLocal["WAGGFARBE"].ToString(), false);
                    exAgent.SetCellValue(RowNum+1, 1, dwLocal["WAGBEM"].ToString(), false);
                    exAgent.SetCellValue(RowNum, 5, dwLocal["COUNTS"].ToString(), false);
                    exAgent.SetCellValue(RowNum, 8, dwLocal["REQ"].ToString(), false);
                    exAgent.ShowRows(RowNum + 1, 1, RowNum + 1, 26);
                    RowNum = RowNum + 2;
                }
            }
            catch (Exception ex)
			{
				Tracer.Error(ex.StackTrace, ex);
			}


        }

        public override void WriteExcelReport(string fileType)
        {
            string strFileName = "";
            string strSheetName = "";
            // Template mark passed to CreateNewSheet, selecting which template sheet the warp card
            // is built from.
            string strTempMark = "DSTAB45";
            // Overwrites the ExcelFile value read in the constructor, so every warp card uses this
            // workbook.
            strExcelFile = @"DST\DSTInventory.xls";
            // Requires at least one WARPYARN row; an empty table makes Rows[0] throw, and nothing
            // here catches it.
            DataRow dwLocal = dsSource.Tables["WARPYARN"].Rows[0];
            string strStyleNo = dwLocal["ARTICLE"].ToString().Trim();
           
            string strTempFileName = "C:\\intex.w\\Report\\" + strExcelFile;
           
            //依次写入
            exAgent.Open(strTempFileName);
            exAgent.strExcelFile = strExcelFile;
            // Year, month and day are joined without zero padding, so single-digit months or days
            // give a shorter string.
            string sheetDate = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString();
            
                strFileName = "经纱流转卡" + strStyleNo + ".xls";

              
                exAgent.CreateNewSheet(strFileName, strTempMark, sheetDate, "","");
                FillInWARPYARN(dsSource);          

            // The fileType argument is ignored; output always goes through the base class with
            // DirectPrint.
            base.WriteExcelReport("DirectPrint");
        }

        public void WriteExcel(string fileType)
        {
            string strFileName = "";
            string strSheetName = "";
            // Weft cards use their own template mark but the same workbook as the warp cards.
            string strTempMark = "DSTAB55DI";
            strExcelFile = @"DST\DSTInventory.xls";


            // Like the warp path, this requires at least one WEFTYARN row or Rows[0] throws.
            DataRow dwLocal = dsSource.Tables["WEFTYARN"].Rows[0];
            string strStyleNo = dwLocal["ARTICLE"].ToString().Trim();

            


           string strTempFileName = "C:\\intex.w\\Report\\" + strExcelFile;

            //依次写入
            exAgent.Open(strTempFileName);
            exAgent.strExcelFile = strExcelFile;
            string sheetDate = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString();
            
                strFileName = "纬纱流转卡"  + strStyleNo + ".xls";

              
                exAgent.CreateNewSheet(strFileName, strTempMark, sheetDate, "", "");
                FillInWEFTYARN(dsSource);
           
            base.WriteExcelReport("DirectPrint");
        }
    }
}
