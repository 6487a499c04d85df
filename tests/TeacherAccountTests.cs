/*
 * Checks teacher accounts through the teachers' handler: a teacher is added and given an account,
 * then login results are compared before and after school-master assignment, locking, a direct
 * password change and a reset. TeacherWithAccount and CurrentAyid are shared with the other
 * teacher tests; admin login and teacher creation come from TeacherTests.
 */
using System;
using System.Net.Http;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class TeacherAccountTests
    {
        private const string Handler = "/Pages/HttpHandler/TcList.ashx";
        private readonly WebFixture web;

        public TeacherAccountTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>A new teacher with an account generated as the AssignTeacherAccount page does; returns the teacher code.</summary>
        internal static string TeacherWithAccount(HttpClient admin)
        {
            // "A" plus 8 hex digits of a new GUID gives a 9-character code with only letters and
            // digits.
            string code = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal("0", TeacherTests.AddTeacher(admin, code, "教师" + code));
            // With an empty preaccount the account name is the teacher code itself, which is what
            // the logins below use.
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "GenerateTeacherAccount", "generatetype", "1", "preaccount", "", "tccodes", code));
            return code;
        }

        internal static string CurrentAyid(WebFixture web)
        {
            return Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
        }

        [Fact]
        public void GeneratedAccountOfASchoolMasterLogsInWithTheDefaultPassword()
        {
            HttpClient admin = TeacherTests.Admin(web);
            string code = TeacherWithAccount(admin);
            // Filtering by this teacher's code must give exactly one row, ending in "]]|1".
            Assert.Contains("', '" + code + "', '教师" + code + "', '已分配', '未锁定', '" + DateTime.Now.ToString("yyyy-MM-dd") + "', '']]|1",
                WebFixture.Post(admin, Handler, "action", "GetPagedAccount", "pageIndex", "1", "pageSize", "10", "assignStatus", "1", "lockStatus", "1",
                    "tccode", code, "tcname", "", "edulevel", ""));
            Assert.Contains("TcList.ashx", admin.GetStringAsync("/Pages/AssignTeacherAccount.aspx").Result);

            // The new account alone cannot log in here; it returns "2" until the teacher is saved
            // as a school master for the current year below.
            Assert.Equal("2", WebFixture.Login(web.NewClient(), code, "123456", 1));
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "SaveSchoolMasterSettings", "ayid", CurrentAyid(web), "schoolmasters", code));
            Assert.Contains("(" + code + ")教师" + code, admin.GetStringAsync("/Pages/SetSchoolMaster.aspx").Result);

            HttpClient teacher = web.NewClient();
            Assert.Equal("0", WebFixture.Login(teacher, code, "123456", 1));
            Assert.Equal(200, (int)teacher.GetAsync("/Pages/DefaultToSchoolMaster.aspx").Result.StatusCode);
        }

        [Fact]
        public void LockedAccountIsRefusedUntilUnlockedAndResetRestoresTheDefaultPassword()
        {
            HttpClient admin = TeacherTests.Admin(web);
            string code = TeacherWithAccount(admin);
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "SaveSchoolMasterSettings", "ayid", CurrentAyid(web), "schoolmasters", code));

            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "LockAccount", "tccodes", code));
            Assert.Equal("1", WebFixture.Login(web.NewClient(), code, "123456", 1));
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "UnLockAccount", "tccodes", code));

            // Overwriting the stored password directly makes the default password fail with "2",
            // so the later "0" can only come from ResetAccount.
            web.Sql("update tab_users set password='X' where usercode='" + code + "'");
            Assert.Equal("2", WebFixture.Login(web.NewClient(), code, "123456", 1));
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "ResetAccount", "tccodes", code));
            Assert.Equal("0", WebFixture.Login(web.NewClient(), code, "123456", 1));
        }
    }
}
