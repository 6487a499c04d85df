/*
 * Exercises score entry through the pages' handlers. Scores are saved as posted text and imported
 * from .xls workbooks that are downloaded from the site and edited with NPOI. The exam's open or
 * closed status decides whether it is offered for entry. Arrange builds an open exam with one
 * class and one subject through ExamSetup, and Score reads a student's stored row back as
 * "score|isabsent". The first test carries the saved scores on into progress and calculation.
 */
using System;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class ScoreEntryTests
    {
        private readonly WebFixture web;

        public ScoreEntryTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>An open exam with one class taking part and one subject entered by total score (0) or by question (1).</summary>
        private ExamSetup Arrange(string inputtype, out Guid exid, out Guid clid, out Guid subid, params string[] codes)
        {
            // Order: exam, subject, class with its students, then the class takes part and the
            // subject is added with its input type.
            ExamSetup s = new ExamSetup(web);
            exid = s.AddExam("期中" + s.Major);
            subid = s.Subject("数学" + s.Major);
            clid = s.Class("一班", codes);
            s.TakePart(exid, clid);
            s.AddSubject(exid, subid, inputtype);
            return s;
        }

        /// <summary>"score|isabsent" of a student's row for the exam's subject, "" when there is none.</summary>
        private string Score(ExamSetup s, Guid exid, string code)
        {
            // Codes are given without the major; Stid adds it.
            string where = string.Format(" from [tab_exam.score] where exid='{0}' and stid='{1}'", exid, s.Stid(code));
            // Returning "" for no row tells a student left out by a save or import apart from one
            // stored as absent with no score.
            if (Convert.ToInt32(web.Sql("select count(*)" + where)) == 0) return "";
            object score = web.Sql("select score" + where);
            // Scores print with up to two decimals, so 90 gives "90" and 55.5 gives "55.5". A null
            // score prints empty, which gives "|1" for an absent student.
            return (score is DBNull ? "" : Convert.ToDecimal(score).ToString("0.##")) + "|" + web.Sql("select isabsent" + where);
        }

        [Fact]
        public void ScoresEnteredOnThePageReachCompleteProgressAndAreCalculated()
        {
            Guid exid, clid, subid;
            ExamSetup s = Arrange("0", out exid, out clid, out subid, "a1", "a2", "a3");
            string e = exid.ToString(), c = clid.ToString(), sub = subid.ToString(), m = s.Major;
            // The entry page offers the exam as "exid|major|grade", and GetScoreTable takes it in
            // that same form.
            Assert.Contains("<option value='" + e + "|" + m + "|2026'>", s.Get("/Pages/InputScore.aspx"));
            Assert.Equal("[['" + c + "', '一班']]", s.Post("action", "GetClassListByExid", "exid", e));
            Assert.Equal("[['" + sub + "', '数学" + m + "', '100.00']]", s.Post("action", "GetSubListByExid", "exid", e));
            string[] table = { "action", "GetScoreTable", "exid", e + "|" + m + "|2026", "clid", c, "subid", sub };
            // The table starts with "0|" and the full score 100.00, then one row per student with
            // empty score and absent fields and an empty question list.
            Assert.StartsWith("0|100.00|[['" + s.Stid("a1") + "', '" + m + "a1', '学生a1', '', '', []]", s.Post(table));

            // data holds records separated by '$', each "code|isabsent|score"; a3 is absent with
            // no score.
            Assert.Equal("0", s.Post("action", "SaveScore", "exid", e, "clid", c, "subid", sub, "data", m + "a1|0|90$" + m + "a2|0|60$" + m + "a3|1|"));

            // a3's row now shows absent flag '1'.
            Assert.Contains("'" + m + "a3', '学生a3', '', '1', []]", s.Post(table));
            Assert.Equal("90|0", Score(s, exid, "a1"));
            Assert.Contains(e, s.Get("/Pages/ScoreinputProgress.aspx"));
            Assert.Equal("[['" + c + "', '一班', '3', '0', '3', '1', '3', '100']]", s.Post("action", "GetScoreInputProgressByEsid", "exid", e, "subid", sub));
            // The calculation works on the saved scores: the class averages (90 + 60) / 2 = 75,
            // with a3 counted as absent.
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate", "exid", e, "subid", sub));
            string kpi = string.Format(" from [tab_exam.subject.class.basickpi] where exid='{0}' and clid='{1}'", e, c);
            Assert.Equal(75m, Convert.ToDecimal(web.Sql("select avgscore" + kpi)));
            Assert.Equal(1, Convert.ToInt32(web.Sql("select absentnum" + kpi)));
        }

        [Fact]
        public void AClosedExamIsNotOfferedForEntry()
        {
            ExamSetup s = new ExamSetup(web);
            // forbiddenstatus "1" adds the exam as closed.
            Guid open = s.AddExam("开放" + s.Major), closed = s.AddExam("关闭" + s.Major, "1");
            string page = s.Get("/Pages/InputScore.aspx");
            Assert.Contains(open.ToString(), page);
            Assert.DoesNotContain(closed.ToString(), page);

            Assert.Equal("0", s.Post("action", "edit", "exid", open.ToString(), "exname", "开放" + s.Major, "extype", "月考", "forbiddenstatus", "1"));
            Assert.DoesNotContain(open.ToString(), s.Get("/Pages/InputScore.aspx"));
            // An edit without the status stores the default an added exam gets (2, open).
            Assert.Equal("0", s.Post("action", "edit", "exid", open.ToString(), "exname", "开放" + s.Major, "extype", "月考"));
            Assert.Contains(open.ToString(), s.Get("/Pages/InputScore.aspx"));
        }

        [Fact]
        public void SavingSkipsWithdrawnStudentsAndUnknownCodes()
        {
            Guid exid, clid, subid;
            ExamSetup s = Arrange("0", out exid, out clid, out subid, "a1", "a2");
            // a2 leaves the roster before the save.
            Assert.Equal("0", s.Post("action", "QuitExam", "exid", exid.ToString(), "stids", s.Stid("a2")));

            // The data names a1, the withdrawn a2 and the unknown code zz; the save still answers
            // "0".
            Assert.Equal("0", s.Post("action", "SaveScore", "exid", exid.ToString(), "clid", clid.ToString(), "subid", subid.ToString(),
                "data", s.Major + "a1|0|80$" + s.Major + "a2|0|70$" + s.Major + "zz|0|50"));

            Assert.Equal("80|0", Score(s, exid, "a1"));
            // Only a1's row is stored for the exam.
            Assert.Equal(1, Convert.ToInt32(web.Sql("select count(*) from [tab_exam.score] where exid='" + exid + "'")));
        }

        [Fact]
        public void ScoresByQuestionAreSummedAndAnAbsentStudentHasNone()
        {
            Guid exid, clid, subid;
            ExamSetup s = Arrange("1", out exid, out clid, out subid, "a1", "a2");
            string e = exid.ToString(), sub = subid.ToString();
            // Two questions with full scores 40 and 60, which together make the subject's 100, are
            // sent as '$'-separated records.
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/QuestionList.ashx", "action", "add",
                "data", e + "|" + sub + "|1|1|选择题|40|代数|函数|理解|0.8$" + e + "|" + sub + "|2|1|解答题|60|几何|圆|应用|0.6"));
            Assert.Contains("'学生a1', '', '', [['1', '1', '选择题', '40.00', ''],['2', '1', '解答题', '60.00', '']]]",
                s.Post("action", "GetScoreTable", "exid", e, "clid", clid.ToString(), "subid", sub));

            // With entry by question, scores are comma-separated in question order: a1 gets 30 and
            // 25.5, and a2 is absent with both left empty.
            Assert.Equal("0", s.Post("action", "SaveScore", "exid", e, "clid", clid.ToString(), "subid", sub, "data", s.Major + "a1|0|30,25.5$" + s.Major + "a2|1|,"));

            // The stored score is the sum 30 + 25.5 = 55.5.
            Assert.Equal("55.5|0", Score(s, exid, "a1"));
            Assert.Equal("|1", Score(s, exid, "a2"));
            // The question scores are kept as rows of their own, alongside the total.
            Assert.Equal(2, Convert.ToInt32(web.Sql("select count(*) from [tab_exam.question.score] where exid='" + e + "'")));

            // The template imported back with the 是否缺考 cells left empty stores a row for each student.
            HSSFWorkbook book = s.Download("action", "ExportScoreTemplate", "cacheid", "t", "exid", e, "clid", clid.ToString(), "subid", sub);
            // Rows 2 and 3 are the two students' rows; cell 2 is removed from each.
            foreach (int r in new[] { 2, 3 }) book.GetSheetAt(0).GetRow(r).RemoveCell(book.GetSheetAt(0).GetRow(r).GetCell(2));
            Assert.Equal("['done', '成功导入2条记录']", s.Upload(ExamSetup.Excel, "q.xls", ExamSetup.Bytes(book), "action", "ImportScore", "exid", e, "clid", clid.ToString(), "subid", sub));
            // After the import, a1's score is 0 and its absent flag is empty.
            Assert.Equal("0|", Score(s, exid, "a1"));
        }

        [Fact]
        public void AClassScoreWorkbookIsImportedAndAnXlsxRefused()
        {
            Guid exid, clid, subid;
            ExamSetup s = Arrange("0", out exid, out clid, out subid, "a1", "a2", "a3");
            // a3 withdraws before the template is downloaded, so the template leaves it out.
            Assert.Equal("0", s.Post("action", "QuitExam", "exid", exid.ToString(), "stids", s.Stid("a3")));
            // The exam goes in the exid|major|grade form that the entry page uses.
            string[] ids = { "exid", exid + "|" + s.Major + "|2026", "clid", clid.ToString(), "subid", subid.ToString() };
            Assert.Contains("下载录入模板", s.Get("/Pages/IframePages/ImportScore.aspx?exname=x&clname=x&subname=x&exid=" + exid + "&clid=" + clid + "&subid=" + subid));
            HSSFWorkbook book = s.Download("action", "ExportScoreTemplate", "cacheid", "t", ids[0], ids[1], ids[2], ids[3], ids[4], ids[5], "exname", "期中", "clname", "一班", "subname", "数学");

            // The template lists the two students taking part; the rows added for the withdrawn student and an unknown code are skipped.
            ISheet sheet = book.GetSheetAt(0);
            // Data rows 1 and 2 hold a1 and a2, so LastRowNum is 2.
            Assert.Equal(2, sheet.LastRowNum);
            // Rows 3 and 4 are added for the withdrawn a3 and the unknown zz, each with the name
            // 某.
            foreach (IRow row in new[] { sheet.GetRow(1), sheet.GetRow(2), sheet.CreateRow(3), sheet.CreateRow(4) })
            {
                if (row.RowNum > 2) row.CreateCell(0).SetCellValue(s.Major + (row.RowNum == 3 ? "a3" : "zz"));
                if (row.RowNum > 2) row.CreateCell(1).SetCellValue("某");
                // a2 is marked absent with 是 in column 3; every other row, a3 and zz included,
                // gets 88.5 in column 2.
                if (row.GetCell(0).StringCellValue.EndsWith("a2")) row.CreateCell(3).SetCellValue("是");
                else row.CreateCell(2).SetCellValue(88.5);
            }
            byte[] file = ExamSetup.Bytes(book);
            string[] import = { "action", "ImportScore", ids[0], ids[1], ids[2], ids[3], ids[4], ids[5] };

            // The same bytes named .xlsx are refused by their extension alone.
            Assert.Equal("['error', '扩展名只允许为xls的excel文件']", s.Upload(ExamSetup.Excel, "scores.xlsx", file, import));
            // Two records, a1 and a2; the a3 and zz rows are skipped.
            Assert.Equal("['done', '成功导入2条记录']", s.Upload(ExamSetup.Excel, "scores.xls", file, import));
            Assert.Equal("88.5|0", Score(s, exid, "a1"));
            Assert.Equal("|1", Score(s, exid, "a2"));
            // The withdrawn a3 gets no row at all.
            Assert.Equal("", Score(s, exid, "a3"));
        }

        [Fact]
        public void AGradeIsImportedByExamineeNumberAndAnUnknownNumberSkipped()
        {
            Guid exid, clid, subid;
            ExamSetup s = Arrange("0", out exid, out clid, out subid, "a1", "a2");
            // With no reference exam, capacity 30 and prefix N, both students land in room 01: a1
            // as N0101 and a2 as N0102, as the import below shows.
            Assert.Equal("0", s.Post("action", "GenerateExamineeNumber", "exid", exid.ToString(), "refexid", "", "subname", "", "roomcapacity", "30", "prefix", "N"));
            Assert.Contains("按考号", s.Get("/Pages/IframePages/ImportScoreByExamineeNumber.aspx?exname=x&subname=x&exid=" + exid + "&subid=" + subid));
            HSSFWorkbook book = s.Download("action", "ExportScoreByExamineeNumberTemplate", "cacheid", "t");
            ISheet sheet = book.GetSheetAt(0);
            // Row 1 holds the headings, examinee number first, and data rows start at row 2.
            Assert.Equal("考号", sheet.GetRow(1).GetCell(0).StringCellValue);
            // Each entry is an examinee number and an absent flag: 否 rows get the score 66 in
            // column 1, and 是 rows get no score.
            string[][] rows = { new[] { "N0101", "否" }, new[] { "N9999", "否" }, new[] { "N0102", "是" } };
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i + 2);
                row.CreateCell(0).SetCellValue(rows[i][0]);
                if (rows[i][1] == "否") row.CreateCell(1).SetCellValue(66);
                row.CreateCell(2).SetCellValue(rows[i][1]);
            }

            // Two records are imported, because N9999 matches no student and is skipped.
            Assert.Equal("['done', '成功导入2条记录']", s.Upload(ExamSetup.Excel, "byexamnum.xls", ExamSetup.Bytes(book),
                "action", "ImportScoreByExamineeNumber", "exid", exid.ToString(), "subid", subid.ToString()));
            Assert.Equal("66|0", Score(s, exid, "a1"));
            Assert.Equal("|1", Score(s, exid, "a2"));
        }
    }
}
