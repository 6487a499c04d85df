/*
 * Drives the exam pages' HTTP handlers end to end and checks what they answer and what they leave
 * in the database. ExamSetup holds one administrator session and a random eight-character major.
 * Its classes, student codes and exam names carry that major, so they stay apart from other tests'
 * rows in the same database. Setup follows the pages' order: the exam is added first, then its
 * classes and roster through TakePart, then its subjects. The tests cover adding, listing, editing
 * and deleting exams, the roster, and examinee numbers with their Excel export and import.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An administrator's session and a grade of its own (a major no other test uses): classes and
    /// students are arranged in the database (no page of these tests creates them), exams and their
    /// subjects go through the handlers as the pages call them.
    /// </summary>
    internal class ExamSetup
    {
        /// <summary>
        /// Handler serves the exam list actions sent through Post; Excel is the one endpoint for
        /// both workbook downloads and uploads.
        /// </summary>
        public const string Handler = "/Pages/HttpHandler/ExamList.ashx", Excel = "/Pages/HttpHandler/Excel/DealExcel.ashx";
        /// <summary>
        /// Every class, student and exam made here belongs to this grade year, and the tests filter
        /// lists by it too.
        /// </summary>
        public const int Grade = 2026;
        private readonly WebFixture web;
        public readonly HttpClient Client;
        /// <summary>
        /// Major is eight hex characters of a fresh Guid. It prefixes student codes and ends exam
        /// names, so lookups by code or name find only this setup's rows.
        /// </summary>
        public readonly string Ayid, Major = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// The class type is inserted once by the constructor and shared by every class this setup
        /// makes; its name 普通班 is what GetClassSettingByExid reports.
        /// </summary>
        private readonly Guid ctid = Guid.NewGuid();

        public ExamSetup(WebFixture web)
        {
            this.web = web;
            Client = web.NewClient();
            // Logs in as administrator on this setup's own client; every later Get, Post, Upload
            // and Download of the setup runs on that client.
            Assert.Equal("0", WebFixture.Login(Client, "admin", "admin", 128));
            // The academic year the exam page works in, as its script sends it.
            Ayid = System.Text.RegularExpressions.Regex.Match(Get("/Pages/ExamList.aspx"), "ayid = '([^']+)'").Groups[1].Value;
            web.Sql(string.Format("insert into tab_classtype (ctid, ctname) values ('{0}', '普通班')", ctid));
        }

        /// <summary>A class of the grade with students whose codes are the major plus the given suffixes.</summary>
        public Guid Class(string name, params string[] codes)
        {
            Guid clid = Guid.NewGuid();
            // The class carries the same Grade and Major that AddExam gives the exam.
            web.Sql(string.Format("insert into tab_class (clid, clname, ctid, year, major) values ('{0}', '{1}', '{2}', {3}, '{4}')", clid, name, ctid, Grade, Major));
            foreach (string code in codes)
            {
                // Codes are Major plus the suffix and names are 学生 plus the suffix, so "a1" gives
                // code <major>a1 and name 学生a1, as the roster assertions expect.
                web.Sql(string.Format("insert into tab_student (stid, stcode, stname, grade, clid, status, sex) values ('{0}', '{1}', '学生{2}', {3}, '{4}', 0, '女')",
                    Guid.NewGuid(), Major + code, code, Grade, clid));
            }
            return clid;
        }

        public Guid Subject(string name)
        {
            Guid subid = Guid.NewGuid();
            web.Sql(string.Format("insert into tab_subject (subid, subname, fullscore) values ('{0}', '{1}', 100)", subid, name));
            return subid;
        }

        public string Post(params string[] fields)
        {
            return WebFixture.Post(Client, Handler, fields);
        }

        public string Get(string path)
        {
            HttpResponseMessage response = Client.GetAsync(path).Result;
            Assert.Equal(200, (int)response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public Guid AddExam(string name, string forbiddenstatus = "0")
        {
            Assert.Equal("0", Post("action", "add", "ayid", Ayid, "grade", Grade.ToString(), "major", Major, "exname", name, "extype", "月考",
                "exsdate", "2026-11-02", "exedate", "", "percentage", "100", "forbiddenstatus", forbiddenstatus));
            // The handler answers only "0", so the new id is read back by exam name and major; the
            // name must be unique within the major for this to find one row.
            return Guid.Parse(Convert.ToString(web.Sql(string.Format("select exid from tab_exam where exname='{0}' and major='{1}'", name, Major))));
        }

        /// <summary>The exam's classes, then its roster built from them.</summary>
        public void TakePart(Guid exid, params Guid[] clids)
        {
            Assert.Equal("0", Post("action", "AddClassesByExid", "exid", exid.ToString(), "clids", string.Join(",", clids)));
            // InitExamstudents runs after the classes are attached, because it builds the roster
            // from them.
            Assert.Equal("0", Post("action", "InitExamstudents", "exid", exid.ToString()));
        }

        /// <summary>An exam subject with full score 100 and its settings (inputtype 0 total score, 1 by question).</summary>
        public void AddSubject(Guid exid, Guid subid, string inputtype)
        {
            Assert.Equal("0", WebFixture.Post(Client, "/Pages/HttpHandler/ExamsubList.ashx", "action", "addsub", "exid", exid.ToString(), "exname", "考试",
                "subid", subid.ToString(), "subname", "科目", "fullscore", "100"));
            // The detail settings are saved only after the subject has been added to the exam by
            // the subject list handler.
            Assert.Equal("0", WebFixture.Post(Client, "/Pages/HttpHandler/ExamsubDetail.ashx", "action", "addBasicInfo", "exid", exid.ToString(), "subid", subid.ToString(),
                "inputtype", inputtype, "inputuser", "1", "conversionrules", "0", "exdate", "2026-11-02", "excellent", "85", "good", "75", "normal", "60", "poor", "40", "fullscore", "100"));
        }

        public string Stid(string code)
        {
            // Codes are stored with the major prefix, so a suffix such as "a2" is looked up as
            // Major + "a2".
            return Convert.ToString(web.Sql(string.Format("select stid from tab_student where stcode='{0}'", Major + code)));
        }

        /// <summary>Posts a form with a file as the page's upload form does (hidden iframe), then reads the state as the page polls it.</summary>
        public string Upload(string path, string fileName, byte[] file, params string[] fields)
        {
            // A fresh cacheid ties this upload to the state that ImportState reports for it.
            string cacheid = Guid.NewGuid().ToString("N");
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(cacheid), "cacheid");
            // fields alternate name and value, so an odd-length list throws on the missing value.
            for (int i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            form.Add(new ByteArrayContent(file), "file", fileName);
            // Only the upload's status code is checked; the import's outcome comes from the state
            // query, e.g. "['done', '成功导入3条记录']".
            Assert.Equal(200, (int)Client.PostAsync(path, form).Result.StatusCode);
            return WebFixture.Post(Client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", cacheid);
        }

        public HSSFWorkbook Download(params string[] fields)
        {
            // Pairs the alternating names and values into a form. The halving drops a trailing
            // name that has no value, and a repeated name makes ToDictionary throw.
            byte[] bytes = Client.PostAsync(Excel, new FormUrlEncodedContent(Enumerable.Range(0, fields.Length / 2)
                .ToDictionary(i => fields[2 * i], i => fields[2 * i + 1]))).Result.Content.ReadAsByteArrayAsync().Result;
            // The body is read as an .xls (HSSF) workbook.
            return new HSSFWorkbook(new MemoryStream(bytes));
        }

        public static byte[] Bytes(HSSFWorkbook workbook)
        {
            MemoryStream ms = new MemoryStream();
            // Serializes an edited workbook so it can be uploaded as a file part.
            workbook.Write(ms);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// The shared "web" collection puts these tests with the other web tests on one fixture, and
    /// xUnit does not run them in parallel.
    /// </summary>
    [Collection("web")]
    public class ExamTests
    {
        private readonly WebFixture web;

        public ExamTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void AnExamIsAddedListedEditedAndDeletedWithAllItsRows()
        {
            ExamSetup s = new ExamSetup(web);
            Guid exid = s.AddExam("期中" + s.Major);
            // The exname filter is only the major, which every exam name of this setup contains,
            // so the list shows only this test's exams.
            string[] list = { "action", "getpaged", "pageIndex", "1", "pageSize", "100", "ayid", s.Ayid, "grade", ExamSetup.Grade.ToString(), "exname", s.Major };
            // One row, then "|1" as the total count. The empty field is the end date, posted as
            // "", and percentage 100 comes back as '100.00'.
            Assert.Equal("[['" + exid + "', '期中" + s.Major + "', '月考', '" + s.Major + "', '2026', '2026-11-02', '', '100.00', '0']]|1", s.Post(list));

            // The edit changes every editable field, the status "1" included, and the list must
            // show each change.
            Assert.Equal("0", s.Post("action", "edit", "exid", exid.ToString(), "exname", "期末" + s.Major, "extype", "期末考试", "exsdate", "2027-01-10",
                "exedate", "2027-01-12", "percentage", "60", "forbiddenstatus", "1"));
            Assert.Contains("'期末" + s.Major + "', '期末考试', '" + s.Major + "', '2026', '2027-01-10', '2027-01-12', '60.00', '1'", s.Post(list));

            // Every table cp_deleteexam clears holds a row of this exam (the roster, subject and its band copied
            // from a template through the handlers, the rest arranged); the template (exid empty) stays.
            Guid subid = s.Subject("物理");
            web.Sql(string.Format("insert into tab_scoreinterval (inname, fullscore, intype, exid, subid) values ('模板', 100, 0, '{0}', '{1}')", Guid.Empty, subid));
            s.TakePart(exid, s.Class("一班", "a1"));
            // TakePart fills [tab_exam.class] and [tab_exam.student] with one row each; AddSubject
            // fills [tab_exam.subject] and tab_scoreinterval.
            s.AddSubject(exid, subid, "0");
            // Each entry is "table|columns" for a table no handler here fills; exid is prepended
            // to every insert.
            string[] arranged = { "[tab_exam.subject.class.inkpi]|clid,subid,inid", "[tab_exam.subject.class.basickpi]|clid,subid",
                "[tab_exam.compositesubject.class.inkpi]|clid,subname,inid", "[tab_exam.compositesubject.class.basickpi]|clid,subname",
                "[tab_exam.score.extend]|clid,stid,subid", "[tab_exam.compositescore.extend]|clid,stid,subname", "[tab_exam.compositescore]|clid,stid,subname",
                "[tab_exam.question.score]|subid", "[tab_exam.score]|subid", "[tab_exam.subject.question]|subid", "[tab_compositesubject]|subid,compositesubname" };
            foreach (string[] t in arranged.Select(a => a.Split('|')))
            {
                // Values by column: subid gets the arranged subject, columns ending in name get
                // '理综', and all others a new Guid. For example,
                // "[tab_compositesubject]|subid,compositesubname" inserts ('<subid>', '理综').
                string values = string.Join(", ", t[1].Split(',').Select(c => c == "subid" ? "'" + subid + "'" : c.EndsWith("name") ? "'理综'" : "'" + Guid.NewGuid() + "'"));
                web.Sql(string.Format("insert into {0} (exid, {1}) values ('{2}', {3})", t[0], t[1], exid, values));
            }
            // Sixteen tables in all: the eleven arranged ones plus five filled through the
            // handlers.
            string[] tables = arranged.Select(a => a.Split('|')[0]).Concat(new[] { "tab_scoreinterval", "[tab_exam.subject]", "[tab_exam.student]", "[tab_exam.class]", "tab_exam" }).ToArray();
            // Exactly one row per table before deletion, so the zero counts afterwards show each
            // table was cleared, not left unfilled.
            Assert.All(tables, t => Assert.Equal(1, Convert.ToInt32(web.Sql("select count(*) from " + t + " where exid='" + exid + "'"))));
            Assert.Equal("0", s.Post("action", "Delete", "exids", exid.ToString()));

            Assert.All(tables, t => Assert.Equal(0, Convert.ToInt32(web.Sql("select count(*) from " + t + " where exid='" + exid + "'"))));
            Assert.Equal(1, Convert.ToInt32(web.Sql(string.Format("select count(*) from tab_scoreinterval where exid='{0}' and subid='{1}'", Guid.Empty, subid))));
            Assert.Equal("[]|0", s.Post(list));
            // Deleting the same exam again answers "1", because it no longer exists.
            Assert.Equal("1", s.Post("action", "Delete", "exids", exid.ToString()));
        }
        [Fact]
        public void AnExamNameIsRefusedTwiceInAGradeAndMajorOnly()
        {
            // other serves only to supply a second random major.
            ExamSetup s = new ExamSetup(web), other = new ExamSetup(web);
            s.AddExam("月考一" + s.Major);
            string[] add = { "action", "add", "ayid", s.Ayid, "grade", ExamSetup.Grade.ToString(), "major", s.Major, "exname", "月考一" + s.Major, "extype", "月考" };

            // The same name in the same grade and major is refused with "1".
            Assert.Equal("1", s.Post(add));
            // Index 7 holds the major's value; under another major the same name and grade are
            // accepted.
            add[7] = other.Major;
            Assert.Equal("0", s.Post(add));
        }

        [Fact]
        public void TheClassesOfAGradeTakePartAndTheirStudentsCanWithdrawAndRejoin()
        {
            ExamSetup s = new ExamSetup(web);
            Guid exid = s.AddExam("期中" + s.Major);
            Guid a = s.Class("一班", "a1", "a2"), b = s.Class("二班", "b1");
            string[] setting = { "action", "GetClassSettingByExid", "exid", exid.ToString() };
            // The answer is "not taking part|taking part". Both classes are in the first list, in
            // either order, hence the alternation; '.班' matches 一班 or 二班.
            Assert.Matches(string.Format(@"^\[\['({0}|{1})', '.班', '普通班'\],\['({0}|{1})', '.班', '普通班'\]\]\|\[\]$", a, b), s.Post(setting));

            s.TakePart(exid, a, b);
            // After TakePart both classes move to the second list.
            Assert.Matches(string.Format(@"^\[\]\|\[\['({0}|{1})', '.班', '普通班'\],\['({0}|{1})', '.班', '普通班'\]\]$", a, b), s.Post(setting));
            // Three students: a1 and a2 of 一班 and b1 of 二班.
            Assert.Equal(3, Roster(s, exid).Length);

            string[] roster = { "action", "GetStudentsByExid", "exid", exid.ToString(), "clid", a.ToString() };
            // Withdraws a2; the roster answer for class a is then "taking part|withdrawn".
            Assert.Equal("0", s.Post("action", "QuitExam", "exid", exid.ToString(), "stids", s.Stid("a2")));
            string[] lists = s.Post(roster).Split('|');
            Assert.Contains(s.Major + "a1", lists[0]);
            // The withdrawn entry keeps a2's id, class, code, name and sex, with the last three
            // fields empty.
            Assert.Equal(string.Format("[['{0}', '一班', '{1}a2', '学生a2', '女', '', '', '']]", s.Stid("a2"), s.Major), lists[1]);
            Assert.Equal("0", s.Post("action", "JoinExam", "exid", exid.ToString(), "stids", s.Stid("a2")));
            // Rejoining leaves the withdrawn list empty.
            Assert.EndsWith("|[]", s.Post(roster));

            Assert.Equal("0", s.Post("action", "DeleteAllExamstuByExid", "exid", exid.ToString()));
            // Removing the whole roster empties both lists.
            Assert.Equal("[]|[]", s.Post(roster));
        }

        [Fact]
        public void ExamineeNumbersAreGeneratedByAReferenceScoreExportedAndImported()
        {
            ExamSetup s = new ExamSetup(web);
            Guid refexid = s.AddExam("参照" + s.Major), exid = s.AddExam("期末" + s.Major), math = s.Subject("数学" + s.Major);
            Guid clid = s.Class("一班", "a1", "a2", "a3");
            s.TakePart(exid, clid);
            // Reference math scores a1 70, a2 95 and a3 80 set the numbering order; refexid itself
            // has no classes or roster.
            foreach (string[] r in new[] { new[] { "a1", "70" }, new[] { "a2", "95" }, new[] { "a3", "80" } })
            {
                web.Sql(string.Format("insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent) values ('{0}', '{1}', '{2}', '{3}', {4}, 0)", refexid, clid, math, s.Stid(r[0]), r[1]));
            }
            // The reference exam is among the exams offered for the target exam's grade.
            Assert.Contains("'" + refexid + "'", s.Post("action", "GetExamByGrade", "exid", exid.ToString()));
            // Students are taken by descending reference score and numbered as prefix + two-digit
            // room + two-digit seat, with at most roomcapacity seats per room.
            string[] generate = { "action", "GenerateExamineeNumber", "exid", exid.ToString(), "refexid", refexid.ToString(), "subname", "数学" + s.Major, "roomcapacity", "2", "prefix", "K" };

            Assert.Equal("0", s.Post(generate));
            // Trace: a2 (95) gets room 01 seat 01, K0101; a3 (80) gets seat 02, K0102; room 01 is
            // then full, so a1 (70) gets room 02 seat 01, K0201.
            Assert.Equal(new[] { "a2|01|01|K0101", "a3|01|02|K0102", "a1|02|01|K0201" }, Roster(s, exid));
            // Index 9 holds the room capacity; a capacity of 0 is refused with "1".
            generate[9] = "0";
            Assert.Equal("1", s.Post(generate));

            // The list of students taking part is the workbook the examinee numbers are imported from.
            Assert.Contains("参考学生", s.Get("/Pages/IframePages/ExportTakeinExamStudentReport.aspx?target=TakeinExam&exid=" + exid));
            HSSFWorkbook book = s.Download("action", "ExportTakeinExamStudentReport", "cacheid", "x", "exid", exid.ToString(), "clid", "", "target", "TakeinExam", "filename", "");
            ISheet sheet = book.GetSheetAt(0);
            // Row 1 is the heading, with the examinee number in column 6. Data starts at row 2 in
            // examinee-number order, so a2 comes first.
            Assert.Equal("考生号", sheet.GetRow(1).GetCell(6).StringCellValue);
            Assert.Equal(s.Major + "a2", sheet.GetRow(2).GetCell(1).StringCellValue);
            // Only a2's number changes, yet the import still reports all three rows.
            sheet.GetRow(2).GetCell(6).SetCellValue("X9");
            Assert.Contains("导入考号", s.Get("/Pages/IframePages/ImportExamineeNumber.aspx?exid=" + exid));
            Assert.Equal("['done', '成功导入3条记录']", s.Upload(ExamSetup.Excel, "numbers.xls", ExamSetup.Bytes(book), "action", "ImportExamineeNumber", "exid", exid.ToString()));
            // X9 sorts after K0201, so a2 now comes last in examinee-number order.
            Assert.Equal("a2|01|01|X9", Roster(s, exid).Last());
        }

        /// <summary>"code|room|seat|examinee number" of the students taking part, in examinee-number order.</summary>
        private static string[] Roster(ExamSetup s, Guid exid)
        {
            // Keeps the first list of the answer (the students taking part), splits it into rows
            // on "],[" and into values on ", ", and strips the quotes. It takes the code without
            // the major (value 2) plus values 5 to 7. This relies on no value containing ", ".
            return s.Post("action", "GetStudentsByExid", "exid", exid.ToString(), "clid", "").Split('|')[0].Trim('[', ']').Split(new[] { "],[" }, StringSplitOptions.None)
                .Select(r => r.Trim('[', ']').Split(new[] { ", " }, StringSplitOptions.None).Select(v => v.Trim('\'')).ToArray())
                .Select(v => v[2].Substring(s.Major.Length) + "|" + v[5] + "|" + v[6] + "|" + v[7]).ToArray();
        }
    }
}
