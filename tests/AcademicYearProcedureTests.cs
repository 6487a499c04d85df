/*
 * Drives the academic-year handler over HTTP as admin, seeding rows straight into the database
 * with web.Sql and checking them there afterwards. The first test adds a year, gives it a teacher
 * assignment and a school-master row, and upgrades from it, expecting both rows under the current
 * year. It then deletes the year and expects the year and its assignments gone. The second test
 * expects a delete to be refused while an exam still refers to the year.
 */
using System;
using System.Net.Http;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class AcademicYearProcedureTests
    {
        private readonly WebFixture web;

        public AcademicYearProcedureTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void UpgradeCopiesTheReferenceYearAndDeleteRemovesAYearWithItsSettings()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            // Random.Next(3000, 9000) gives 3000 to 8999. This makes a clash with a year left by
            // an earlier run unlikely, so the select by ayyear finds this test's row.
            int year = new Random().Next(3000, 9000);
            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/AyList.ashx", "action", "add",
                "ayyear", year.ToString(), "ayname", year + "学年", "ayterm", "上学期", "isupgrade", "0"));
            string reference = Convert.ToString(web.Sql("select ayid from tab_academicyear where ayyear=" + year));
            string teacher = Guid.NewGuid().ToString();
            // Both inserts run as one batch; {1} fills clid and subid with the same new GUID.
            web.Sql(string.Format(@"insert into [tab_class.subject.teacher] (ayid, clid, subid, tcid) values ('{0}', '{1}', '{1}', '{2}');
                insert into tab_usersinschoolmaster (usercode, ayid) values ('{2}', '{0}')", reference, Guid.NewGuid(), teacher));

            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/AyList.ashx", "action", "Upgrade", "referenceayid", reference));
            // The subquery text is spliced into later queries, so they compare against whichever
            // year is current after the upgrade.
            string current = "(select ayid from tab_academicyear where iscurrent=1)";
            Assert.Equal(1, Convert.ToInt32(web.Sql(string.Format("select count(*) from [tab_class.subject.teacher] where tcid='{0}' and ayid={1}", teacher, current))));
            Assert.Equal(1, Convert.ToInt32(web.Sql(string.Format("select count(*) from tab_usersinschoolmaster where usercode='{0}' and ayid={1}", teacher, current))));

            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/AyList.ashx", "action", "Delete", "ayids", reference));
            Assert.Equal(0, Convert.ToInt32(web.Sql(string.Format("select count(*) from tab_academicyear where ayid='{0}'", reference))));
            Assert.Equal(0, Convert.ToInt32(web.Sql(string.Format("select count(*) from [tab_class.subject.teacher] where ayid='{0}'", reference))));
            // Counted over every year: exactly one school-master row for the teacher remains after
            // the reference year is deleted.
            Assert.Equal(1, Convert.ToInt32(web.Sql(string.Format("select count(*) from tab_usersinschoolmaster where usercode='{0}'", teacher))));
        }

        [Fact]
        public void AYearWithExamsIsNotDeleted()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            int year = new Random().Next(3000, 9000);
            WebFixture.Post(client, "/Pages/HttpHandler/AyList.ashx", "action", "add", "ayyear", year.ToString(), "ayname", "x", "ayterm", "下学期", "isupgrade", "0");
            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where ayyear=" + year));
            web.Sql(string.Format("insert into tab_exam (exname, ayid, extype) values ('期末', '{0}', '期末考试')", ayid));

            // The handler answers "1" instead of "0", and the year row stays.
            Assert.Equal("1", WebFixture.Post(client, "/Pages/HttpHandler/AyList.ashx", "action", "Delete", "ayids", ayid));
            Assert.Equal(1, Convert.ToInt32(web.Sql(string.Format("select count(*) from tab_academicyear where ayid='{0}'", ayid))));
        }
    }
}
