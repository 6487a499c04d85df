/*
 * Drives the student pages over HTTP and checks the handlers' plain-text replies. Each test logs
 * in as admin, inserts a new class type and two grade-2025 classes straight into the database,
 * then posts form fields to the students' handler. Students wraps adding, the paged list and the
 * admin login, and its random codes and GUID-suffixed class names keep one test's rows out of
 * another's. The import tests round-trip NPOI workbooks through the Excel handler and read each
 * outcome back from the import-state handler by cache id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>Classes of grade 2025 (高中二年级 in 2026) and the students' handler, as the student pages call it.</summary>
    public static class Students
    {
        public const string Handler = "/Pages/HttpHandler/StuList.ashx";

        /// <summary>
        /// Fails the test unless the admin login reports "0"; the returned client is the one every
        /// later admin post in that test goes through.
        /// </summary>
        public static HttpClient Admin(WebFixture web)
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            return client;
        }

        /// <summary>A class type and two classes of grade 2025; returns their clids.</summary>
        public static Guid[] Classes(WebFixture web)
        {
            // The GUIDs are reused in the class names, so a list row can be matched against the
            // exact class, e.g. '一班{clid}' in the expected list row.
            Guid ct = Guid.NewGuid(), a = Guid.NewGuid(), b = Guid.NewGuid();
            // year 2025 matches the grade that List filters on, so students added to these classes
            // appear in it.
            web.Sql(string.Format(@"insert into tab_classtype (ctid, ctname) values ('{0}', '普通{0}');
                insert into tab_class (clid, clname, ctid, year, major, seq) values ('{1}', '一班{1}', '{0}', 2025, '理科', 1);
                insert into tab_class (clid, clname, ctid, year, major, seq) values ('{2}', '二班{2}', '{0}', 2025, '文科', 2);", ct, a, b));
            return new[] { a, b };
        }

        public static string NewCode()
        {
            // "S" plus the first 10 hex digits of a new GUID gives an 11-character code that holds
            // only letters and digits, so it can be pasted into SQL and regex patterns as is.
            return "S" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// The fixed values come back in the list row, e.g. status "0" is listed as '在校' and seq
        /// "1" as '1'; a grade other than "2025" keeps the student out of List.
        /// </summary>
        public static string Add(HttpClient client, Guid clid, string stcode, string stname, string grade = "2025")
        {
            return WebFixture.Post(client, Handler, "action", "add", "stcode", stcode, "stname", stname, "sex", "男", "birthday", "2010-05-01",
                "startyear", "2025", "status", "0", "seq", "1", "tel", "123", "addr", "路", "remark", "", "grade", grade, "clid", clid.ToString());
        }

        /// <summary>
        /// Asks for page 1 of 10 in grade 2025 for one class with empty code and name filters; the
        /// reply is the rows followed by "|" and the total count.
        /// </summary>
        public static string List(HttpClient client, Guid clid)
        {
            return WebFixture.Post(client, Handler, "action", "getpaged", "pageIndex", "1", "pageSize", "10", "grade", "2025",
                "clid", clid.ToString(), "stcode", "", "stname", "");
        }

        public static string Stid(WebFixture web, string stcode)
        {
            // Reads the stid the handler assigned, since Add only returns a status code.
            return Convert.ToString(web.Sql("select stid from tab_student where stcode='" + stcode + "'"));
        }
    }

    /// <summary>
    /// Test classes in the same xUnit collection share one WebFixture instance and do not run in
    /// parallel with each other.
    /// </summary>
    [Collection("web")]
    public class StudentTests
    {
        private readonly WebFixture web;

        public StudentTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void StudentIsAddedListedUpdatedAndDeleted()
        {
            HttpClient client = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string code = Students.NewCode();

            // The list reply is one quoted row per student then "|" and the total, here exactly
            // one row for the new class.
            Assert.Equal("0", Students.Add(client, cl[0], code, "张三"));
            string stid = Students.Stid(web, code);
            Assert.Equal(string.Format("[['{0}', '{1}', '张三', '男', '2010-05-01', '2025', '在校', '1', '123', '路', '{2}', '一班{2}', '']]|1", stid, code, cl[0]),
                Students.List(client, cl[0]));
            // The page lists and counts a grade's students alike: one recorded in grade 2024 is in neither.
            Assert.Equal("0", Students.Add(client, cl[1], Students.NewCode(), "王五", "2024"));
            Assert.Equal("[]|0", Students.List(client, cl[1]));
            // The student page itself, opened for grade 2025, must mention the class created
            // above.
            string page = client.GetStringAsync("/Pages/StuList.aspx?grade=2025").Result;
            Assert.Contains(cl[0].ToString(), page);
            // The edit form does not offer the class: editing never moves a student.
            Assert.Contains("$('fclid').disabled = true;", page);

            // Birthday and seq are sent empty and status "1", which the next list shows as '' and
            // '离校'; clid repeats the current class.
            Assert.Equal("0", WebFixture.Post(client, Students.Handler, "action", "edit", "stid", stid, "stcode", code, "stname", "李四", "sex", "女",
                "birthday", "", "startyear", "2025", "status", "1", "seq", "", "tel", "456", "addr", "街", "remark", "转学", "grade", "2025", "clid", cl[0].ToString()));
            Assert.Contains(string.Format("'{0}', '李四', '女', '', '2025', '离校', '', '456', '街'", code), Students.List(client, cl[0]));

            // The delete action takes a stids field; the empty list afterwards shows the row is
            // gone, not hidden by a filter.
            Assert.Equal("0", WebFixture.Post(client, Students.Handler, "action", "Delete", "stids", stid));
            Assert.Equal("[]|0", Students.List(client, cl[0]));
        }

        [Fact]
        public void DuplicateStudentCodeIsRefused()
        {
            HttpClient client = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string code = Students.NewCode();

            Assert.Equal("0", Students.Add(client, cl[0], code, "张三"));
            // Same code into the other class gives "1", and that class stays empty, so the refusal
            // writes nothing.
            Assert.Equal("1", Students.Add(client, cl[1], code, "王五"));
            Assert.Equal("[]|0", Students.List(client, cl[1]));
        }

        [Fact]
        public void StudentWhoTookAnExamIsNotDeleted()
        {
            HttpClient client = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string code = Students.NewCode();
            Students.Add(client, cl[0], code, "张三");
            string stid = Students.Stid(web, code);
            // Links the student to an exam row through the exam-student table; this link is what
            // makes the delete below report "1".
            web.Sql(string.Format("insert into [tab_exam.student] (exid, clid, stid, status) values ('{0}', '{1}', '{2}', 0)", Guid.NewGuid(), cl[0], stid));

            Assert.Equal("1", WebFixture.Post(client, Students.Handler, "action", "Delete", "stids", stid));
            // Only the total is checked: the student is still counted in its class.
            Assert.EndsWith("|1", Students.List(client, cl[0]));
        }
    }

    [Collection("web")]
    public class StudentImportTests
    {
        private const string Excel = "/Pages/HttpHandler/Excel/DealExcel.ashx";
        private readonly WebFixture web;

        public StudentImportTests(WebFixture web)
        {
            this.web = web;
        }

        private static byte[] Download(HttpClient client, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // fields alternates name and value; an odd count throws on fields[i + 1], and a
            // repeated name keeps its last value.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            return client.PostAsync(Excel, new FormUrlEncodedContent(form)).Result.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>Uploads a file as the import dialog's form does and returns the state ImportState reports.</summary>
        private static string Upload(HttpClient client, Guid clid, string fileName, byte[] file)
        {
            // A fresh cache id per upload ties this upload to the state query below, so concurrent
            // imports read only their own outcome.
            string cacheid = Guid.NewGuid().ToString("N");
            MultipartFormDataContent form = new MultipartFormDataContent();
            foreach (string[] f in new[] { new[] { "action", "ImportStudent" }, new[] { "cacheid", cacheid }, new[] { "clid", clid.ToString() }, new[] { "year", "2025" } })
                form.Add(new StringContent(f[1]), f[0]);
            form.Add(new ByteArrayContent(file), "file", fileName);
            // The upload's response body is not read; the import's result is taken from the
            // import-state handler instead.
            client.PostAsync(Excel, form).Result.EnsureSuccessStatusCode();
            return WebFixture.Post(client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", cacheid);
        }

        [Fact]
        public void FilledTemplateImportsIntoAClassAndExportListsThem()
        {
            HttpClient client = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            Assert.Contains("ImportStudent", client.GetStringAsync("/Pages/IframePages/ImportStudent.aspx?ayid=" + ayid + "&year=2025&clid=" + cl[0]).Result);

            // The template is requested for the current academic year and grade 2025 and parsed as
            // an xls workbook.
            HSSFWorkbook book = new HSSFWorkbook(new MemoryStream(Download(client, "action", "ExportStudentTemplate", "cacheid", "t", "ayid", ayid, "year", "2025")));
            ISheet sheet = book.GetSheetAt(0);
            // Row 1 holds the headers, so the data rows written below start at index 2.
            Assert.Equal("学号", sheet.GetRow(1).GetCell(0).StringCellValue);
            string a = Students.NewCode(), b = Students.NewCode();
            string[][] rows = { new[] { a, "赵一", "2010-01-02", "在校", "男" }, new[] { b, "钱二", "", "离校", "女" } };
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i + 2);
                row.CreateCell(0).SetCellValue(rows[i][0]);
                row.CreateCell(1).SetCellValue(rows[i][1]);
                // The second student's birthday cell is not created at all, which the list later
                // shows as ''.
                if (rows[i][2] != "") row.CreateCell(2).SetCellValue(rows[i][2]);
                // Column 3 gets the number 2025 rather than text, column 5 the seq (1 and 2,
                // listed as '1' and '2') and column 7 the sex; column 6 is left empty.
                row.CreateCell(3).SetCellValue(2025);
                row.CreateCell(4).SetCellValue(rows[i][3]);
                row.CreateCell(5).SetCellValue(i + 1);
                row.CreateCell(7).SetCellValue(rows[i][4]);
            }
            MemoryStream xls = new MemoryStream();
            book.Write(xls);

            // Both rows must be counted by the import, and the list then shows each in the chosen
            // class.
            Assert.Equal("['done', '成功导入2条记录']", Upload(client, cl[0], "students.xls", xls.ToArray()));
            string list = Students.List(client, cl[0]);
            Assert.Contains(string.Format("'{0}', '赵一', '男', '2010-01-02', '2025', '在校', '1'", a), list);
            Assert.Contains(string.Format("'{0}', '钱二', '女', '', '2025', '离校', '2'", b), list);

            // Exports the class with the grade and class names the page would pass; the sheet name
            // joins them with "--".
            sheet = new HSSFWorkbook(new MemoryStream(Download(client, "action", "ExportStudent", "cacheid", "e", "year", "2025", "clid", cl[0].ToString(),
                "grname", "高中二年级", "clname", "一班", "filename", "学生"))).GetSheetAt(0);
            Assert.Equal("高中二年级--一班", sheet.SheetName);
            // Export data also starts at row 2, in the order the students were imported.
            Assert.Equal(new[] { a, "赵一", "2010-01-02" }, new[] { sheet.GetRow(2).GetCell(0).StringCellValue, sheet.GetRow(2).GetCell(1).StringCellValue, sheet.GetRow(2).GetCell(2).StringCellValue });
            Assert.Equal(b, sheet.GetRow(3).GetCell(0).StringCellValue);
            // The export reports its own state under the cache id "e" it was given.
            Assert.Equal("['done', '导出成功']", WebFixture.Post(client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", "e"));
        }

        [Fact]
        public void XlsxUploadIsRefused()
        {
            HttpClient client = Students.Admin(web);
            Guid[] cl = Students.Classes(web);

            // The file name's extension is what the error message names; the class stays empty
            // afterwards.
            Assert.Equal("['error', '扩展名只允许为xls的excel文件']", Upload(client, cl[0], "students.xlsx", new byte[] { 80, 75, 3, 4 }));
            Assert.Equal("[]|0", Students.List(client, cl[0]));
        }
    }

    [Collection("web")]
    public class StudentAccountTests
    {
        private readonly WebFixture web;

        public StudentAccountTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>A student with an account generated on the account page (default password 123456).</summary>
        private string Account(HttpClient client, Guid clid, int locked)
        {
            string code = Students.NewCode();
            Assert.Equal("0", Students.Add(client, clid, code, "学生" + code));
            Assert.Equal("0", WebFixture.Post(client, Students.Handler, "action", "GenerateAccount", "stcodes", code, "generatetype", "1", "preaccount", "xs"));
            if (locked == 2) Assert.Equal("0", WebFixture.Post(client, Students.Handler, "action", "LockAccount", "stcodes", code));
            return code;
        }

        private static string Accounts(HttpClient client, Guid clid, string lockStatus, string assignStatus)
        {
            return WebFixture.Post(client, Students.Handler, "action", "GetPagedAccount", "pageIndex", "1", "pageSize", "10", "grade", "2025",
                "clid", clid.ToString(), "stcode", "", "stname", "", "lockStatus", lockStatus, "assignStatus", assignStatus);
        }

        [Fact]
        public void GeneratedAccountLogsInAsStudentUntilItIsLocked()
        {
            HttpClient admin = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string code = Account(admin, cl[0], 1);
            // The assigned date is compared with today's date, so account generation and this
            // check must fall on the same day.
            Assert.Contains(string.Format("['xs{0}', '{0}', '学生{0}', '已分配', '未锁定', '{1:yyyy-MM-dd}', '']", code, DateTime.Now), Accounts(admin, cl[0], "0", "0"));
            Assert.Contains(cl[0].ToString(), admin.GetStringAsync("/Pages/AssignStudentAccount.aspx?grade=2025").Result);

            HttpClient student = web.NewClient();
            Assert.Equal("0", WebFixture.Login(student, "xs" + code, "123456", 64));
            // A 200 from the student home page after login shows the new account's session works.
            Assert.Equal(200, (int)student.GetAsync("/Pages/DefaultToStudent.aspx").Result.StatusCode);

            Assert.Equal("0", WebFixture.Post(admin, Students.Handler, "action", "LockAccount", "stcodes", code));
            // Each login uses a new client, so one attempt's session does not affect the next.
            Assert.Equal("1", WebFixture.Login(web.NewClient(), "xs" + code, "123456", 64));
            Assert.Equal("0", WebFixture.Post(admin, Students.Handler, "action", "UnLockAccount", "stcodes", code));
            Assert.Equal("0", WebFixture.Login(web.NewClient(), "xs" + code, "123456", 64));
        }

        [Fact]
        public void AccountsAreFilteredByLockAndAssignStatus()
        {
            HttpClient admin = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string unlocked = Account(admin, cl[0], 1), locked = Account(admin, cl[0], 2), none = Students.NewCode();
            Students.Add(admin, cl[0], none, "无账户");

            // Three students exist in the class; with lockStatus "2" only the locked one is
            // counted, and the student without an account is not.
            string page = Accounts(admin, cl[0], "2", "0");
            Assert.Contains(locked, page);
            Assert.EndsWith("|1", page);
            page = Accounts(admin, cl[0], "1", "0");
            Assert.Contains(unlocked, page);
            Assert.EndsWith("|1", page);
            // assignStatus "2" with lockStatus "0" returns only the student without an account,
            // whose account, lock and date fields are empty.
            page = Accounts(admin, cl[0], "0", "2");
            Assert.Contains("['', '" + none + "', '无账户', '未分配', '', '', '']", page);
            Assert.EndsWith("|1", page);
        }
    }

    [Collection("web")]
    public class ShiftClassTests
    {
        private readonly WebFixture web;

        public ShiftClassTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void ShiftingAStudentMovesItAndRecordsTheHistory()
        {
            HttpClient client = Students.Admin(web);
            Guid[] cl = Students.Classes(web);
            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            string code = Students.NewCode();
            Students.Add(client, cl[0], code, "张三");
            string stid = Students.Stid(web, code);

            // After the shift the student is listed under the second class and no longer under the
            // first.
            Assert.Equal("0", WebFixture.Post(client, Students.Handler, "action", "ShiftClass", "ayid", ayid, "stids", stid, "clid", cl[1].ToString(), "remark", "调班"));
            Assert.Equal("[]|0", Students.List(client, cl[0]));
            Assert.Contains(code, Students.List(client, cl[1]));
            // 转到所在班级不记录
            Assert.Equal("0", WebFixture.Post(client, Students.Handler, "action", "ShiftClass", "ayid", ayid, "stids", stid, "clid", cl[1].ToString(), "remark", ""));

            // Searches the shift history by student code with an empty name filter.
            string history = WebFixture.Post(client, Students.Handler, "action", "GetPagedShiftClass", "pageIndex", "1", "pageSize", "10", "stcode", code, "stname", "");
            // Anchored and ending in "|1", the pattern requires exactly one history row, so the
            // second shift into the same class added none; the time column is only matched loosely
            // by digits, dashes, colons and spaces.
            Assert.Matches(string.Format(@"^\[\['{0}', '张三', '2026-2027学年', '上学期', '[-0-9: ]+', '2025', '一班{1}', '2025', '二班{2}', 'admin', '调班'\]\]\|1$", code, cl[0], cl[1]), history);
            Assert.Contains(code, client.GetStringAsync("/Pages/ShiftClassStudentList.aspx").Result);
        }
    }
}
