/*
 * Exercises the teacher handler end to end through a logged-in admin session. Each test makes its
 * own teacher code from a new GUID, so rows left behind by one run or test do not clash with
 * another. Rows are added, read back, edited and deleted through form posts that the tests check
 * as raw response text, and some set-up and checks go straight to the database.
 */
using System;
using System.Net.Http;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Joining the "web" collection gives this class the single shared WebFixture server instead of
    /// starting one per class.
    /// </summary>
    [Collection("web")]
    public class TeacherTests
    {
        private readonly WebFixture web;

        public TeacherTests(WebFixture web)
        {
            this.web = web;
        }

        internal static HttpClient Admin(WebFixture web)
        {
            HttpClient client = web.NewClient();
            // The login handler answers "0" on success; role 128 is sent as it stands.
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            return client;
        }

        /// <summary>Adds a teacher as the TcList page does; returns the handler's code.</summary>
        internal static string AddTeacher(HttpClient client, string tccode, string tcname)
        {
            // Returns the raw response body, which is "0" for a new code and "1" for a duplicate,
            // as the tests below expect.
            return WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "add", "tccode", tccode, "tcname", tcname,
                "birthday", "1980-05-06", "edulevel", "本科", "status", "0", "seq", "3", "remark", "");
        }

        [Fact]
        public void TeacherIsAddedListedEditedAndDeleted()
        {
            HttpClient client = Admin(web);
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal("0", AddTeacher(client, code, "张老师"));

            string paged = WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "getpaged", "pageIndex", "1", "pageSize", "10",
                "tccode", code, "tcname", "", "edulevel", "");
            // Status "0" is listed back as '在岗', and the trailing "|1" follows the rows in the
            // paged reply.
            Assert.Contains("', '" + code + "', '张老师', '1980-05-06', '本科', '在岗', '3']]|1", paged);
            // The reply opens with "[['", three characters, so the 36-character GUID id starts at
            // index 3.
            string tcid = paged.Substring(3, 36);
            Assert.Contains("TcList.ashx", client.GetStringAsync("/Pages/TcList.aspx").Result);

            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "edit", "tcid", tcid, "tccode", code,
                "tcname", "O'Neil", "birthday", "", "edulevel", "硕士", "status", "1", "seq", "", "remark", "调出"));
            Assert.Equal("[['" + tcid + "', '" + code + "', 'O\\u0027Neil', '', '硕士', '离岗', '']]",
                WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "GetList", "tccode", code, "tcname", "", "edulevel", ""));

            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "Delete", "tcids", tcid));
            Assert.Equal("[]", WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "GetList", "tccode", code, "tcname", "", "edulevel", ""));
        }

        [Fact]
        public void DuplicateCodeIsRefusedAndATeachingTeacherIsNotDeleted()
        {
            HttpClient client = Admin(web);
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal("0", AddTeacher(client, code, "李老师"));
            Assert.Equal("1", AddTeacher(client, code, "另一位"));

            string tcid = Convert.ToString(web.Sql("select tcid from tab_teacher where tccode='" + code + "'"));
            // One new GUID fills ayid, clid and subid, which is enough to give the teacher a
            // teaching row.
            web.Sql(string.Format("insert into [tab_class.subject.teacher] (ayid, clid, subid, tcid) values ('{0}', '{0}', '{0}', '{1}')", Guid.NewGuid(), tcid));
            Assert.Equal("1", WebFixture.Post(client, "/Pages/HttpHandler/TcList.ashx", "action", "Delete", "tcids", tcid));
            // A count of 1 shows both that the duplicate add stored nothing and that the refused
            // delete kept the row.
            Assert.Equal(1, Convert.ToInt32(web.Sql("select count(*) from tab_teacher where tccode='" + code + "'")));
        }
    }
}
