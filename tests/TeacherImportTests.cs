/*
 * Imports and exports teachers through the Excel handler: the template is downloaded, filled with
 * two rows through NPOI, uploaded, and the import result read from the import-state handler by
 * cache id. The exported workbook is then checked cell by cell and uploaded again to see existing
 * teacher codes skipped. Excel fails fast when a reply is not an Excel file, before NPOI tries to
 * parse it.
 */
using System;
using System.IO;
using System.Net.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class TeacherImportTests
    {
        private readonly WebFixture web;

        public TeacherImportTests(WebFixture web)
        {
            this.web = web;
        }

        private static byte[] Excel(HttpClient client, params string[] fields)
        {
            HttpResponseMessage response = client.PostAsync("/Pages/HttpHandler/Excel/DealExcel.ashx", new FormUrlEncodedContent(Pairs(fields))).Result;
            // Checking the media type first makes a non-Excel reply fail here with a clear message
            // rather than inside the workbook parser.
            Assert.Equal("application/vnd.ms-excel", response.Content.Headers.ContentType.MediaType);
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        private static System.Collections.Generic.Dictionary<string, string> Pairs(string[] fields)
        {
            var form = new System.Collections.Generic.Dictionary<string, string>();
            // Names and values alternate; an odd count throws on fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            return form;
        }

        /// <summary>Uploads a file as the ImportTeacher page's form does; returns the state ImportState then gives.</summary>
        private static string Import(HttpClient client, byte[] file, string filename)
        {
            string cacheid = Guid.NewGuid().ToString("N");
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent("ImportTeacher"), "action");
            form.Add(new StringContent(cacheid), "cacheid");
            form.Add(new ByteArrayContent(file), "file", filename);
            // Only waits for the upload; the outcome is whatever the state query reports for this
            // cache id.
            client.PostAsync("/Pages/HttpHandler/Excel/DealExcel.ashx", form).Wait();
            return WebFixture.Post(client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", cacheid);
        }

        [Fact]
        public void FilledTemplateIsImportedAndExportedBack()
        {
            HttpClient client = TeacherTests.Admin(web);
            Assert.Contains("导入教师", client.GetStringAsync("/Pages/ImportTeacher.aspx").Result);
            // code reuses the tag's hex digits after dropping its first character, e.g. tag
            // "级3fa2c1" gives code "I3fa2c1" and row codes "I3fa2c11" and "I3fa2c12".
            string tag = "级" + Guid.NewGuid().ToString("N").Substring(0, 6), code = "I" + tag.Substring(1);

            HSSFWorkbook book = new HSSFWorkbook(new MemoryStream(Excel(client, "action", "ExportTeacherTemplate", "cacheid", "t")));
            ISheet sheet = book.GetSheetAt(0);
            Assert.Equal("教工编号", sheet.GetRow(1).GetCell(0).StringCellValue);
            string[][] rows = { new[] { code + "1", "王老师", "1979-01-02", tag, "在岗" }, new[] { code + "2", "赵老师", "", tag, "离岗" } };
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i + 2);
                // All five text columns are written, so the second teacher's birthday is an
                // empty-string cell rather than a missing one.
                for (int j = 0; j < 5; j++) row.CreateCell(j).SetCellValue(rows[i][j]);
                row.CreateCell(5).SetCellValue(i + 1);
            }
            MemoryStream filled = new MemoryStream();
            book.Write(filled);
            Assert.Equal("['done', '成功导入2条记录']", Import(client, filled.ToArray(), "teachers.xls"));
            // The code filter matches both rows; the second must show its empty birthday, the tag,
            // '离岗' and seq '2'.
            Assert.Contains("', '" + code + "2', '赵老师', '', '" + tag + "', '离岗', '2']",
                WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "GetList", "tccode", code, "tcname", "", "edulevel", ""));

            Assert.Contains(tag, client.GetStringAsync("/Pages/IframePages/ExportTeacher.aspx?edulevel=" + Uri.EscapeDataString(tag)).Result);
            byte[] exported = Excel(client, "action", "ExportTeacher", "cacheid", "e", "edulevel", tag, "filename", "教师");
            ISheet list = new HSSFWorkbook(new MemoryStream(exported)).GetSheetAt(0);
            // Row 0 of the export holds the title with the edulevel appended, and data starts at
            // row 2.
            Assert.Equal("教师列表" + tag, list.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(code + "1", list.GetRow(2).GetCell(0).StringCellValue);
            Assert.Equal("1979-01-02", list.GetRow(2).GetCell(2).StringCellValue);
            Assert.Equal("离岗", list.GetRow(3).GetCell(4).StringCellValue);

            // 导出的文件可再导入：已有的教工编号跳过
            web.Sql("delete from tab_teacher where tccode='" + code + "1'");
            // Of the two exported rows, only code + "1" is gone from the database, so one import
            // counts and the other is skipped as existing.
            Assert.Equal("['done', '成功导入1条记录']", Import(client, exported, "teachers.xls"));
        }

        [Fact]
        public void OnlyXlsFilesAreImported()
        {
            HttpClient client = TeacherTests.Admin(web);
            // Only the file name's extension is relevant here, as the error message states.
            Assert.Equal("['error', '扩展名只允许为xls的excel文件']", Import(client, new byte[] { 80, 75, 3, 4 }, "teachers.xlsx"));
        }
    }
}
