/*
 * Runs FLTCOTSReport against a fresh copy of the DSTInventory.xls template from the test output
 * folder and reads back the workbook it writes. Each test builds one WARPYARN or WEFTYARN table
 * whose rows are the yarns of one article. It then checks the cells each value lands in and which
 * rows are shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class FLTCOTSReportTests
    {
        //the template's path in the code; under Mono it is a file of that literal name in the working folder
        private const string strTemplate = "C:\\intex.w\\Report\\DST\\DSTInventory.xls";

        private static FLTCOTSReport NewReport(DataTable table)
        {
            // Overwriting the copy each time makes every test start from the unchanged template.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report", "DST", "DSTInventory.xls"), strTemplate, true);
            DataSet dsSource = new DataSet();
            dsSource.Tables.Add(table);
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["DocType"] = "FLTCOTS";
            dicParamater["Company"] = "FLT";
            dicParamater["ExcelFile"] = "DST\\DSTInventory.xls";
            dicParamater["dsSource"] = dsSource;
            return new FLTCOTSReport(dicParamater);
        }

        private static ISheet ReadCard(string strFileName)
        {
            using (FileStream file = File.OpenRead(strFileName))
            {
                HSSFWorkbook workbook = new HSSFWorkbook(file);
                // The written report must keep exactly one sheet.
                Assert.Equal(1, workbook.NumberOfSheets);
                return workbook.GetSheetAt(0);
            }
        }

        //row and column counted from 1, as the report writes them
        private static string Cell(ISheet sheet, int row, int col)
        {
            // Throws on a row or cell that was never written, so a missing value fails the test
            // instead of reading as blank.
            return sheet.GetRow(row - 1).GetCell(col - 1).StringCellValue;
        }

        /// <summary>
        /// The layout puts yarn n in rows 2n+2 and 2n+3, so yarn 1 is in rows 4 and 5 and yarn 2 in
        /// rows 6 and 7. Colour and description go in column 1, counts in column 6 and requirement
        /// in column 10. Summary rows begin at row 64 and hold description(counts) in column 1 and
        /// the remark in column 9.
        /// </summary>
        [Fact]
        public void WarpYarnCardHoldsEachYarn()
        {
            DataTable table = new DataTable("WARPYARN");
            foreach (string column in new[] { "ARTICLE", "BAGGFARBE", "BAGBEM", "COUNTS", "REQ1", "REMARK" })
                table.Columns.Add(column);
            table.Rows.Add("W100 ", "RED", "Cotton red", "40S", "120", "dyed");
            table.Rows.Add("W100 ", "BLUE", "Cotton blue", "32S", "80", "raw");

            NewReport(table).WriteExcelReport("");

            ISheet sheet = ReadCard("经纱流转卡W100.xls");
            Assert.Equal("W100 ", Cell(sheet, 2, 6));
            Assert.Equal(new[] { "RED", "Cotton red", "40S", "120" }, new[] { Cell(sheet, 4, 1), Cell(sheet, 5, 1), Cell(sheet, 4, 6), Cell(sheet, 4, 10) });
            Assert.Equal(new[] { "BLUE", "Cotton blue", "32S", "80" }, new[] { Cell(sheet, 6, 1), Cell(sheet, 7, 1), Cell(sheet, 6, 6), Cell(sheet, 6, 10) });
            Assert.Equal(new[] { "Cotton red(40S)", "dyed", "Cotton blue(32S)", "raw" }, new[] { Cell(sheet, 64, 1), Cell(sheet, 64, 9), Cell(sheet, 65, 1), Cell(sheet, 65, 9) });
            // GetRow is zero-based, so indices 4 and 6 are the description rows 5 and 7, and sheet
            // row 9 must stay hidden.
            Assert.False(sheet.GetRow(4).ZeroHeight);
            Assert.False(sheet.GetRow(6).ZeroHeight);
            Assert.True(sheet.GetRow(8).ZeroHeight);
        }

        /// <summary>
        /// Uses the same row pairing, with counts in column 5, requirement in column 8, and the
        /// article and WAFMUDESS value in row 2, columns 5 and 15.
        /// </summary>
        [Fact]
        public void WeftYarnCardHoldsEachYarn()
        {
            DataTable table = new DataTable("WEFTYARN");
            foreach (string column in new[] { "ARTICLE", "WAFMUDESS", "WAGGFARBE", "WAGBEM", "COUNTS", "REQ" })
                table.Columns.Add(column);
            table.Rows.Add("F200", "D7", "WHITE", "Poly white", "50D", "300");
            table.Rows.Add("F200", "D7", "BLACK", "Poly black", "75D", "150");

            NewReport(table).WriteExcel("");

            ISheet sheet = ReadCard("纬纱流转卡F200.xls");
            Assert.Equal(new[] { "F200", "D7" }, new[] { Cell(sheet, 2, 5), Cell(sheet, 2, 15) });
            Assert.Equal(new[] { "WHITE", "Poly white", "50D", "300" }, new[] { Cell(sheet, 4, 1), Cell(sheet, 5, 1), Cell(sheet, 4, 5), Cell(sheet, 4, 8) });
            Assert.Equal(new[] { "BLACK", "Poly black", "75D", "150" }, new[] { Cell(sheet, 6, 1), Cell(sheet, 7, 1), Cell(sheet, 6, 5), Cell(sheet, 6, 8) });
            Assert.False(sheet.GetRow(4).ZeroHeight);
            Assert.False(sheet.GetRow(6).ZeroHeight);
        }
    }
}
