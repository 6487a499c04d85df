/*
 * Runs the program under test through start.sh for the whole test collection and gives tests
 * helpers to reach it. The constructor copies the web root into a new temp folder and points its
 * Web.config at a freshly chosen SQL port. It passes all ports and paths to start.sh as
 * environment variables, and Dispose runs the same script with "stop". Tests then make
 * cookie-keeping clients, post forms, log in, and read or change the database directly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the program as start.sh does, on ports of its own, from a copy of the web root that
    /// points at a fresh database.
    /// </summary>
    public class WebFixture : IDisposable
    {
        /// <summary>
        /// Four levels up from the test output folder; start.sh and 004_ExameAnalysis/src are
        /// looked up from here.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        private readonly Dictionary<string, string> env = new Dictionary<string, string>();
        public readonly string Url;
        public readonly string ConnectionString;
        public readonly string WebRoot;

        public WebFixture()
        {
            string dir = Path.Combine(Path.GetTempPath(), "exameanalysis-" + Guid.NewGuid().ToString("N"));
            WebRoot = Path.Combine(dir, "web");
            Copy(Path.Combine(Root, "004_ExameAnalysis/src"), WebRoot);
            int sqlPort = FreePort(), webPort = FreePort();
            string config = Path.Combine(WebRoot, "Web.config");
            // Only the copy is rewritten, so the source Web.config keeps port 14330.
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1,14330", "127.0.0.1," + sqlPort));
            env["SKIP_BUILD"] = "1";
            env["RUN_DIR"] = Path.Combine(dir, "run");
            env["WEB_ROOT"] = WebRoot;
            env["SQL_PORT"] = sqlPort.ToString();
            env["WEB_PORT"] = webPort.ToString();
            env["FCGI_PORT"] = FreePort().ToString();
            Url = "http://127.0.0.1:" + webPort;
            ConnectionString = "Data Source=127.0.0.1," + sqlPort + ";Initial Catalog=ExamAnalysis;User ID=sa;Password=ExamAnalysis";
            // A nonzero exit from start.sh throws here, which fails construction of the fixture.
            Run("");
        }

        public void Dispose()
        {
            Run("stop");
        }

        /// <summary>A browser of its own: a cookie jar that keeps the session.</summary>
        public HttpClient NewClient()
        {
            // Redirects are returned as they are rather than followed, and the cookie container
            // carries the session cookie between requests.
            HttpClientHandler handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false };
            return new HttpClient(handler) { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(3) };
        }

        /// <summary>Data a test arranges directly in the database; returns the first column of the first row.</summary>
        public object Sql(string sql)
        {
            // Each call opens its own connection, and ExecuteScalar gives null when there is no
            // row.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }

        public static string Post(HttpClient client, string path, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Fields are read as name and value pairs: an odd count throws on the last name, and a
            // repeated name keeps the later value.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            return client.PostAsync(path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Logs in as the login page does, with the first academic year it offers.</summary>
        public static string Login(HttpClient client, string userid, string password, int role)
        {
            string page = client.GetStringAsync("/Login.aspx").Result;
            // If the page offers no option, the group is empty and an empty ayid is posted.
            string ayid = Regex.Match(page, "<select id=\"ayid\">\\s*<option value=\"([^\"]+)\"").Groups[1].Value;
            return Post(client, "/Pages/HttpHandler/Login.ashx", "userid", userid, "password", password, "role", role.ToString(), "ayid", ayid);
        }

        private void Run(string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh") + " " + args) { UseShellExecute = false };
            // These values are laid over the inherited environment, so start.sh sees the test
            // ports and paths.
            foreach (KeyValuePair<string, string> pair in env) psi.EnvironmentVariables[pair.Key] = pair.Value;
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("start.sh " + args + " exited with " + p.ExitCode);
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS pick a free port, which is read back and then
            // released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Copy(string from, string to)
        {
            foreach (string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(d.Replace(from, to));
            // Makes sure the target exists even when the source has no subfolders, before the
            // files are copied in.
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(f, f.Replace(from, to));
        }
    }

    /// <summary>
    /// One WebFixture instance is created for every class marked [Collection("web")] and disposed
    /// after the last of them finishes.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebFixture> { }
}
