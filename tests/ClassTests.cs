/*
 * Drives the class-management handlers and pages end to end with an administrator client and
 * checks the results through direct SQL on the shared "web" fixture. Each test creates its own
 * class type and a class named "班" plus six random hex characters, so classes from other tests and
 * runs cannot clash on name. A class is added through the handler, and its clid is then read back
 * from tab_class by name and year 2026. Edits, deletes and teacher assignments then use that clid,
 * and each is confirmed by the handler's return string and by the HTML of list pages or a teacher
 * login.
 */
using System;
using System.Net.Http;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class ClassTests
    {
        private const string Handler = "/Pages/HttpHandler/ClassList.ashx";
        private readonly WebFixture web;

        public ClassTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>Adds a class of grade 2026 as the ClassList page does; returns its clid.</summary>
        private string AddClass(HttpClient admin, string clname, string ctid)
        {
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "add", "clname", clname, "ctid", ctid, "year", "2026", "major", "理科", "seq", "1"));
            // The lookup by name and year 2026 finds a single row only because callers make each
            // name unique with a random suffix.
            return Convert.ToString(web.Sql("select clid from tab_class where clname='" + clname + "' and year=2026"));
        }

        private string ClassType()
        {
            // A fresh type GUID is inserted for each call, so every class added here refers to an
            // existing tab_classtype row.
            string ctid = Guid.NewGuid().ToString();
            web.Sql("insert into tab_classtype (ctid, ctname) values ('" + ctid + "', '实验班')");
            return ctid;
        }

        private string Edit(HttpClient admin, string clid, string clname, string ctid, string tcid)
        {
            // Year and seq stay as AddClass set them. Callers pass an empty tcid when no head
            // teacher is being assigned.
            return WebFixture.Post(admin, Handler, "action", "edit", "clid", clid, "clname", clname, "ctid", ctid, "seq", "1", "year", "2026",
                "tcid", tcid, "ayid", TeacherAccountTests.CurrentAyid(web));
        }

        [Fact]
        public void ClassIsAddedRenamedAndDeleted()
        {
            HttpClient admin = TeacherTests.Admin(web);
            // The name takes the first six hex characters of a new GUID, for example "班3f9a1c".
            string ctid = ClassType(), name = "班" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string clid = AddClass(admin, name, ctid);
            Assert.Contains(name, admin.GetStringAsync("/Pages/ClassList.aspx?grade=2026").Result);

            // Renaming appends "甲", and the grade 2026 list page must then show the new name.
            Assert.Equal("0", Edit(admin, clid, name + "甲", ctid, ""));
            Assert.Contains(name + "甲", admin.GetStringAsync("/Pages/ClassList.aspx?grade=2026").Result);

            // The action is "Delete" with a "clids" field. The count query afterwards proves the
            // row is gone, not just hidden from the page.
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "Delete", "clids", clid));
            Assert.Equal(0, Convert.ToInt32(web.Sql("select count(*) from tab_class where clid='" + clid + "'")));
        }

        [Fact]
        public void DuplicateNameInAGradeAndAClassWithStudentsAreRefused()
        {
            HttpClient admin = TeacherTests.Admin(web);
            string ctid = ClassType(), name = "班" + Guid.NewGuid().ToString("N").Substring(0, 6);
            AddClass(admin, name, ctid);
            string other = AddClass(admin, name + "乙", ctid);
            // Renaming the second class to the first class's name in the same grade is expected to
            // return "1".
            Assert.Equal("1", Edit(admin, other, name, ctid, ""));

            // A student row pointing at the class is inserted straight into the database, and
            // after that deleting the class must return "1".
            web.Sql("insert into tab_student (stcode, stname, clid, grade) values ('" + name + "', '学生', '" + other + "', 2026)");
            Assert.Equal("1", WebFixture.Post(admin, Handler, "action", "Delete", "clids", other));
        }

        [Fact]
        public void HeadTeacherIsAssignedAndLogsIn()
        {
            HttpClient admin = TeacherTests.Admin(web);
            string ctid = ClassType(), name = "班" + Guid.NewGuid().ToString("N").Substring(0, 6), code = TeacherAccountTests.TeacherWithAccount(admin);
            string clid = AddClass(admin, name, ctid);
            // The new class appears on the head-teacher list for cgrade G1 before any teacher is
            // assigned.
            Assert.Contains("data-clid=\"" + clid + "\"", admin.GetStringAsync("/Pages/HeadTcList.aspx?cgrade=G1").Result);

            string tcid = Convert.ToString(web.Sql("select tcid from tab_teacher where tccode='" + code + "'"));
            Assert.Equal("0", Edit(admin, clid, name, ctid, tcid));
            Assert.Contains("data-tcid=\"" + tcid + "\"", admin.GetStringAsync("/Pages/HeadTcList.aspx?cgrade=G1").Result);

            HttpClient teacher = web.NewClient();
            // After the edit, a login with the teacher's code, password "123456" and value 16
            // returns "0", and the head-teacher start page answers 200.
            Assert.Equal("0", WebFixture.Login(teacher, code, "123456", 16));
            Assert.Equal(200, (int)teacher.GetAsync("/Pages/DefaultToHeadTeacher.aspx").Result.StatusCode);
        }

        [Fact]
        public void SubjectTeacherIsAssignedLogsInAndIsRemoved()
        {
            HttpClient admin = TeacherTests.Admin(web);
            string ayid = TeacherAccountTests.CurrentAyid(web), subid = Guid.NewGuid().ToString(), code = TeacherAccountTests.TeacherWithAccount(admin);
            web.Sql("insert into tab_subject (subid, subname, fullscore) values ('" + subid + "', '化学', 100)");
            string clid = AddClass(admin, "班" + Guid.NewGuid().ToString("N").Substring(0, 6), ClassType());
            string tcid = Convert.ToString(web.Sql("select tcid from tab_teacher where tccode='" + code + "'"));
            // Before any subject assignment, a login with value 32 returns "2". It returns "2"
            // again after the assignment is removed.
            Assert.Equal("2", WebFixture.Login(web.NewClient(), code, "123456", 32));

            // The data field joins ayid, clid, subid and tcid with '|'.
            Assert.Equal("0", WebFixture.Post(admin, "/Pages/HttpHandler/CstList.ashx", "action", "add", "data", ayid + "|" + clid + "|" + subid + "|" + tcid));
            string page = admin.GetStringAsync("/Pages/CstList.aspx?ayid=" + ayid + "&clid=" + clid).Result;
            Assert.Contains("化学", page);
            // The assignment page shows the subject name and the teacher code in parentheses.
            Assert.Contains("(" + code + ")", page);
            HttpClient teacher = web.NewClient();
            Assert.Equal("0", WebFixture.Login(teacher, code, "123456", 32));
            Assert.Equal(200, (int)teacher.GetAsync("/Pages/DefaultToTeacher.aspx").Result.StatusCode);
            Assert.Contains("data-clid=\"" + clid + "\"", teacher.GetStringAsync("/Pages/HeadTcList.aspx?cgrade=G1").Result);

            // This class has exactly one assignment row, so the lookup by clid gives the cstid to
            // delete.
            string cstid = Convert.ToString(web.Sql("select cstid from [tab_class.subject.teacher] where clid='" + clid + "'"));
            Assert.Equal("0", WebFixture.Post(admin, "/Pages/HttpHandler/CstList.ashx", "action", "delete", "data", cstid));
            Assert.Equal("2", WebFixture.Login(web.NewClient(), code, "123456", 32));
        }
    }
}
