/*
 * Fills one sheet of an .xls template through NPOI and writes it out as a new file. The calls go
 * in order: Open loads the template, CreateNewSheet picks the sheet and the output name,
 * SetCellValue and ShowRows edit that sheet, and Save writes the workbook. Each step relies on
 * fields set by the steps before it.
 */
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace WPFExcelReport
{
    //writes the .xls reports from their template workbooks, rows and columns counted from 1 as in Excel
    public class ExcelAgent
    {
        public string strExcelFile;
        private string strFileName;
        private HSSFWorkbook workbook;
        private ISheet sheet;

        public void Open(string strTempFileName)
        {
            using (FileStream file = File.OpenRead(strTempFileName))
            {
                workbook = new HSSFWorkbook(file);
            }
        }

        //the template sheet strTempMark, named strSheetName, is kept as the only sheet of the report strFileName
        public void CreateNewSheet(string strFileName, string strTempMark, string strSheetName, string strReserve1, string strReserve2)
        {
            this.strFileName = strFileName;
            sheet = workbook.GetSheet(strTempMark);
            // Walks from the last index down, so a removal never shifts a sheet that is still to
            // be checked.
            for (int i = workbook.NumberOfSheets - 1; i >= 0; i--)
            {
                if (workbook.GetSheetAt(i) != sheet)
                    workbook.RemoveSheetAt(i);
            }
            workbook.SetSheetName(0, strSheetName);
        }

        public void SetCellValue(int row, int col, string value, bool bReserve)
        {
            // Missing rows and cells are created, so row 4, col 6 is written at index 3, 5 even
            // outside the template's used area.
            IRow dwRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = dwRow.GetCell(col - 1) ?? dwRow.CreateCell(col - 1);
            cell.SetCellValue(value);
        }

        public void ShowRows(int rowStart, int colStart, int rowEnd, int colEnd)
        {
            for (int row = rowStart; row <= rowEnd; row++)
            {
                IRow dwRow = sheet.GetRow(row - 1);
                if (dwRow != null)
                    dwRow.ZeroHeight = false;
            }
        }

        public void Save()
        {
            // File.Create overwrites any existing file of that name.
            using (FileStream file = File.Create(strFileName))
            {
                workbook.Write(file);
            }
        }
    }
}
