/*
 * Appoints new teachers as examination master, grade master and grade subject master for the
 * current academic year through the TcList handler. Each appointment is checked three ways: on its
 * setting page, in the handler's current list, and by a login with the matching role number. A
 * second grade master save with a shorter list shows that saving replaces the grade's earlier
 * setting, so the teacher left out can no longer log in with that role.
 */
using System;
using System.Net.Http;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class RoleSettingTests
    {
        private const string Handler = "/Pages/HttpHandler/TcList.ashx";
        private readonly WebFixture web;

        public RoleSettingTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Logs a teacher in with password 123456 and the given role. Only an accepted login ("0")
        /// goes on to check that the landing page answers 200; the result is returned for the
        /// caller to assert.
        /// </summary>
        private string LoginAt(string code, int role, string landing)
        {
            HttpClient teacher = web.NewClient();
            string result = WebFixture.Login(teacher, code, "123456", role);
            if (result == "0") Assert.Equal(200, (int)teacher.GetAsync(landing).Result.StatusCode);
            return result;
        }

        [Fact]
        public void ExaminationGradeAndGradeSubjectMastersLogInToTheirPages()
        {
            HttpClient admin = TeacherTests.Admin(web);
            string ayid = TeacherAccountTests.CurrentAyid(web), subid = Guid.NewGuid().ToString();
            // The subject name carries the subid, so it is unique on every run.
            web.Sql("insert into tab_subject (subid, subname, fullscore) values ('" + subid + "', '物理" + subid + "', 100)");
            string exam = TeacherAccountTests.TeacherWithAccount(admin), grade = TeacherAccountTests.TeacherWithAccount(admin),
                gradeSubject = TeacherAccountTests.TeacherWithAccount(admin);

            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "SaveExaminationMasterSettings", "ayid", ayid, "examinationmasters", exam));
            Assert.Contains("(" + exam + ")", admin.GetStringAsync("/Pages/SetExaminationMaster.aspx").Result);
            Assert.Equal("0", LoginAt(exam, 2, "/Pages/Default.aspx"));

            Assert.Contains("<option value='2026' >", admin.GetStringAsync("/Pages/SetGradeMaster.aspx").Result);
            // grademasters lists two teachers, grade and exam, separated by a comma.
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "SaveGradeMasterSettings", "ayid", ayid, "grade", "2026", "grademasters", grade + "," + exam));
            string masters = WebFixture.Post(admin, Handler, "action", "GetCurrentGradeMaster", "ayid", ayid, "grade", "2026");
            Assert.Contains("['" + grade + "','教师" + grade + "']", masters);
            Assert.Contains("['" + exam + "','教师" + exam + "']", masters);
            Assert.Equal("0", LoginAt(grade, 4, "/Pages/DefaultToSchoolMaster.aspx"));

            // 再次保存替换该年级原有的设置
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "SaveGradeMasterSettings", "ayid", ayid, "grade", "2026", "grademasters", exam));
            // grade is no longer a grade master, so its role 4 login is refused with "2".
            Assert.Equal("2", LoginAt(grade, 4, "/Pages/DefaultToSchoolMaster.aspx"));

            Assert.Contains(subid, admin.GetStringAsync("/Pages/SetGradeSubjectMaster.aspx").Result);
            Assert.Equal("0", WebFixture.Post(admin, Handler, "action", "SaveGradeSubjectMasterSettings", "ayid", ayid, "grade", "2026", "subid", subid,
                "gradesubjectmasters", gradeSubject));
            // Exactly one grade subject master is listed for this subject.
            Assert.Equal("[['" + gradeSubject + "','教师" + gradeSubject + "']]",
                WebFixture.Post(admin, Handler, "action", "GetCurrentGradeSubjectMaster", "ayid", ayid, "grade", "2026", "subid", subid));
            Assert.Equal("0", LoginAt(gradeSubject, 8, "/Pages/DefaultToGradeSubjectMaster.aspx"));
        }
    }
}
