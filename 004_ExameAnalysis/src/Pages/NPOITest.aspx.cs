/*
 * Produces an .xls download when the button is clicked. InitializeWorkbook creates the HSSF
 * workbook held in the hssfworkbook field. A GenerateData method then adds a sheet with headers
 * and cell validation rules, and WriteToStream serializes the workbook into memory for
 * Response.BinaryWrite. The field is null until InitializeWorkbook runs, so every GenerateData
 * method and WriteToStream depend on that call coming first. Button1_Click uses GenerateData3.
 */
using System;
using System.IO;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;

namespace ExameAnalysis.Pages
{
    public class NPOITest : BasePage.BasePage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Button Button1;

        private HSSFWorkbook hssfworkbook;
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string name = "test.xls";
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", name));
            // Clear drops any buffered page output but keeps the headers set above, so the body
            // holds only the workbook bytes.
            Response.Clear();
            InitializeWorkbook();
            GenerateData3();
            Response.BinaryWrite(WriteToStream().ToArray());
            // Ending the response stops the rest of the page lifecycle from appending HTML after
            // the binary file.
            Response.End();
        }

        private void GenerateData()
        {
            // k counts up across rows and columns: 15 rows of 15 cells get the values 1 to 225,
            // and the last cell of row 15 holds 225.
            int k = 1;
            NPOI.SS.UserModel.ISheet sheet1 = hssfworkbook.CreateSheet("Sheet1");

            NPOI.SS.UserModel.IRow row = sheet1.CreateRow(0);
            row.CreateCell(0).SetCellValue("This is a Sample");

            for (int i = 1; i <= 15; i++)
            {
                NPOI.SS.UserModel.IRow dataRow = sheet1.CreateRow(i);
                for (int j = 0; j < 15; j++)
                {
                    dataRow.CreateCell(j).SetCellValue(k++);
                }
            }
        }

        private void GenerateData1()
        {
            NPOI.SS.UserModel.ISheet sheet1 = hssfworkbook.CreateSheet("Sheet1");
            NPOI.SS.UserModel.IRow row = sheet1.CreateRow(0);
            row.CreateCell(1).SetCellValue("数值列");

            // CellRangeAddressList takes first row, last row, first column and last column. Rows 1
            // to 65535 cover every row below the header of an .xls sheet, here in column 1 only.
            CellRangeAddressList regions = new CellRangeAddressList(1, 65535, 1, 1);
            // Numeric constraint whose bounds are the strings "0" and "100"; the error box created
            // below is attached to the same validation.
            DVConstraint constraint = DVConstraint.CreateNumericConstraint(1, 0, "0", "100");
            HSSFDataValidation dataValidate = new HSSFDataValidation(regions, constraint);
            dataValidate.CreateErrorBox("您输错啦", "只能输入1到65535的整数");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate);
        }

        private void GenerateData2()
        {
            NPOI.SS.UserModel.ISheet sheet1 = hssfworkbook.CreateSheet("Sheet1");
            NPOI.SS.UserModel.IRow row = sheet1.CreateRow(0);

            row.CreateCell(0).SetCellValue("教工编号");

            sheet1.GetRow(0).CreateCell(1).SetCellValue("姓名");
            sheet1.GetRow(0).CreateCell(2).SetCellValue("生日");
            sheet1.GetRow(0).CreateCell(3).SetCellValue("教育水平");
            sheet1.GetRow(0).CreateCell(4).SetCellValue("状态");
            sheet1.GetRow(0).CreateCell(5).SetCellValue("序号");

            // Column 2 gets a date constraint in yyyy-MM-dd format. Columns 3 and 4 get explicit
            // value lists, which the spreadsheet offers as a dropdown, and column 5 gets a numeric
            // range up to 65535.
            CellRangeAddressList regions = new CellRangeAddressList(1, 65535, 2, 2);
            DVConstraint constraint = DVConstraint.CreateDateConstraint(0, "1900-01-01", "2999-12-31", "yyyy-MM-dd");
            HSSFDataValidation dataValidate = new HSSFDataValidation(regions, constraint);
            dataValidate.CreateErrorBox("你输出啦", "您必须设置为yyyy-MM-dd的日期");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate);

            CellRangeAddressList regions1 = new CellRangeAddressList(1, 65535, 3, 3);
            DVConstraint constraint1 = DVConstraint.CreateExplicitListConstraint(new string[] { "专科", "本科", "硕士", "博士", "博士后" });
            // No error box is created for either list validation.
            HSSFDataValidation dataValidate1 = new HSSFDataValidation(regions1, constraint1);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate1);

            CellRangeAddressList regions11 = new CellRangeAddressList(1, 65535, 4, 4);
            DVConstraint constraint11 = DVConstraint.CreateExplicitListConstraint(new string[] { "在岗", "离岗" });
            HSSFDataValidation dataValidate11 = new HSSFDataValidation(regions11, constraint11);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate11);

            CellRangeAddressList regions111 = new CellRangeAddressList(1, 65535, 5, 5);
            DVConstraint constraint111 = DVConstraint.CreateNumericConstraint(1, 0, "0", "65535");
            HSSFDataValidation dataValidate111 = new HSSFDataValidation(regions111, constraint111);
            dataValidate111.CreateErrorBox("您输错啦", "只能输入1到65535的整数");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate111);
        }

        private void GenerateData3()
        {
            NPOI.SS.UserModel.ISheet sheet1 = hssfworkbook.CreateSheet("Sheet1");
            NPOI.SS.UserModel.IRow row = sheet1.CreateRow(0);

            //第一列，日期
            row.CreateCell(0).SetCellValue("日期列");

            //第一列，日期
            CellRangeAddressList regions = new CellRangeAddressList(1, 65535, 0, 0);
            // Date constraint over every data row of column 0, with an English error message.
            DVConstraint constraint = DVConstraint.CreateDateConstraint(0, "1900-01-01", "2999-12-31", "yyyy-MM-dd");
            HSSFDataValidation dataValidate = new HSSFDataValidation(regions, constraint);
            dataValidate.CreateErrorBox("error", "You must input a date.");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate);
        }

        private MemoryStream WriteToStream()
        {
            // ToArray on the returned stream copies its whole contents regardless of Position, so
            // the caller needs no rewind.
            MemoryStream ms = new MemoryStream();
            hssfworkbook.Write(ms);
            return ms;
        }

        private void InitializeWorkbook()
        {
            // A new workbook is created on each call, so every download starts empty.
            hssfworkbook = new HSSFWorkbook();

            ////create a entry of DocumentSummaryInformation
            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "NPOI Team";
            hssfworkbook.DocumentSummaryInformation = dsi;

            ////create a entry of SummaryInformation
            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Subject = "NPOI SDK Example";
            hssfworkbook.SummaryInformation = si;
        }
    }
}
