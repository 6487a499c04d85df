/*
 * Arranges an exam straight in the database, runs the ScoreCalculate handler as administrator and
 * reads the figures it writes into the statistics tables. ArrangeExam returns its ids as [exid,
 * subid, class A, class B], the order the tests index them by. The tests cover one subject, a
 * recalculation after a score changes, an unknown subject, and a composite subject made of two
 * member subjects.
 */
using System;
using System.Net.Http;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class ScoreCalculateTests
    {
        private readonly WebFixture web;

        public ScoreCalculateTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// One exam subject (full score 100) over two classes: class A scores 90 and 60, class B 75,
        /// and one student of class B is absent.
        /// </summary>
        private Guid[] ArrangeExam()
        {
            Guid exid = Guid.NewGuid(), subid = Guid.NewGuid(), a = Guid.NewGuid(), b = Guid.NewGuid();
            // The exam is placed in the academic year marked current.
            string ay = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            // The subject's bands are 85, 75, 60, 40 and 0 out of 100; both classes are attached
            // directly, without going through a handler.
            web.Sql(string.Format(@"insert into tab_subject (subid, subname, fullscore) values ('{1}', '数学{1}', 100);
                insert into tab_exam (exid, exname, ayid, extype, grade, percentage, forbiddenstatus) values ('{0}', '期中{0}', '{2}', '期中考试', 2026, 100, 2);
                insert into [tab_exam.subject] (exid, subid, exname, subname, fullscore, excellent, good, normal, poor, bad)
                    values ('{0}', '{1}', '期中', '数学', 100, 85, 75, 60, 40, 0);
                insert into tab_class (clid, clname, year) values ('{3}', '一班{3}', 2026);
                insert into tab_class (clid, clname, year) values ('{4}', '二班{4}', 2026);
                insert into [tab_exam.class] (exid, clid) values ('{0}', '{3}');
                insert into [tab_exam.class] (exid, clid) values ('{0}', '{4}');", exid, subid, ay, a, b));
            AddStudent(exid, subid, a, "90", "0");
            AddStudent(exid, subid, a, "60", "0");
            AddStudent(exid, subid, b, "75", "0");
            // The absent student's score is inserted as SQL null, not as zero.
            AddStudent(exid, subid, b, "null", "1");
            return new[] { exid, subid, a, b };
        }

        /// <summary>
        /// The new stid also serves as the student code. score and absent go into the SQL unquoted,
        /// so "null" stores a null score.
        /// </summary>
        private void AddStudent(Guid exid, Guid subid, Guid clid, string score, string absent)
        {
            Guid stid = Guid.NewGuid();
            web.Sql(string.Format(@"insert into tab_student (stid, stcode, stname, clid, grade, status) values ('{0}', '{0}', '学生', '{1}', 2026, 0);
                insert into [tab_exam.student] (exid, clid, stid, status) values ('{2}', '{1}', '{0}', 0);
                insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent) values ('{2}', '{1}', '{3}', '{0}', {4}, {5});",
                stid, clid, exid, subid, score, absent));
        }

        private HttpClient Admin()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            return client;
        }

        [Fact]
        public void CalculatingASubjectFillsItsStatistics()
        {
            Guid[] ids = ArrangeExam();
            HttpClient client = Admin();

            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate",
                "exid", ids[0].ToString(), "subid", ids[1].ToString()));

            string where = string.Format("exid='{0}' and subid='{1}'", ids[0], ids[1]);
            Assert.Equal(75m, Convert.ToDecimal(web.Sql("select avgscore from [tab_exam.subject.class.basickpi] where clid='00000000-0000-0000-0000-000000000000' and " + where)));
            // Class A averages (90 + 60) / 2 = 75.
            Assert.Equal(75m, Convert.ToDecimal(web.Sql(string.Format("select avgscore from [tab_exam.subject.class.basickpi] where clid='{0}' and {1}", ids[2], where))));
            // Class B counts its one absent student.
            Assert.Equal(1, Convert.ToInt32(web.Sql(string.Format("select absentnum from [tab_exam.subject.class.basickpi] where clid='{0}' and {1}", ids[3], where))));
            // Three rows for four students, matching the three with a score.
            Assert.Equal(3, Convert.ToInt32(web.Sql("select count(*) from [tab_exam.score.extend] where " + where)));
            // Class B's 75 ranks second, behind 90 and ahead of 60.
            Assert.Equal(2, Convert.ToInt32(web.Sql("select graderank from [tab_exam.score.extend] e where " + where +
                " and (select score from [tab_exam.score] s where s.stid=e.stid)=75")));

            string info = WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "GetScoreCalculateInfoByExid", "exid", ids[0].ToString());
            // The info row ends with today's date, so this check assumes the calculation and the
            // assertion fall on the same day.
            Assert.Contains("'单科', '4', '4', '1', '" + DateTime.Now.ToString("yyyy-MM-dd"), info);
        }

        [Fact]
        public void RecalculatingReplacesTheFiguresAndAMissingSubjectFails()
        {
            Guid[] ids = ArrangeExam();
            HttpClient client = Admin();
            string[] calculate = { "action", "Calculate", "exid", ids[0].ToString(), "subid", ids[1].ToString() };
            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", calculate));
            // Class A's 60 becomes 100 between the two runs.
            web.Sql(string.Format("update [tab_exam.score] set score=100 where exid='{0}' and score=60", ids[0]));
            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", calculate));

            string where = string.Format("exid='{0}' and subid='{1}'", ids[0], ids[1]);
            // The count is still 3 after the second run, so recalculation replaces the rows
            // instead of adding to them.
            Assert.Equal(3, Convert.ToInt32(web.Sql("select count(*) from [tab_exam.score.extend] where " + where)));
            // Class A now averages (90 + 100) / 2 = 95.
            Assert.Equal(95m, Convert.ToDecimal(web.Sql(string.Format("select avgscore from [tab_exam.subject.class.basickpi] where clid='{0}' and {1}", ids[2], where))));

            // A subject id that is not in the exam makes Calculate answer something other than
            // "0".
            Assert.NotEqual("0", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate",
                "exid", ids[0].ToString(), "subid", Guid.NewGuid().ToString()));
        }

        [Fact]
        public void CalculatingACompositeSubjectTotalsItsMembers()
        {
            Guid[] ids = ArrangeExam();
            Guid english = Guid.NewGuid();
            // English copies every math score row, the absent one included. Both subjects are
            // joined under the composite 数英 with full score 200, so each composite score is twice
            // the math score.
            web.Sql(string.Format(@"insert into [tab_exam.subject] (exid, subid, exname, subname, fullscore) values ('{0}', '{1}', '期中', '英语', 100);
                insert into [tab_exam.score] (exid, clid, subid, stid, score, isabsent)
                    select exid, clid, '{1}', stid, score, isabsent from [tab_exam.score] where exid='{0}';
                insert into [tab_compositesubject] (exid, exname, subid, subname, compositesubname, fullscore, compositefullscore) values ('{0}', '期中', '{2}', '数学', '数英', 100, 200);
                insert into [tab_compositesubject] (exid, exname, subid, subname, compositesubname, fullscore, compositefullscore) values ('{0}', '期中', '{1}', '英语', '数英', 100, 200);",
                ids[0], english, ids[1]));
            HttpClient client = Admin();

            // The composite is picked by its name in subname.
            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "Calculate",
                "exid", ids[0].ToString(), "subid", Guid.Empty.ToString(), "subname", "数英"));

            // The highest composite is 90 + 90 = 180.
            Assert.Equal(180m, Convert.ToDecimal(web.Sql(string.Format("select max(score) from [tab_exam.compositescore] where exid='{0}' and subname='数英'", ids[0]))));
            // 150 is the mean of the composite scores 180, 120 and 150 of the three students who
            // sat the exam.
            Assert.Equal(150m, Convert.ToDecimal(web.Sql(string.Format("select avgscore from [tab_exam.compositesubject.class.basickpi] where exid='{0}' and subname='数英' and clid='00000000-0000-0000-0000-000000000000'", ids[0]))));
            Assert.Contains("'数英', '组合科目'", WebFixture.Post(client, "/Pages/HttpHandler/ScoreCalculate.ashx", "action", "GetScoreCalculateInfoByExid", "exid", ids[0].ToString()));
        }
    }
}
