/*
 * Runs one instance of the blog for the whole "site" test collection: it copies web/ to a
 * temporary folder, points the copy's web.config at a database on the next port, starts start.sh
 * on that folder and port, and waits for the admin page to answer. Tests then reach the site
 * through Browser objects from NewBrowser or Admin, the database through Scalar and generated
 * files through ReadFile, all against the copy. Dispose stops the process and deletes the folder.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Ralnelia.Blog.Tests
{
    /// <summary>
    /// Starts the site as start.sh does, on a copy of web/ with a fresh database, and stops it.
    /// The copy keeps the tests from changing the tracked settings and themes.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public const string AdminName = "admin@example.com";
        public const string AdminPass = "t123456";
        /// <summary>
        /// Root is the checkout holding start.sh; WebRoot is the copied site that tests read and
        /// change.
        /// </summary>
        public readonly string Root, WebRoot, BaseUrl, ConnectionString;
        private readonly string work;
        private readonly Process process;

        public SiteFixture()
        {
            // Walks up from the test binaries' folder until start.sh is found; past the filesystem
            // root GetDirectoryName returns null and Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
            Root = dir;
            work = Path.Combine(Path.GetTempPath(), "ralnelia-test-" + Guid.NewGuid().ToString("N"));
            WebRoot = Path.Combine(work, "web");
            Directory.CreateDirectory(work);
            Run("cp", "-r \"" + Path.Combine(Root, "web") + "\" \"" + WebRoot + "\"");
            // Deleting the copied database file and generated home page leaves neither from an
            // earlier run.
            foreach (string f in new[] { "App_Data/Ralnelia.db", "index.html" }) System.IO.File.Delete(Path.Combine(WebRoot, f));
            // Site port falls in 20000–39999 and the database uses the next one up, e.g. site
            // 25000, database 25001.
            int port = 20000 + new Random().Next(20000);
            string config = System.IO.File.ReadAllText(Path.Combine(WebRoot, "web.config"));
            config = System.Text.RegularExpressions.Regex.Replace(config, @"127\.0\.0\.1,\d+", "127.0.0.1," + (port + 1));
            System.IO.File.WriteAllText(Path.Combine(WebRoot, "web.config"), config);
            ConnectionString = "Data Source=127.0.0.1," + (port + 1) + ";Initial Catalog=Ralnelia;User ID=sa;Password=x;Encrypt=false";
            BaseUrl = "http://127.0.0.1:" + port;
            // Runs from the checkout so start.sh finds its files; WEB, PORT and RUN point it at
            // the copy, the port and a run folder inside the work folder.
            ProcessStartInfo psi = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["WEB"] = WebRoot;
            psi.EnvironmentVariables["PORT"] = port.ToString();
            psi.EnvironmentVariables["RUN"] = Path.Combine(work, "run");
            psi.EnvironmentVariables["NOBUILD"] = "1";
            process = Process.Start(psi);
            using (HttpClient client = new HttpClient())
            {
                // Polls once a second, swallowing connection errors while the server starts, and
                // gives up after about two minutes.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        if (client.GetAsync(BaseUrl + "/admin/Default.aspx").Result.IsSuccessStatusCode) break;
                    }
                    catch (Exception) { }
                    if (i > 120) throw new Exception("the site did not start");
                    Thread.Sleep(1000);
                }
            }
            // Tests begin behind the licence check: a test saves a well-formed serial number.
            Browser b = NewBrowser();
            b.Submit("/admin/key.aspx", new Form { { "SN", TestSN } });
        }

        /// <summary>A serial number of the form key.aspx accepts; made for the tests only.</summary>
        public static readonly string TestSN = "TEST-" + new string('0', 66);

        public Browser NewBrowser() { return new Browser(BaseUrl); }

        /// <summary>A browser logged in as the seeded admin; Console holds main.aspx's URL.</summary>
        public Browser Admin()
        {
            Browser b = NewBrowser();
            // A successful login lands on main.aspx with an id; otherwise the Assert fails the
            // calling test.
            b.Submit("/admin/Default.aspx", new Form { { "UserName", AdminName }, { "UserPass", AdminPass } });
            Assert.Contains("/admin/main.aspx?id=", b.Url);
            return b;
        }

        public object Scalar(string sql, params SqlParameter[] parameters)
        {
            // Opens a new connection per call, closed by the using blocks even when the query
            // throws; inserts and deletes come back as null.
            using (SqlConnection c = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, c))
            {
                cmd.Parameters.AddRange(parameters);
                c.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Trimming the leading slash keeps Path.Combine from taking a site path such as
        /// /index.html as absolute.
        /// </summary>
        public string ReadFile(string path) { return System.IO.File.ReadAllText(Path.Combine(WebRoot, path.TrimStart('/'))); }

        private static void Run(string cmd, string args)
        {
            // Waits for the command, so the copy or deletion is complete before the next step.
            Process.Start(new ProcessStartInfo(cmd, args) { UseShellExecute = false }).WaitForExit();
        }

        public void Dispose()
        {
            // Sends SIGTERM, waits up to 20 seconds for the process, then deletes the work folder
            // with the copied site in it.
            Run("kill", "-TERM " + process.Id);
            process.WaitForExit(20000);
            Run("rm", "-rf \"" + work + "\"");
        }
    }

    /// <summary>
    /// Ties one shared SiteFixture to every class marked [Collection("site")]; xUnit builds it once
    /// and runs those classes one after another.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
