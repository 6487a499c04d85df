/*
 * Drives the settings pages over HTTP as the administrator: academic years, class types, subjects,
 * notices, school type, registration and the Util page. The static Settings class gives each test
 * a logged-in client and a WebForms postback helper. The tests post to handlers and read their
 * numeric replies, where "0" is success and other digits are distinct refusals, then check the
 * database through WebFixture.Sql. Tests that change shared state, such as the current academic
 * year or the school type, restore it in finally blocks, because every class in the "web"
 * collection uses the same running application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>Settings pages: academic years, class types, subjects, notices, setup, registration, Util.</summary>
    internal static class Settings
    {
        /// <summary>
        /// Logs in with role 128 and asserts the reply "0"; each call returns a new client.
        /// </summary>
        public static HttpClient Admin(WebFixture web)
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            return client;
        }

        /// <summary>A WebForms postback: the page's hidden fields plus the given ones.</summary>
        public static string PostBack(HttpClient client, string path, params string[] fields)
        {
            // Fetches the page first so the hidden state fields are current. The post then sends
            // the given fields first and every hidden input whose name starts with two underscores
            // after them.
            string page = client.GetStringAsync(path).Result;
            List<string> all = new List<string>(fields);
            // The pattern needs the attributes in the order type, name, id, value, with double
            // quotes; a hidden field written any other way is not sent.
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
            {
                all.Add(m.Groups[1].Value);
                all.Add(m.Groups[2].Value);
            }
            return WebFixture.Post(client, path, all.ToArray());
        }
    }

    [Collection("web")]
    public class AcademicYearTests
    {
        private const string Url = "/Pages/HttpHandler/AyList.ashx";
        private readonly WebFixture web;

        public AcademicYearTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void AddedYearIsListedRenamedAndMadeCurrentAndTheShownYearFollows()
        {
            HttpClient client = Settings.Admin(web);
            // A random year far from real ones keeps the added year new; adding the same year and
            // term again answers "1".
            int year = new Random().Next(3000, 9000);
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "add", "ayyear", year.ToString(), "ayname", year + "学年", "ayterm", "上学期", "isupgrade", "1"));
            Assert.Equal("1", WebFixture.Post(client, Url, "action", "add", "ayyear", year.ToString(), "ayname", "x", "ayterm", "上学期", "isupgrade", "0"));
            Assert.Contains(">" + year + "学年上学期</option>", client.GetStringAsync("/Pages/AyList.aspx").Result);

            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where ayyear=" + year));
            string current = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            string currentName = Convert.ToString(web.Sql("select ayname from tab_academicyear where iscurrent=1"));
            // Before the edit the new year is not current, so the AmysqlTag page does not show it.
            Assert.DoesNotContain(year + "学年", client.GetStringAsync("/Pages/AmysqlTag.aspx").Result);
            try
            {
                // Making the year current renames it and moves the shown year; getpaged reports
                // its current flag as '1'.
                Assert.Equal("0", WebFixture.Post(client, Url, "action", "edit", "ayid", ayid, "ayname", year + "学年（改）", "iscurrent", "1"));
                Assert.Contains(year + "学年（改） 上学期", client.GetStringAsync("/Pages/AmysqlTag.aspx").Result);
                Assert.Contains("'" + year + "学年（改）', '上学期', '1']", WebFixture.Post(client, Url, "action", "getpaged", "pageIndex", "1", "pageSize", "100"));
                // With no year current, the head teacher page still opens (the edit empties the cached year).
                Assert.Equal("0", WebFixture.Post(client, Url, "action", "edit", "ayid", ayid, "ayname", year + "学年（改）", "iscurrent", "1"));
                // Clears the current flag on every year directly in the database, so the head
                // teacher page opens with no current year.
                web.Sql("update tab_academicyear set iscurrent=0");
                Assert.Equal(200, (int)client.GetAsync("/Pages/HeadTcList.aspx?cgrade=G1").Result.StatusCode);
            }
            finally
            {
                // Restores the previous current year and its name through the handler.
                WebFixture.Post(client, Url, "action", "edit", "ayid", current, "ayname", currentName, "iscurrent", "1");
            }
            // Once the added year is no longer current, deleting it succeeds.
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "Delete", "ayids", ayid));
        }

        [Fact]
        public void UpgradeFromTheCurrentYearIsRefused()
        {
            HttpClient client = Settings.Admin(web);
            string current = Convert.ToString(web.Sql("select ayid from tab_academicyear where iscurrent=1"));
            // Upgrading with the current year as the reference answers "2".
            Assert.Equal("2", WebFixture.Post(client, Url, "action", "Upgrade", "referenceayid", current));

            // With no year current, upgrade says so (1) and deleting a year still works.
            int year = new Random().Next(3000, 9000);
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "add", "ayyear", year.ToString(), "ayname", "x", "ayterm", "上学期", "isupgrade", "0"));
            string ayid = Convert.ToString(web.Sql("select ayid from tab_academicyear where ayyear=" + year));
            // Clears the current flag directly in the database; the finally block sets it back by
            // ayid.
            web.Sql("update tab_academicyear set iscurrent=0");
            try
            {
                Assert.Equal("1", WebFixture.Post(client, Url, "action", "Upgrade", "referenceayid", ayid));
                Assert.Equal("0", WebFixture.Post(client, Url, "action", "Delete", "ayids", ayid));
            }
            finally
            {
                web.Sql("update tab_academicyear set iscurrent=1 where ayid='" + current + "'");
            }
        }
    }

    [Collection("web")]
    public class ClassTypeTests
    {
        private const string Url = "/Pages/HttpHandler/CtList.ashx";
        private readonly WebFixture web;

        public ClassTypeTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void ClassTypeIsAddedRenamedAndDeleted()
        {
            HttpClient client = Settings.Admin(web);
            string name = "类型" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // A second add with the same name is refused with "1".
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "add", "ctname", name));
            Assert.Equal("1", WebFixture.Post(client, Url, "action", "add", "ctname", name));
            string ctid = Convert.ToString(web.Sql("select ctid from tab_classtype where ctname='" + name + "'"));

            Assert.Equal("0", WebFixture.Post(client, Url, "action", "edit", "ctid", ctid, "ctname", name + "班"));
            // getpaged rows are quoted arrays of id and name.
            Assert.Contains("['" + ctid + "', '" + name + "班']", WebFixture.Post(client, Url, "action", "getpaged", "pageIndex", "1", "pageSize", "100"));
            Assert.Contains("CtList.ashx", client.GetStringAsync("/Pages/CtList.aspx").Result);

            Assert.Equal("0", WebFixture.Post(client, Url, "action", "Delete", "ctids", ctid));
            Assert.Equal(0, Convert.ToInt32(web.Sql("select count(*) from tab_classtype where ctid='" + ctid + "'")));
        }

        [Fact]
        public void ClassTypeInUseIsNotDeleted()
        {
            HttpClient client = Settings.Admin(web);
            string name = "类型" + Guid.NewGuid().ToString("N").Substring(0, 6);
            WebFixture.Post(client, Url, "action", "add", "ctname", name);
            string ctid = Convert.ToString(web.Sql("select ctid from tab_classtype where ctname='" + name + "'"));
            // A class using the type makes the delete answer "1" and keep the row.
            web.Sql("insert into tab_class (clname, ctid, year) values ('" + name + "一班', '" + ctid + "', 2026)");

            Assert.Equal("1", WebFixture.Post(client, Url, "action", "Delete", "ctids", ctid));
            Assert.Equal(1, Convert.ToInt32(web.Sql("select count(*) from tab_classtype where ctid='" + ctid + "'")));
        }
    }

    [Collection("web")]
    public class SubjectTests
    {
        private const string Url = "/Pages/HttpHandler/SubList.ashx";
        private readonly WebFixture web;

        public SubjectTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Adds a subject with full score 150 and reads its subid back by name, so the name must be
        /// unique for the lookup to find it.
        /// </summary>
        private string Add(HttpClient client, string name)
        {
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "add", "subname", name, "fullscore", "150"));
            return Convert.ToString(web.Sql("select subid from tab_subject where subname='" + name + "'"));
        }

        [Fact]
        public void SubjectIsAddedEditedAndDeleted()
        {
            HttpClient client = Settings.Admin(web);
            string name = "学科" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string subid = Add(client, name);
            // A duplicate name is refused even with a different full score.
            Assert.Equal("1", WebFixture.Post(client, Url, "action", "add", "subname", name, "fullscore", "100"));

            Assert.Equal("0", WebFixture.Post(client, Url, "action", "edit", "subid", subid, "subname", name + "A", "fullscore", "120"));
            string paged = WebFixture.Post(client, Url, "action", "getpaged", "pageIndex", "1", "pageSize", "100");
            // The full score comes back with two decimals, as 120.00.
            Assert.Contains("['" + subid + "', '" + name + "A', '120.00']", paged);
            // After the row array, the paged reply ends with '|' and a number.
            Assert.Matches("\\]\\|\\d+$", paged);
            Assert.Contains("SubList.ashx", client.GetStringAsync("/Pages/SubList.aspx").Result);

            Assert.Equal("0", WebFixture.Post(client, Url, "action", "Delete", "subids", subid));
            Assert.Equal(0, Convert.ToInt32(web.Sql("select count(*) from tab_subject where subid='" + subid + "'")));
        }

        [Fact]
        public void SubjectOfAnExamOrOfAClassTeacherIsNotDeleted()
        {
            HttpClient client = Settings.Admin(web);
            string subid = Add(client, "学科" + Guid.NewGuid().ToString("N").Substring(0, 6));
            string other = Guid.NewGuid().ToString();
            // A [tab_exam.subject] row that refers to the subject makes the delete answer "1".
            web.Sql("insert into [tab_exam.subject] (exid, subid) values ('" + other + "', '" + subid + "')");
            Assert.Equal("1", WebFixture.Post(client, Url, "action", "Delete", "subids", subid));

            web.Sql("delete from [tab_exam.subject] where exid='" + other + "'");
            // A [tab_class.subject.teacher] row makes the delete answer "2", so the two kinds of
            // reference get different replies.
            web.Sql("insert into [tab_class.subject.teacher] (ayid, clid, subid) values ('" + other + "', '" + other + "', '" + subid + "')");
            Assert.Equal("2", WebFixture.Post(client, Url, "action", "Delete", "subids", subid));
            Assert.Equal(1, Convert.ToInt32(web.Sql("select count(*) from tab_subject where subid='" + subid + "'")));
            // Removes the reference row; the subject itself stays in tab_subject.
            web.Sql("delete from [tab_class.subject.teacher] where ayid='" + other + "'");
        }
    }

    [Collection("web")]
    public class NoticeTests
    {
        private const string Url = "/Pages/HttpHandler/NoticeList.ashx";
        private readonly WebFixture web;

        public NoticeTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void PostedNoticeIsShownOnTheLandingListUntilDeleted()
        {
            HttpClient client = Settings.Admin(web);
            string title = "通知" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The paged list shows the title and the remark as adjacent quoted fields.
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "Add", "title", title, "remark", "周五考试"));
            Assert.Contains("', '" + title + "', '周五考试', '", WebFixture.Post(client, Url, "action", "GetPagedNoticeList", "pageIndex", "1", "pageSize", "100"));
            Assert.Contains(title, client.GetStringAsync("/Pages/NoticeList.aspx").Result);

            string noticeid = Convert.ToString(web.Sql("select noticeid from tab_notice where title='" + title + "'"));
            // After deletion the title no longer appears on NoticeAdd.aspx.
            Assert.Equal("0", WebFixture.Post(client, Url, "action", "Delete", "noticeids", noticeid));
            Assert.DoesNotContain(title, client.GetStringAsync("/Pages/NoticeAdd.aspx").Result);
        }
    }

    [Collection("web")]
    public class SetupTests
    {
        private readonly WebFixture web;

        public SetupTests(WebFixture web)
        {
            this.web = web;
        }

        /// <summary>Setting the type restarts the application; waits until the new one shows the grades.</summary>
        private void SetSchoolType(string strategy, string grades)
        {
            Assert.Equal("0", WebFixture.Post(Settings.Admin(web), "/Pages/HttpHandler/Setup.ashx", "action", "SetSchoolType", "strategy", strategy));
            // Polls once a second for up to two minutes, logging in with a new client on each
            // attempt.
            for (DateTime end = DateTime.Now.AddMinutes(2); ; Thread.Sleep(1000))
            {
                try
                {
                    if (Settings.Admin(web).GetStringAsync("/Setup.aspx").Result.Contains("年级：" + grades)) return;
                }
                catch (Exception) when (DateTime.Now < end) { }
                // Reached when the page loaded without the grades: it fails once the deadline has
                // passed, otherwise the loop sleeps and tries again.
                Assert.True(DateTime.Now < end, "the grades of " + strategy + " were not shown");
            }
        }

        [Fact]
        public void ChosenSchoolTypeGivesTheGradeList()
        {
            // The default is the three-year senior school grade list.
            Assert.Contains("年级：高中一年级 高中二年级 高中三年级", Settings.Admin(web).GetStringAsync("/Setup.aspx").Result);
            try
            {
                SetSchoolType("BLL.Grade4JuniorSchool3Year", "七年级 八年级 九年级");
                // The chosen strategy's type name is written to Web.AppSettings.config under the
                // web root.
                Assert.Contains("\"BLL.Grade4JuniorSchool3Year\"", File.ReadAllText(Path.Combine(web.WebRoot, "Config/Web.AppSettings.config")));
            }
            finally
            {
                // Switches back to senior school whatever happened, so other tests see the default
                // grades.
                SetSchoolType("BLL.Grade4SeniorSchool3Year", "高中一年级 高中二年级 高中三年级");
            }
        }
    }

    [Collection("web")]
    public class RegistrationTests
    {
        private readonly WebFixture web;

        public RegistrationTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void WrongRegistrationCodeIsRefused()
        {
            HttpClient client = Settings.Admin(web);
            // The page shows a 24-character uppercase hex machine number in TxtMNum.
            Assert.Matches("value=\"[0-9A-F]{24}\"[^>]*name=\"TxtMNum\"", client.GetStringAsync("/RegisterSoft.aspx").Result);
            // Naming BtnRegister in the postback triggers its click with the wrong code.
            string page = Settings.PostBack(client, "/RegisterSoft.aspx", "TxtRNum", "0123456789", "BtnRegister", "注册");
            Assert.Contains("注册失败", page);
            // Web.Registrator.config still holds an empty value after the refused registration.
            Assert.Contains("value=\"\"", File.ReadAllText(Path.Combine(web.WebRoot, "Config/Web.Registrator.config")));
        }
    }

    [Collection("web")]
    public class UtilTests
    {
        private readonly WebFixture web;

        public UtilTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void UtilReportsASectionThatDoesNotExist()
        {
            // Naming BtnEncrypt in the postback triggers encryption of a section that does not
            // exist, and the page reports that.
            string page = Settings.PostBack(Settings.Admin(web), "/Util.aspx", "TxtSectionName", "noSuchSection", "BtnEncrypt", "加密");
            Assert.Contains("不存在此配置节", page);
        }
    }
}
