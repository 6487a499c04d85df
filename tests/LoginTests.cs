/*
 * Logs in on fresh clients through WebFixture and judges each session by the pages it reaches. An
 * accepted login answers "0" and reaches the landing page and menu; a refused one answers "2" and
 * is redirected to the login page. The password test changes the administrator's password and then
 * sets it back, because the other tests log in with admin/admin on the same site.
 */
using System.Net.Http;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class LoginTests
    {
        private readonly WebFixture web;

        public LoginTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void AdministratorLogsInAndReachesTheLandingPage()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));

            HttpResponseMessage home = client.GetAsync("/Pages/DetfaultToExaminationMaster.aspx").Result;
            Assert.Equal(200, (int)home.StatusCode);
            string menu = client.GetStringAsync("/Pages/AmysqlLeft.aspx").Result;
            // The menu must link the academic year list page.
            Assert.Contains("/Pages/AyList.aspx", menu);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndGivesNoSession()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("2", WebFixture.Login(client, "admin", "wrong", 128));

            HttpResponseMessage home = client.GetAsync("/Pages/DetfaultToExaminationMaster.aspx").Result;
            // Without a session the page answers with a redirect, and its Location header must be
            // /Login.aspx.
            Assert.Equal("/Login.aspx", home.Headers.Location.OriginalString);
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsIn()
        {
            HttpClient client = web.NewClient();
            Assert.Equal("0", WebFixture.Login(client, "admin", "admin", 128));
            // Differing new passwords are refused with "2"; the next change still succeeds with
            // sourcePassword admin, so the password was left as it was.
            Assert.Equal("2", WebFixture.Post(client, "/Pages/HttpHandler/Account.ashx", "action", "ChangePassword",
                "sourcePassword", "admin", "password1", "new1", "password2", "new2"));
            Assert.Equal("0", WebFixture.Post(client, "/Pages/HttpHandler/Account.ashx", "action", "ChangePassword",
                "sourcePassword", "admin", "password1", "secret", "password2", "secret"));

            // Fresh clients show the change: the old password is refused and the new one is
            // accepted.
            Assert.Equal("2", WebFixture.Login(web.NewClient(), "admin", "admin", 128));
            Assert.Equal("0", WebFixture.Login(web.NewClient(), "admin", "secret", 128));
            // Restores admin/admin for the other tests, on a new session logged in with the
            // changed password.
            Assert.Equal("0", WebFixture.Post(WithLogin("secret"), "/Pages/HttpHandler/Account.ashx", "action", "ChangePassword",
                "sourcePassword", "secret", "password1", "admin", "password2", "admin"));
        }

        /// <summary>
        /// The login result is not checked here; a failed login surfaces in the caller's assertion.
        /// </summary>
        private HttpClient WithLogin(string password)
        {
            HttpClient client = web.NewClient();
            WebFixture.Login(client, "admin", password, 128);
            return client;
        }
    }
}
