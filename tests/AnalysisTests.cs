/*
 * xUnit builds a new instance for each test, so the constructor seeds fresh data every time. It
 * writes a class type, two subjects, two classes, two exams with score bands and a composite
 * subject, and four students with scores, all in one SQL batch. It then has ScoreCalculate compute
 * each exam's subjects and composite as admin. The tests post chart actions to DealChart and
 * compare the pipe-separated strings it returns. Or they export workbooks through DealExcel and
 * read them back with NPOI. New GUIDs for every id keep one test's rows apart from another's in
 * the shared "web" collection.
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
    /// The analyses over two calculated exams: class comparison, tracking, progress and regress,
    /// a student's own pages, through DealChart and DealExcel as the page scripts call them.
    /// </summary>
    [Collection("web")]
    public class AnalysisTests
    {
        private const string Chart = "/Pages/HttpHandler/Chart/DealChart.ashx";
        private readonly WebFixture web;
        /// <summary>
        /// ay is the current academic year, e1 and e2 the two exams, math and english the subjects,
        /// a and b the classes.
        /// </summary>
        private readonly string ay, e1, e2, math, english, a, b;
        // 张一, 王二 in class a; 李三, 赵四 in class b.
        private readonly string[] st = new string[4];

        /// <summary>
        /// Two exams (考试1 on 2026-04-20, 考试2 on 2026-05-20) of classes a and b, subjects 数学 and
        /// 英语 and the composite 数英, each with two score bands, all calculated. Scores (数学, 英语):
        /// 张一 90 80 then 70 75, 王二 60 70 then 95 90, 李三 75 85 then 80 60, 赵四 50 40 then 55 45.
        /// </summary>
        public AnalysisTests(WebFixture web)
        {
            this.web = web;
            // The exams are filed under whichever academic year is current, and that id is what
            // the chart and export calls pass as ayid.
            ay = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            e1 = Id(); e2 = Id(); math = Id(); english = Id();
            a = Id(); b = Id();
            // ct is the class type both classes share; sql collects one long batch that runs once
            // after all rows are added.
            string ct = Id(), sql = string.Format(@"insert into tab_classtype (ctid, ctname) values ('{0}', '普通班');
                insert into tab_subject (subid, subname, fullscore) values ('{1}', '数学', 100);
                insert into tab_subject (subid, subname, fullscore) values ('{2}', '英语', 100);
                insert into tab_class (clid, clname, year, ctid, major) values ('{3}', '一班', 2026, '{0}', '理科');
                insert into tab_class (clid, clname, year, ctid, major) values ('{4}', '二班', 2026, '{0}', '理科');",
                ct, math, english, a, b);
            string[] exams = { e1, e2 };
            for (int i = 0; i < 2; i++)
            {
                // The date's month is i + 4, so 考试1 is dated 2026-04-20 and 考试2 2026-05-20, which
                // the tracking charts print as 20260420 and 20260520. The composite 数英 gets bands
                // 0-120 and 120-200 out of 200.
                sql += string.Format(@"insert into tab_exam (exid, exname, ayid, exsdate, extype, grade, major, percentage, forbiddenstatus)
                        values ('{0}', '考试{1}', '{2}', '2026-0{3}-20', '月考', 2026, '理科', 50, 2);
                    insert into [tab_exam.class] (exid, clid) values ('{0}', '{4}');
                    insert into [tab_exam.class] (exid, clid) values ('{0}', '{5}');
                    insert into tab_scoreinterval (inname, insvalue, inevalue, fullscore, intype, seq, exid, compositesubname) values ('0-120', 0, 120, 200, 0, 1, '{0}', '数英');
                    insert into tab_scoreinterval (inname, insvalue, inevalue, fullscore, intype, seq, exid, compositesubname) values ('120-200', 120, 200, 200, 0, 2, '{0}', '数英');",
                    exams[i], i + 1, ay, i + 4, a, b);
                foreach (string[] sub in new[] { new[] { math, "数学" }, new[] { english, "英语" } })
                {
                    // Each subject of each exam gets bands 0-60 and 60-100 out of 100, and a
                    // composite row that counts it toward 数英 with composite full score 200.
                    sql += string.Format(@"insert into [tab_exam.subject] (exid, subid, exname, subname, fullscore, excellent, good, normal, poor, bad)
                            values ('{0}', '{1}', '考试{3}', '{2}', 100, 85, 75, 60, 40, 0);
                        insert into tab_scoreinterval (inname, insvalue, inevalue, fullscore, intype, seq, exid, subid) values ('0-60', 0, 60, 100, 0, 1, '{0}', '{1}');
                        insert into tab_scoreinterval (inname, insvalue, inevalue, fullscore, intype, seq, exid, subid) values ('60-100', 60, 100, 100, 0, 2, '{0}', '{1}');
                        insert into [tab_compositesubject] (exid, exname, subid, subname, compositesubname, fullscore, compositefullscore)
                            values ('{0}', '考试{3}', '{1}', '{2}', '数英', 100, 200);", exams[i], sub[0], sub[1], i + 1);
                }
            }
            // Each row holds name, class, then 数学 and 英语 for exam 1, then for exam 2; s[2 + 2 * x]
            // picks 数学 for exam x, so x = 1 reads s[4].
            string[][] students = {
                new[] { "张一", a, "90", "80", "70", "75" }, new[] { "王二", a, "60", "70", "95", "90" },
                new[] { "李三", b, "75", "85", "80", "60" }, new[] { "赵四", b, "50", "40", "55", "45" } };
            for (int i = 0; i < 4; i++)
            {
                string[] s = students[i];
                st[i] = Id();
                sql += string.Format(@"insert into tab_student (stid, stcode, stname, clid, grade, status, sex, tel, addr, remark, startyear)
                    values ('{0}', '{0}', '{1}', '{2}', 2026, 0, '男', '', '', '', 2026);", st[i], s[0], s[1]);
                for (int x = 0; x < 2; x++)
                {
                    // {5} and {6} are left unquoted so the scores go in as numbers.
                    sql += string.Format(@"insert into [tab_exam.student] (exid, clid, stid, status) values ('{0}', '{1}', '{2}', 0);
                        insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent) values ('{0}', '{1}', '{3}', '{2}', {5}, 0);
                        insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent) values ('{0}', '{1}', '{4}', '{2}', {6}, 0);",
                        exams[x], s[1], st[i], math, english, s[2 + 2 * x], s[3 + 2 * x]);
                }
            }
            web.Sql(sql);
            HttpClient admin = Admin();
            foreach (string exid in exams)
            {
                // Each subject is calculated on its own, then the composite with Guid.Empty as
                // subid and its name; every call must answer "0".
                foreach (string subid in new[] { math, english })
                    Assert.Equal("0", WebFixture.Post(admin, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate", "exid", exid, "subid", subid));
                Assert.Equal("0", WebFixture.Post(admin, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate",
                    "exid", exid, "subid", Guid.Empty.ToString(), "subname", "数英"));
            }
        }

        [Fact]
        public void ClassComparisonChartsAndExportShowTheClassFigures()
        {
            HttpClient client = Admin();
            string clids = a + "," + b;
            // The class rows come in the database's order; the score-band tables in the order of clids.
            Assert.Equal("['一班']|[75.00]", WebFixture.Post(client, Chart, "action", "ExamSubjectAnalysisChart.basickpi.vkpi",
                "kpi", "平均分", "ayid", ay, "exid", e1, "subid", math, "clids", a));
            // 一班's 数学 scores 90 and 60 both fall in 60-100, giving 2 and 0 (100% and 0%). 二班's 75
            // and 50 give one in each band (50% each).
            Assert.Equal("['一班','二班']|['60-100','0-60']|[[2,1],[0,1]]|[[100.0000,50.0000],[0.0000,50.0000]]", WebFixture.Post(client, Chart,
                "action", "ExamSubjectAnalysisChart.sikpi", "ayid", ay, "exid", e1, "subid", math, "clids", clids));
            // 二班 on 数学: highest 75, lowest 50, mean (75 + 50) / 2 = 62.50; with two students each
            // score group holds one.
            Assert.StartsWith("['二班']|['最高分', '高分组均分', '平均分', '低分组均分', '最低分']|[75.00]|[75.00]|[62.50]|[50.00]|[50.00]", WebFixture.Post(client, Chart,
                "action", "ExamSubjectAnalysisChart.btkpi", "ayid", ay, "exid", e1, "subid", math, "clids", b));
            // An exam that has not been calculated gives empty series.
            Assert.Equal("[]|[]", WebFixture.Post(client, Chart, "action", "ExamSubjectAnalysisChart.basickpi.vkpi",
                "kpi", "平均分", "ayid", ay, "exid", Id(), "subid", math, "clids", clids));
            Assert.Equal("[]|[]|[]|[]", WebFixture.Post(client, Chart,
                "action", "ExamSubjectAnalysisChart.sikpi", "ayid", ay, "exid", Id(), "subid", math, "clids", clids));
            // The page offers the chosen subject's score bands for export.
            string page = client.GetStringAsync("/Pages/ClassProportionAnalysis.aspx").Result;
            Assert.Contains("action: 'GetExamSubjectSi'", page);
            // 图表 with every indicator ticked, the bands and a grade of eight classes opens the chart page.
            string kpi = page.Split(new[] { "fixedKpis = '" }, StringSplitOptions.None)[1].Split('\'')[0] + ",0-60人数,0-60比例,60-100人数,60-100比例";
            // Six extra random class ids make eight classes in clids.
            HttpResponseMessage chart = client.GetAsync("/Pages/ChartPages/ExamSubjectAnalysisChart.aspx?ayid=" + ay + "&exid=" + e1
                + "&exname=" + Uri.EscapeDataString("考试1") + "&subid=" + math + "&subname=" + Uri.EscapeDataString("数学") + "&clids=" + clids
                + string.Concat(Enumerable.Range(0, 6).Select(i => "," + Id())) + "&kpi=" + Uri.EscapeDataString(kpi)).Result;
            Assert.Contains("班级对比分析图", chart.Content.ReadAsStringAsync().Result);

            List<string> rows = Export(client, "ExportExamSubjectAnalysisScoreReport", "exid", e1, "ayid", ay, "exname", "考试1",
                "subid", math, "subname", "数学", "clids", clids, "kpi", "班级名称,平均分,60-100人数");
            Assert.Equal(new[] { "考试1-数学-班级对比分析", "班级名称,平均分,60-100人数" }, rows.Take(2));
            // Sorted rows: 一班 75 with 2 in 60-100, 二班 62.5 with 1, and the grade (90 + 60 + 75 +
            // 50) / 4 = 68.75 with 3.
            Assert.Equal(new[] { "一班,75,2", "二班,62.5,1", "全年级,68.75,3" }, rows.Skip(2).OrderBy(r => r));

            // Composite subject: the score-band chart names its classes too.
            Assert.Equal("['二班']|[125.00]", WebFixture.Post(client, Chart, "action", "ExamCompositeSubjectAnalysisChart.basickpi.vkpi",
                "kpi", "平均分", "ayid", ay, "exid", e1, "subname", "数英", "clids", b));
            // 一班's totals 170 and 130 both lie in 120-200; 二班's 160 and 90 fall one in each band.
            Assert.StartsWith("['一班','二班']|['120-200','0-120']|[[2,1],[0,1]]", WebFixture.Post(client, Chart,
                "action", "ExamCompositeSubjectAnalysisChart.sikpi", "ayid", ay, "exid", e1, "subname", "数英", "clids", clids));
            rows = Export(client, "ExportExamCompositeSubjectAnalysisScoreReport", "exid", e1, "ayid", ay, "exname", "考试1",
                "subname", "数英", "clids", clids, "kpi", "班级名称,平均分");
            // The grade's 数英 mean is (170 + 130 + 160 + 90) / 4 = 137.5.
            Assert.Contains("全年级,137.5", rows);
        }

        [Fact]
        public void ClassTrackingFollowsEachClassAcrossTheExams()
        {
            HttpClient client = Admin();
            string clids = a + "," + b, exids = e1 + "," + e2;
            // On exam 2, 一班's 数学 mean is (70 + 95) / 2 = 82.50 and 二班's is (80 + 55) / 2 = 67.50.
            Assert.Equal("['20260420','20260520']|['一班','二班']|[[75.00,82.50],[62.50,67.50]]", WebFixture.Post(client, Chart,
                "action", "ClassTrackingAnalysisChart.kpi", "kpi", "平均分", "ayid", ay, "exids", exids, "clids", clids, "subid", math));
            // 一班's 数英 means go from (170 + 130) / 2 = 150 to (145 + 185) / 2 = 165. 二班's go from
            // 125 to (140 + 100) / 2 = 120.
            Assert.Equal("['20260420','20260520']|['一班','二班']|[[150.00,165.00],[125.00,120.00]]", WebFixture.Post(client, Chart,
                "action", "ClassCompositeTrackingAnalysisChart.kpi", "kpi", "平均分", "ayid", ay, "exids", exids, "clids", clids, "subname", "数英"));
            // No exam chosen: an empty date series and an empty series per class.
            Assert.Equal("[]|['一班']|[[]]", WebFixture.Post(client, Chart,
                "action", "ClassTrackingAnalysisChart.kpi", "kpi", "平均分", "ayid", ay, "exids", "", "clids", a, "subid", math));

            List<string> rows = Export(client, "ExportClassTrackingAnalysisReport", "ayid", ay, "exids", exids, "clids", clids, "subid", math,
                "subname", "数学", "basickpi", "班级名称", "kpi", "班级名称,平均分");
            // Skips the first row and checks the two header rows: exam names, then the indicator
            // under each exam.
            Assert.Equal(new[] { "班级名称,考试1,考试2", ",平均分,平均分" }, rows.Skip(1).Take(2));
            Assert.Contains("一班,75,82.5", rows);
            rows = Export(client, "ExportClassCompositeTrackingAnalysisReport", "ayid", ay, "exids", exids, "clids", clids,
                "subname", "数英", "basickpi", "班级名称", "kpi", "班级名称,平均分");
            Assert.Contains("二班,125,120", rows);

            // A class with no figures in an exam gets null there, and the other class keeps its own figures.
            web.Sql(string.Format("delete from [tab_exam.subject.class.basickpi] where exid='{0}' and clid='{1}'", e2, a));
            Assert.EndsWith("[[75.00,null],[62.50,67.50]]", WebFixture.Post(client, Chart,
                "action", "ClassTrackingAnalysisChart.kpi", "kpi", "平均分", "ayid", ay, "exids", exids, "clids", clids, "subid", math));
            rows = Export(client, "ExportClassTrackingAnalysisReport", "ayid", ay, "exids", exids, "clids", clids, "subid", math,
                "subname", "数学", "basickpi", "班级名称", "kpi", "班级名称,平均分");
            // 一班's exam-2 cell is empty, so its row ends in a comma.
            Assert.Equal(new[] { "一班,75,", "二班,62.5,67.5" }, rows.Skip(3).OrderBy(r => r));
        }

        [Fact]
        public void StudentTrackingFollowsEachStudentAcrossTheExams()
        {
            HttpClient client = Admin();
            string exids = e1 + "," + e2, stids = st[0] + "," + st[1];
            // Lists the students of class a who sat the chosen exams; each entry gives the student
            // id twice, then the name.
            string students = WebFixture.Post(client, Chart, "action", "GetExamstudentByEcids", "exids", exids, "clid", a);
            Assert.Contains(string.Format("['{0}','{0}','张一']", st[0]), students);
            Assert.Contains(string.Format("['{0}','{0}','王二']", st[1]), students);
            Assert.DoesNotContain(st[2], students);
            // 数学 grade ranks: exam 1 scores 90, 60, 75, 50 put 张一 1st and 王二 3rd. Exam 2 scores
            // 70, 95, 80, 55 put 王二 1st and 张一 3rd.
            Assert.Equal("['20260420','20260520']|['张一','王二']|[[1,3],[3,1]]", WebFixture.Post(client, Chart,
                "action", "StudentTrackingAnalysisChart.kpi", "kpi", "年级排名", "exids", exids, "stids", stids, "subid", math));
            // 数英 totals: 张一 90 + 80 = 170 then 70 + 75 = 145; 王二 130 then 185.
            Assert.Equal("['20260420','20260520']|['张一','王二']|[[170.00,145.00],[130.00,185.00]]", WebFixture.Post(client, Chart,
                "action", "StudentCompositeTrackingAnalysisChart.kpi", "kpi", "原始分", "exids", exids, "stids", stids, "subname", "数英"));

            // Each exam's figures stay with their student although the ranks change places.
            List<string> rows = Export(client, "ExportStudentTrackingAnalysisReport", "exids", exids, "stids", stids, "subid", math,
                "subname", "数学", "basickpi", "姓名", "kpi", "姓名,原始分,年级排名");
            Assert.Contains("张一,90,1,70,3", rows);
            Assert.Contains("王二,60,3,95,1", rows);
            rows = Export(client, "ExportStudentCompositeTrackingAnalysisReport", "exids", exids, "stids", stids,
                "subname", "数英", "basickpi", "姓名", "kpi", "姓名,原始分");
            Assert.Contains("张一,170,145", rows);
        }

        [Fact]
        public void ProgressAndRegressKeepTheStudentsPastTheThresholdOfTheChosenDimension()
        {
            HttpClient client = Admin();
            string stids = string.Join(",", st);
            // 数学 grade ranks: 张一 1 -> 3, 王二 3 -> 1, 李三 2 -> 2, 赵四 4 -> 4.
            Func<string, string, string[]> names = (dim, threshold) => Export(client, "ExportStudentRankAndPercentileChangeAnalysisReport",
                "refexid", e1, "curexid", e2, "stids", stids, "subid", math, "subname", "数学", "analysisdim", dim, "threshold", threshold)
                .Skip(3).Select(r => r.Split(',')[2]).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "王二" }, names("graderankprogress", "1"));
            // 张一 falls two places, so threshold 2 keeps 张一 and threshold 3 keeps no one; a fall
            // equal to the threshold counts.
            Assert.Equal(new[] { "张一" }, names("graderankback", "2"));
            Assert.Empty(names("graderankback", "3"));
            // Within class a, 王二 goes from 2nd to 1st and 张一 the other way; 李三 and 赵四 keep their
            // places in class b.
            Assert.Equal(new[] { "王二" }, names("classpercentileprogress", "50"));
            // An empty dimension keeps all four students.
            Assert.Equal(4, names("", "0").Length);

            // 数英 grade ranks: 张一 1 -> 2, 李三 2 -> 3 (王二 3 -> 1).
            List<string> rows = Export(client, "ExportStudentCompositeRankAndPercentileChangeAnalysisReport",
                "refexid", e1, "curexid", e2, "stids", stids, "subname", "数英", "analysisdim", "graderankback", "threshold", "1");
            // 数英 totals on exam 2 are 185, 145, 140, 100, so 张一 and 李三 each fall one place, and 赵四
            // stays 4th.
            Assert.Equal(new[] { "张一", "李三" }, rows.Skip(3).Select(r => r.Split(',')[2]).OrderBy(n => n));
            // 参照校名次, 当前校名次, 校进步名次
            Assert.Equal(new[] { "1", "2", "-1" }, rows.Single(r => r.Contains(",张一,")).Split(',').Skip(6).Take(3));
        }

        [Fact]
        public void AStudentSeesOnlyTheirOwnExamsAndCode()
        {
            string userid = Id();
            // The user's usercode is 王二's student id, and 王二's exam-2 entry gets status 1, which
            // the pages below treat as a withdrawal.
            web.Sql(string.Format(@"insert into tab_users (userid, usercode, password, islockedout) values ('{0}', '{1}', '7C4A8D09CA3762AF61E59520943DC26494F8941B', 1);
                update [tab_exam.student] set status=1 where exid='{2}' and stid='{1}';", userid, st[1], e2));
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, userid, "123456", 64));

            foreach (string page in new[] { "StudentScoreTrackingAnalysis", "StudentScoreCompositeTrackingAnalysis",
                "StudentScoreRankAndPercentileChangeAnalysis", "StudentScoreCompositeRankAndPercentileChangeAnalysis" })
            {
                string html = client.GetStringAsync("/Pages/" + page + ".aspx").Result;
                Assert.Contains(string.Format("<option value='{0}'>({0})王二</option>", st[1]), html);
                // 张一's id must not show up anywhere on 王二's pages.
                Assert.DoesNotContain(st[0], html);
                // The exam the student withdrew from is not offered.
                Assert.Contains(e1, html);
                Assert.DoesNotContain(e2, html);
            }
            // Only exam 1 remains for 王二, whose 数学 score there is 60.
            Assert.Equal("['20260420']|['王二']|[[60.00]]", WebFixture.Post(client, Chart,
                "action", "StudentTrackingAnalysisChart.kpi", "kpi", "原始分", "exids", e1, "stids", st[1], "subid", math));
        }

        [Fact]
        public void AllSubjectsViewsCompareClassesAndStudents()
        {
            HttpClient client = Admin();
            // 英语 means match 数学: 一班 (80 + 70) / 2 = 75, 二班 (85 + 40) / 2 = 62.5, grade 275 / 4 =
            // 68.75. Both classes rank 1 and 2 in both subjects.
            Assert.Equal("['数学','英语']|['一班','二班','全年级']|['一班','二班']|[[75.00,75.00],[62.50,62.50],[68.75,68.75]]|[[1,1],[2,2]]",
                WebFixture.Post(client, Chart, "action", "GetExamSomeClassesAllSubjectsScore", "exid", e1, "clids", a + "," + b, "subids", math + "," + english));
            string[] answer = WebFixture.Post(client, Chart, "action", "GetExamSomeStudentsAllSubjectsScore", "exid", e1, "clid", a,
                "stids", st[0] + "," + st[1], "subids", math + "," + english).Split('|');
            // The answer splits into nine pipe-separated parts; index 1 names the students and
            // index 3 holds their scores.
            Assert.Equal(9, answer.Length);
            Assert.Equal(string.Format("['({0})张一','({1})王二']", st[0], st[1]), answer[1]);
            Assert.Equal("[[90.00,80.00],[60.00,70.00]]", answer[3]);
            Assert.Equal(new[] { "班均分", "[75.00,75.00]", "年级均分", "[68.75,68.75]" }, answer.Skip(5));
        }

        private static string Id()
        {
            return Guid.NewGuid().ToString();
        }

        private HttpClient Admin()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            return client;
        }

        /// <summary>Posts an export to DealExcel as the export dialogs do; returns the first sheet's rows, cells joined by commas.</summary>
        private static List<string> Export(HttpClient client, string action, params string[] fields)
        {
            // A fresh cacheid ties the export request to the progress record that ImportState is
            // asked about afterwards.
            string cacheid = Guid.NewGuid().ToString("N");
            Dictionary<string, string> form = new Dictionary<string, string> { { "action", action }, { "cacheid", cacheid }, { "filename", "" } };
            // Fields come in name-value pairs; a repeated name keeps its last value.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            byte[] xls = client.PostAsync("/Pages/HttpHandler/Excel/DealExcel.ashx", new FormUrlEncodedContent(form)).Result.Content.ReadAsByteArrayAsync().Result;
            // The export must have reported done for this cacheid once its response has been read.
            Assert.Equal("['done', '导出成功']", WebFixture.Post(client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", cacheid));
            ISheet sheet = new HSSFWorkbook(new MemoryStream(xls)).GetSheetAt(0);
            List<string> rows = new List<string>();
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                // A missing row becomes an empty string. Cells go through Convert.ToString, so
                // numeric cells read as 62.5 or 75, not 75.00.
                rows.Add(row == null ? "" : string.Join(",", Enumerable.Range(0, row.LastCellNum).Select(c => Convert.ToString(row.GetCell(c)))));
            }
            return rows;
        }
    }
}
