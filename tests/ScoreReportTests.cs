/*
 * Checks the score reports end to end over HTTP: each test logs in, reads list pages, posts to
 * handlers and parses the exported Excel sheets. Arrange writes a small exam straight into the
 * database through the shared WebFixture. Calculated runs the server-side calculation on it once
 * and keeps it in a static field, so later tests reuse the same calculated exam. The tests then
 * compare the exported ranks, averages and ratios with figures worked out by hand from the fixed
 * scores. Export turns an export into rows, and Figure reads one cell from those rows by row key
 * and column header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Score lists, term and year reports, quick reports and their exports, read back from the
    /// calculated figures of the test's own exam.
    /// </summary>
    [Collection("web")]
    public class ScoreReportTests
    {
        /// <summary>
        /// Handler that every export in Export posts to; the action field picks the report.
        /// </summary>
        private const string Excel = "/Pages/HttpHandler/Excel/DealExcel.ashx";
        /// <summary>
        /// Handler returning chart data as '|'-separated segments, which the tests split and index
        /// by position.
        /// </summary>
        private const string Chart = "/Pages/HttpHandler/Chart/DealChart.ashx";
        /// <summary>
        /// Shared by every test of the class and set under the lock in Calculated, so the first
        /// test to run arranges and calculates the exam and the later ones reuse it.
        /// </summary>
        private static Exam calculated;
        private readonly WebFixture web;

        public ScoreReportTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// An exam (weight 40%) of grade 2026 with subjects 数学 and 英语 and their composite 数英 over two classes:
        /// class A has s0 (90, 80) and s1 (60, 70), class B has s2 (75, 50).
        /// </summary>
        private class Exam
        {
            /// <summary>
            /// Math and English hold subject ids, Composite holds the composite subject's name,
            /// ClassA and ClassB hold class ids, and ClassAName holds class A's display name.
            /// </summary>
            public string Exid, Exname, Math, English, Composite, ClassA, ClassB, ClassAName;
            /// <summary>
            /// Student codes of s0, s1 and s2 in that order, used as row keys when reading exports.
            /// </summary>
            public string[] Codes;
        }

        /// <summary>
        /// Inserts the exam, its subjects, its composite, its classes and three students with raw
        /// scores only; nothing is calculated, so ranks and averages stay empty until Calculate
        /// runs.
        /// </summary>
        private Exam Arrange(int grade)
        {
            // Six hex characters are appended to every name, so rows of several arranged exams in
            // one database stay apart and lookups by name or code find only this exam.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            Exam e = new Exam
            {
                Exid = Guid.NewGuid().ToString(), Exname = "期中" + tag, Math = Guid.NewGuid().ToString(), English = Guid.NewGuid().ToString(),
                Composite = "数英" + tag, ClassA = Guid.NewGuid().ToString(), ClassB = Guid.NewGuid().ToString(), ClassAName = "一班" + tag,
                Codes = new[] { "a" + tag, "b" + tag, "c" + tag }
            };
            string ctid = Guid.NewGuid().ToString();
            // Format slots: {0} exam, {1} math, {2} English, {3} class A, {4} class B, {5} tag,
            // {6} exam name, {7} grade, {8} composite name, {9} class type. The exam is in the
            // current academic year with percentage 40. Each subject has full score 100 and level
            // bounds 85/75/60/40/0, and both subjects map to a composite with full score 200.
            web.Sql(string.Format(@"insert into tab_subject (subid, subname, fullscore) values ('{1}', '数学{5}', 100);
                insert into tab_subject (subid, subname, fullscore) values ('{2}', '英语{5}', 100);
                insert into tab_exam (exid, exname, ayid, grade, percentage, forbiddenstatus, extype, major, exsdate)
                    values ('{0}', '{6}', (select ayid from tab_academicyear where iscurrent=1), {7}, 40, 2, '期中考试', '理科', '2026-11-01');
                insert into [tab_exam.subject] (exid, subid, exname, subname, fullscore, excellent, good, normal, poor, bad) values ('{0}', '{1}', '{6}', '数学{5}', 100, 85, 75, 60, 40, 0);
                insert into [tab_exam.subject] (exid, subid, exname, subname, fullscore, excellent, good, normal, poor, bad) values ('{0}', '{2}', '{6}', '英语{5}', 100, 85, 75, 60, 40, 0);
                insert into tab_compositesubject (exid, exname, subid, subname, compositesubname, fullscore, compositefullscore) values ('{0}', '{6}', '{1}', '数学{5}', '{8}', 100, 200);
                insert into tab_compositesubject (exid, exname, subid, subname, compositesubname, fullscore, compositefullscore) values ('{0}', '{6}', '{2}', '英语{5}', '{8}', 100, 200);
                insert into tab_classtype (ctid, ctname) values ('{9}', '普通班');
                insert into tab_class (clid, clname, year, ctid, major) values ('{3}', '一班{5}', {7}, '{9}', '理科');
                insert into tab_class (clid, clname, year, ctid, major) values ('{4}', '二班{5}', {7}, '{9}', '理科');
                insert into [tab_exam.class] (exid, clid) values ('{0}', '{3}');
                insert into [tab_exam.class] (exid, clid) values ('{0}', '{4}');",
                e.Exid, e.Math, e.English, e.ClassA, e.ClassB, tag, e.Exname, grade, e.Composite, ctid));
            // Every expected figure follows from these scores: the totals are 170, 130 and 125,
            // and the math grade order is s0 (90), s2 (75), s1 (60).
            AddStudent(e, e.ClassA, e.Codes[0], 90, 80);
            AddStudent(e, e.ClassA, e.Codes[1], 60, 70);
            AddStudent(e, e.ClassB, e.Codes[2], 75, 50);
            return e;
        }

        /// <summary>
        /// Inserts the student, enrols them in the exam and adds one score row per subject, none of
        /// them marked absent.
        /// </summary>
        private void AddStudent(Exam e, string clid, string code, int math, int english)
        {
            web.Sql(string.Format(@"insert into tab_student (stid, stcode, stname, clid, grade, status, sex) values ('{0}', '{1}', '学生{1}', '{2}', 2026, 0, '男');
                insert into [tab_exam.student] (exid, clid, stid, status) values ('{3}', '{2}', '{0}', 0);
                insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent) values ('{3}', '{2}', '{4}', '{0}', {5}, 0);
                insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent) values ('{3}', '{2}', '{6}', '{0}', {7}, 0);",
                Guid.NewGuid(), code, clid, e.Exid, e.Math, math, e.English, english));
        }

        /// <summary>The exam above, calculated once through ScoreCalculate.ashx as the calculation page does.</summary>
        private Exam Calculated(HttpClient admin)
        {
            // The lock is held across both arrange and calculate, so two callers cannot each
            // create and calculate an exam.
            lock (typeof(ScoreReportTests))
            {
                if (calculated != null) return calculated;
                Exam e = Arrange(2026);
                // Both subjects are calculated first, then the composite; every call must answer
                // "0".
                foreach (string subid in new[] { e.Math, e.English })
                    Assert.Equal("0", WebFixture.Post(admin, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate", "exid", e.Exid, "subid", subid));
                // The composite is calculated with an empty-guid subid and is addressed by its
                // name.
                Assert.Equal("0", WebFixture.Post(admin, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate",
                    "exid", e.Exid, "subid", Guid.Empty.ToString(), "subname", e.Composite));
                return calculated = e;
            }
        }

        private HttpClient Admin()
        {
            HttpClient client = web.NewClient();
            // Role 128 is the administrator login used throughout, and "0" means the login
            // succeeded.
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            return client;
        }

        private static string Page(HttpClient client, string path)
        {
            // Blocks on the task; a non-success status makes GetStringAsync throw, which fails the
            // test.
            return client.GetStringAsync(path).Result;
        }

        /// <summary>Posts an export as the export dialog does; checks the progress ImportState reports and returns the first sheet's rows.</summary>
        private static List<string[]> Export(HttpClient client, params string[] fields)
        {
            // Each export gets a fresh cache id that keys the server's progress record, so exports
            // do not share a record and this one can be removed afterwards.
            string cacheid = Guid.NewGuid().ToString("N");
            Dictionary<string, string> form = new Dictionary<string, string> { { "cacheid", cacheid } };
            // fields holds name/value pairs, so it needs an even count.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            HttpResponseMessage response = client.PostAsync(Excel, new FormUrlEncodedContent(form)).Result;
            Assert.Equal("application/vnd.ms-excel", response.Content.Headers.ContentType.MediaType);
            byte[] xls = response.Content.ReadAsByteArrayAsync().Result;
            // Progress is read only after the whole body has arrived, so by then the handler must
            // already report done.
            Assert.Equal("['done', '导出成功']", WebFixture.Post(client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", cacheid));
            // Clears the progress record; the reply is not checked.
            WebFixture.Post(client, "/Pages/HttpHandler/ImportState.ashx", "action", "removeCache", "cacheid", cacheid);

            // The export is a binary .xls workbook, so it is read with HSSF.
            ISheet sheet = new HSSFWorkbook(new MemoryStream(xls)).GetSheetAt(0);
            List<string[]> rows = new List<string[]>();
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                // A missing row becomes an empty array so list indexes keep matching sheet row
                // numbers. LastCellNum is one past the last cell index, and a missing cell
                // converts to an empty string.
                rows.Add(row == null ? new string[0] : Enumerable.Range(0, row.LastCellNum).Select(c => Convert.ToString(row.GetCell(c))).ToArray());
            }
            return rows;
        }

        /// <summary>The figure in the row holding key, in the first column whose header (row 1 or 2) is column.</summary>
        private static string Figure(List<string[]> rows, string key, string column)
        {
            // Looks for the header in rows 1 and 2 only; First throws and fails the test if
            // neither row has the column.
            int index = rows.Skip(1).Take(2).Select(r => Array.IndexOf(r, column)).First(i => i >= 0);
            // Takes the first row with a cell exactly equal to key, such as a student code; a
            // partial match does not count.
            return rows.First(r => r.Contains(key))[index];
        }

        [Fact]
        public void ClassListExportsTheChosenColumnsOfAClass()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            // The class list offers exams as exid|major|grade, and this is also the exid value the
            // class export takes.
            Assert.Contains(e.Exid + "|理科|2026", Page(client, "/Pages/ClassScoreList.aspx"));
            Assert.Contains(e.ClassAName, WebFixture.Post(client, "/Pages/HttpHandler/ExamList.ashx", "action", "GetClassListByExid", "exid", e.Exid));
            Assert.Contains("value=\"ExportClassScoreReport\"", client.GetStringAsync("/Pages/IframePages/ExportClassScoreReport.aspx?exid=" + e.Exid).Result);

            // Only the columns named in kpi are exported, in the order given.
            List<string[]> rows = Export(client, "action", "ExportClassScoreReport", "exid", e.Exid + "|理科|2026", "clid", e.ClassA, "subid", e.Math,
                "exname", e.Exname, "clname", e.ClassAName, "subname", "数学", "kpi", "学号,原始分,班级排名,年级排名");
            Assert.Equal(new[] { "学号", "原始分", "班级排名", "年级排名" }, rows[1]);
            Assert.Equal(new[] { e.Codes[0], "90", "1", "1" }, rows[2]);
            // s1 is second of two in class A but third in the grade, behind s2's 75. The count of
            // 4 shows that class B's student is left out.
            Assert.Equal(new[] { e.Codes[1], "60", "2", "3" }, rows[3]);
            Assert.Equal(4, rows.Count);
        }

        [Fact]
        public void GradeListExportsTheWholeGradeInRankOrder()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            Assert.Contains(e.Exid, Page(client, "/Pages/GradeScoreList.aspx"));

            List<string[]> rows = Export(client, "action", "ExportGradeScoreReport", "exid", e.Exid, "subid", e.English, "exname", e.Exname, "subname", "英语",
                "kpi", "班级名称,学号,原始分,年级排名,年级均分比值");
            // From row 2 on, rows follow the grade rank in English: 80, 70, 50.
            Assert.Equal(new[] { e.Codes[0], e.Codes[1], e.Codes[2] }, rows.Skip(2).Select(r => r[1]));
            // The grade English average is 200/3 ≈ 66.67, so s0's ratio is 80/66.67 = 1.2.
            Assert.Equal("1.2", Figure(rows, e.Codes[0], "年级均分比值"));
            Assert.Equal("3", Figure(rows, e.Codes[2], "年级排名"));
        }

        [Fact]
        public void CompositeListsExportTheCompositeTotalsOfAClassAndOfTheGrade()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            Assert.Contains(e.Exid, Page(client, "/Pages/ClassCompositescoreList.aspx"));
            Assert.Contains(e.Exid, Page(client, "/Pages/GradeCompositescoreList.aspx"));
            Assert.Equal("['" + e.Composite + "']", WebFixture.Post(client, "/Pages/HttpHandler/CompositesubList.ashx", "action", "GetCompositesubByExid", "exid", e.Exid));

            List<string[]> rows = Export(client, "action", "ExportClassCompositeScoreReport", "exid", e.Exid, "clid", e.ClassA, "subname", e.Composite,
                "exname", e.Exname, "clname", e.ClassAName, "kpi", "学号,科目,原始分,班级排名,班级均分比值");
            // Composite rows carry the composite name in the subject column. s1's total is 60 + 70
            // = 130, second in class A after s0's 170.
            Assert.Equal(e.Composite, Figure(rows, e.Codes[1], "科目"));
            Assert.Equal("130", Figure(rows, e.Codes[1], "原始分"));
            Assert.Equal("2", Figure(rows, e.Codes[1], "班级排名"));
            // Class A's composite average is (170 + 130)/2 = 150, so s0's ratio is 170/150 ≈
            // 1.1333, given with four decimals.
            Assert.Equal("1.1333", Figure(rows, e.Codes[0], "班级均分比值"));

            rows = Export(client, "action", "ExportGradeCompositeScoreReport", "exid", e.Exid, "subname", e.Composite, "exname", e.Exname, "kpi", "学号,原始分,年级排名");
            // The grade export lists all three students; s2's 75 + 50 = 125 is the lowest total,
            // so its rank is 3.
            Assert.Equal(new[] { e.Codes[2], "125", "3" }, rows[4]);
        }

        [Fact]
        public void ComplexListShowsClassAveragesAndExportsEachSubjectWithTheCompositeRanks()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            Assert.Contains(e.Exid, Page(client, "/Pages/ComplexScoreList.aspx"));
            string[] averages = WebFixture.Post(client, Chart, "action", "GetExamSomeClassesAllSubjectsScore", "exid", e.Exid,
                "clids", e.ClassA + "," + e.ClassB, "subids", e.Math + "," + e.English).Split('|');
            // Segment 3 holds the [math, English] averages for class A, then class B, then the
            // grade. The grade values are math 225/3 = 75 and English 200/3 ≈ 66.67.
            Assert.Equal("[[75.00,75.00],[75.00,50.00],[75.00,66.67]]", averages[3]);
            // Segment 4 ranks the class averages per subject. Both classes average 75 in math, so
            // both get rank 1; class B's English 50 ranks 2.
            Assert.Equal("[[1,1],[1,2]]", averages[4]);

            List<string[]> rows = Export(client, "action", "ExportComplexScoreReport", "exid", e.Exid, "clids", e.ClassA + "," + e.ClassB, "subids", e.Math + "," + e.English,
                "basickpi", "班级名称,学号,姓名,性别", "compositekpi", "组合总分,组合总分班级排名,组合总分年级排名", "kpi", "学号,原始分,组合总分,组合总分年级排名");
            // The composite name is 数英 plus the tag, so this takes the tag that ends each subject
            // name in the header.
            string tag = e.Composite.Substring(2);
            // 原始分 in kpi expands into one raw-score column per chosen subject, followed by the
            // composite total and its grade rank.
            Assert.Equal(new[] { "学号", "数学" + tag, "英语" + tag, "组合总分", "组合总分年级排名" }, rows[1]);
            // s2's row: math 75, English 50, total 125, composite grade rank 3.
            Assert.Equal(new[] { e.Codes[2], "75", "50", "125", "3" }, rows[5]);
        }

        [Fact]
        public void TermReportWeighsEachExamByItsPercentage()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            Assert.Contains(e.ClassA, client.GetStringAsync("/Pages/ClassAcademicTermScoreReport.aspx?cgrade=2026").Result);
            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));

            List<string[]> rows = Export(client, "action", "ExportAcademicTermScoreReport", "ayid", ayid, "ayname", "2026-2027学年", "term", "上学期",
                "grname", "高中一年级", "clid", e.ClassA);
            // The exam's column header shows its weight with two decimals, taken from the
            // percentage 40 set in Arrange.
            Assert.Equal(e.Exname + "(40.00%)", rows[2][3]);
            // The weighted figure is the student's total times the percentage: 170 × 0.40 = 68.
            Assert.Equal("68", Figure(rows, e.Codes[0], e.Exname + "(40.00%)"));
            // With a single exam in the term, the term grade equals the weighted total: 130 × 0.40
            // = 52.
            Assert.Equal("52", Figure(rows, e.Codes[1], "学期总评成绩"));
        }

        [Fact]
        public void YearReportAddsTheWeightedExamsOfBothTerms()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            Assert.Contains(e.ClassA, client.GetStringAsync("/Pages/ClassAcademicYearScoreReport.aspx?cgrade=2026").Result);
            // Adds a second-term year with the same ayyear and a final exam weighted 60 percent,
            // holding one math score of 100 for s0 in class A.
            string ayid = Guid.NewGuid().ToString(), exid = Guid.NewGuid().ToString();
            web.Sql(string.Format(@"insert into tab_academicyear (ayid, ayyear, ayname, ayterm) values ('{0}', 2026, '2026-2027学年', '下学期');
                insert into tab_exam (exid, exname, ayid, extype, grade, percentage, exsdate) values ('{1}', '期末{1}', '{0}', '期末考试', 2026, 60, '2027-06-01');
                insert into [tab_exam.class] (exid, clid) values ('{1}', '{2}');
                insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent)
                    values ('{1}', '{2}', '{3}', (select stid from tab_student where stcode='{4}'), 100, 0);", ayid, exid, e.ClassA, e.Math, e.Codes[0]));

            List<string[]> rows = Export(client, "action", "ExportAcademicYearScoreReport", "ayyear", "2026", "ayname", "2026-2027学年", "grname", "高中一年级", "clid", e.ClassA);
            // The two term columns in the header are named by the year name plus the term.
            Assert.Equal(new[] { "2026-2027学年上学期", "2026-2027学年下学期" }, new[] { rows[1][3], rows[1][4] });
            // s0 gets 68 from the first term plus 100 × 0.60 = 60 from the final, 128 in all.
            Assert.Equal("128", Figure(rows, e.Codes[0], "学年总评成绩"));
            // s1 has no score in the final, so only the first term's 52 counts.
            Assert.Equal("52", Figure(rows, e.Codes[1], "学年总评成绩"));
        }

        /// <summary>
        /// The score-sheet quick reports export through the class and grade lists' actions (tested above);
        /// the distribution ones read the class analysis through DealChart.
        /// </summary>
        [Fact]
        public void QuickReportsCountTheClassesByLevelPercentileAndInterval()
        {
            HttpClient client = Admin();
            Exam e = Calculated(client);
            Assert.Contains("班级排名,年级排名", client.GetStringAsync("/Pages/QuickReports/RankScoreReport.aspx").Result);
            Assert.Contains(e.Exid, Page(client, "/Pages/QuickReports/ScoreDistributionReport.aspx"));
            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            // Query shared by the three chart actions: math over both classes in the current year.
            string[] query = { "ayid", ayid, "exid", e.Exid, "subid", e.Math, "clids", e.ClassA + "," + e.ClassB };

            string[] levels = WebFixture.Post(client, Chart, new[] { "action", "ExamSubjectAnalysisChart.levelkpi" }.Concat(query).ToArray()).Split('|');
            // The order of the classes in segment 0 sets the order inside each count pair, so the
            // expected pairs are chosen to match it.
            bool aFirst = levels[0].IndexOf(e.ClassAName) < levels[0].IndexOf("二班");
            // With bounds 85/75/60, class A has 90 (excellent) and 60 (normal) and class B has 75
            // (good), which gives the per-class counts in segments 2 to 4.
            Assert.Equal(aFirst ? new[] { "[1,0]", "[0,1]", "[1,0]" } : new[] { "[0,1]", "[1,0]", "[0,1]" }, levels.Skip(2).Take(3));
            string[] percentiles = WebFixture.Post(client, Chart, new[] { "action", "ExamSubjectAnalysisChart.percentilekpi" }.Concat(query).ToArray()).Split('|');
            Assert.Equal("[1,1]", percentiles[5]);

            // Adds two math intervals, 0–70 and 70–100, ordered by seq.
            web.Sql(string.Format(@"insert into tab_scoreinterval (inname, insvalue, inevalue, fullscore, intype, seq, exid, subid) values ('70以下', 0, 70, 100, 0, 1, '{0}', '{1}');
                insert into tab_scoreinterval (inname, insvalue, inevalue, fullscore, intype, seq, exid, subid) values ('70以上', 70, 100, 100, 0, 2, '{0}', '{1}');", e.Exid, e.Math));
            // Recalculates math after adding the intervals and before reading their counts.
            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate", "exid", e.Exid, "subid", e.Math));
            string[] intervals = WebFixture.Post(client, Chart, new[] { "action", "ExamSubjectAnalysisChart.sikpi" }.Concat(query).ToArray()).Split('|');
            Assert.Contains("'70以下'", intervals[1]);
            // Below 70 there is only s1's 60 in class A. Above 70 there are s0's 90 in class A and
            // s2's 75 in class B. The pair order follows the interval order in segment 1.
            Assert.Equal(intervals[1].StartsWith("['70以下'") ? "[[1,0],[1,1]]" : "[[1,1],[1,0]]", intervals[2]);
        }

        [Fact]
        public void StudentSearchExportsTheStudentsSubjectAndCompositeAcrossExams()
        {
            HttpClient admin = Admin();
            Exam e = Calculated(admin);
            // Creates a user whose id and code are s0's student code, with the password 123456
            // stored as its SHA-1 hash; role 64 is the student login below.
            web.Sql(string.Format("insert into tab_users (userid, usercode, password, islockedout) values ('{0}', '{0}', '{1}', 1)", e.Codes[0], Sha1Of123456));
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, e.Codes[0], "123456", 64));
            string page = client.GetStringAsync("/Pages/StudentScoreSearch.aspx").Result;
            Assert.Contains(e.Exid, page);
            // The page is scoped to the logged-in student: it names the exam, class A and the
            // student's own stid.
            Assert.Contains("value='" + e.ClassA + "'", page);
            string stid = Convert.ToString(web.Sql("select stid from tab_student where stcode='" + e.Codes[0] + "'"));
            Assert.Contains("var stid = '" + stid + "'", page);
            Assert.Contains("ExportCompositeSubjectScoreAndRankReport", client.GetStringAsync("/Pages/IframePages/CustomizeReports/ExportSubjectScoreAndRankReport.aspx?subname=x").Result);

            List<string[]> rows = Export(client, "action", "ExportSubjectScoreAndRankReport", "exids", e.Exid, "stids", stid, "subid", e.Math, "subname", "数学",
                "basickpi", "班级名称,学号,姓名", "kpi", "原始分,班级排名,年级排名");
            // The first header cell names the exam with its start date in brackets; row 2 holds
            // the column names and row 3 the student's values.
            Assert.StartsWith(e.Exname + "(2026-11-01)", rows[1][0]);
            Assert.Equal("90", rows[3][Array.IndexOf(rows[2], "原始分")]);
            Assert.Equal("1", rows[3][Array.IndexOf(rows[2], "年级排名")]);

            rows = Export(client, "action", "ExportCompositeSubjectScoreAndRankReport", "exids", e.Exid, "stids", stid, "subname", e.Composite,
                "basickpi", "班级名称,学号,姓名", "kpi", "原始分,班级排名,年级排名");
            // The composite export reports s0's total of 90 + 80 = 170.
            Assert.Equal("170", rows[3][Array.IndexOf(rows[2], "原始分")]);
        }

        [Fact]
        public void AnExamNotYetCalculatedListsItsScoresWithoutFigures()
        {
            HttpClient client = Admin();
            // This exam is arranged but never calculated.
            Exam e = Arrange(2026);
            List<string[]> rows = Export(client, "action", "ExportClassScoreReport", "exid", e.Exid, "clid", e.ClassB, "subid", e.Math,
                "exname", e.Exname, "clname", "二班", "subname", "数学", "kpi", "学号,原始分,班级排名");
            // The raw score is exported, while the class rank cell stays empty.
            Assert.Equal(new[] { e.Codes[2], "75", "" }, rows[2]);
            // The class averages stay null while the exam is uncalculated.
            Assert.Equal("[[null],[null]]", WebFixture.Post(client, Chart, "action", "GetExamSomeClassesAllSubjectsScore", "exid", e.Exid,
                "clids", e.ClassB, "subids", e.Math).Split('|')[3]);
        }

        /// <summary>SHA-1 of 123456 in upper-case hex, as passwords are stored.</summary>
        private const string Sha1Of123456 = "7C4A8D09CA3762AF61E59520943DC26494F8941B";

        [Fact]
        public void AGradeMasterSeesOnlyTheExamsGradesAndClassesOfTheirGrade()
        {
            // own is grade 2025, the grade master's grade; other is grade 2026 and must stay
            // hidden.
            Exam own = Arrange(2025), other = Arrange(2026);
            // An ampersand in the name checks that option text is HTML-encoded.
            web.Sql(string.Format("update tab_exam set exname='{0} & 期末' where exid='{1}'", own.Exname, own.Exid));
            string code = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Inserts a teacher, a user and a grade-master row for grade 2025 in the current year;
            // role 4 logs in as grade master.
            web.Sql(string.Format(@"insert into tab_teacher (tccode, tcname) values ('{0}', '年级组长');
                insert into tab_users (userid, usercode, password, islockedout) values ('{0}', '{0}', '{1}', 1);
                insert into tab_usersingrademaster (usercode, ayid, grade) values ('{0}', (select ayid from tab_academicyear where iscurrent=1), 2025);", code, Sha1Of123456));
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, code, "123456", 4));

            foreach (string list in new[] { "ClassScoreList", "ComplexScoreList", "QuickReports/SiDistributionReport", "QuickReports/AvgratioScoreReport", "QuickReports/LevelScoreReport" })
            {
                string page = Page(client, "/Pages/" + list + ".aspx");
                Assert.Contains(own.Exid, page);
                Assert.DoesNotContain(other.Exid, page);
                // Options read exam name (type-major), with & encoded as &amp;.
                Assert.Contains(">" + own.Exname + " &amp; 期末(期中考试-理科)</option>", page);
            }
            string term = client.GetStringAsync("/Pages/ClassAcademicTermScoreReport.aspx?cgrade=2025").Result;
            // The grade selector on the term page offers only 2025.
            Assert.Contains("<option value='2025' >", term);
            Assert.DoesNotContain("<option value='2026' >", term);
            Assert.Contains(own.ClassA, term);
            // Asking for grade 2026 directly still does not reveal the other exam's class.
            Assert.DoesNotContain(other.ClassA, client.GetStringAsync("/Pages/ClassAcademicYearScoreReport.aspx?cgrade=2026").Result);
        }
    }
}
