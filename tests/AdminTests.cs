/*
 * Tests the site's admin area end to end through the shared SiteFixture: each test drives a
 * Browser through login, console, user, config, label, theme and template pages, then checks the
 * returned HTML against the database rows or files behind it. Login posts the login form from a
 * fresh browser, and NewUser creates a user through the admin's UserAdd form. Both are built on
 * Uniq, so names from different tests and runs never collide in the shared database. Tests that
 * change the config file, the theme or a template keep the original text and restore it in a
 * finally block, so later tests see the site unchanged.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Ralnelia.Blog.Tests
{
    /// <summary>
    /// The "site" collection makes xUnit give every class in it the one SiteFixture and run those
    /// classes one after another, which matters because these tests rewrite shared files such as
    /// the site config.
    /// </summary>
    [Collection("site")]
    public class AdminTests
    {
        readonly SiteFixture site;
        public AdminTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Eight hex digits of a new GUID, e.g. "3f2a9c01", keep names made by different tests and
        /// runs apart.
        /// </summary>
        static string Uniq() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        static SqlParameter P(string name, object value) { return new SqlParameter(name, value); }
        /// <summary>
        /// Uppercase hex MD5 of the UTF-8 bytes, 32 characters once BitConverter's dashes are
        /// removed; the assertions compare it exactly with the stored UserPass, so the site must
        /// store that same form.
        /// </summary>
        static string Md5(string s) { using (var m = System.Security.Cryptography.MD5.Create()) return BitConverter.ToString(m.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", ""); }
        /// <summary>
        /// Takes everything after the first "id=" in the current URL, which after login is the
        /// console id; a URL without "id=" gives IndexOf -1 and so returns the URL from its third
        /// character.
        /// </summary>
        static string Id(Browser b) { return b.Url.Substring(b.Url.IndexOf("id=") + 3); }

        Browser Login(string name, string pass, out string body, bool remember = false)
        {
            Browser b = site.NewBrowser();
            // A fresh Browser for each call means no cookies from earlier logins carry over; the
            // returned body is the response to the form post.
            body = b.Submit("/admin/Default.aspx", new Form { { "UserName", name }, { "UserPass", pass }, { "CheckBox1", remember ? "on" : null } });
            return b;
        }

        string NewUser(string pass, string prefix = "u")
        {
            string n = Uniq(), name = prefix + n + "@example.com";
            // The user is added from the admin's session, so it gets whatever type UserAdd
            // assigns, which the duplicates test checks as 8.
            string body = site.Admin().Submit("/admin/System/UserAdd.aspx", new Form { { "UserName", name }, { "NickName", "nick" + n }, { "UserPass1", pass }, { "UserPass2", pass } });
            Assert.Contains("用户添加", body);
            return name;
        }

        int Count(string sql, params SqlParameter[] ps) { return Convert.ToInt32(site.Scalar(sql, ps)); }

        [Fact]
        public void Login_LandsOnConsoleWhoseMenuOpensEveryAdminPage()
        {
            string body;
            Browser b = Login(SiteFixture.AdminName, SiteFixture.AdminPass, out body);
            // A successful login ends on the console URL, carrying a 32-character lowercase hex
            // id.
            Assert.Matches(@"/admin/main\.aspx\?id=[0-9a-f]{32}$", b.Url);
            Assert.Contains("name=\"ifrm\"", body);
            Assert.Contains(SiteFixture.AdminName, body);
            Assert.Contains("href=\"sysQuit.aspx\"", body);
            Assert.Contains("/common/sysUrl.aspx?id=", body);
            Assert.Contains("<input type=\"text\" name=\"skey\"", body);
            // Each menu page must both be linked into the ifrm frame and open for the admin with a
            // form and no "security error"; the page name serves as the failure message, so a
            // failure names the page.
            string[] pages = { "System/EditPass", "System/UserAdd", "System/UserShow", "System/SysConfig", "System/LabelAdd", "System/LabelShow", "System/ThemeShow",
                "Post/PostAdd", "Post/PostShow", "Post/PageAdd", "Post/PageShow", "Post/CategoryAdd", "Post/CategoryShow", "Post/CommentShow", "Post/TagAdd", "Post/TagShow", "Post/ALinkAdd", "Post/ALinkShow", "Post/AttShow" };
            foreach (string p in pages)
            {
                Assert.Contains("href=\"" + p + ".aspx\" target=\"ifrm\"", body);
                string page = b.Get("/admin/" + p + ".aspx");
                Assert.True(b.Status == System.Net.HttpStatusCode.OK && page.Contains("<form") && !page.Contains("security error"), p);
            }
            // The HTML escapes & as &amp; inside hrefs, so the expected links carry &amp; too.
            foreach (string g in new[] { "create=all", "create=index", "create=category&amp;cid=0" })
                Assert.Contains("href=\"Post/generate.aspx?" + g + "&amp;furl=../sysHome.aspx\" target=\"ifrm\"", body);
            string home = b.Get("/admin/sysHome.aspx");
            Assert.Contains("已注册", home);
            // The home page must show the registered user count read straight from the database,
            // e.g. ">12<".
            Assert.Contains(">" + Count("select count(*) from [Ralnelia_Users]") + "<", home);
            // A browser with no login cookies gets the security error and none of the statistics.
            home = site.NewBrowser().Get("/admin/sysHome.aspx");
            Assert.Contains("security error", home);
            Assert.DoesNotContain("已注册", home);
            Browser f = site.NewBrowser(); // login cookies made by hand, with no login behind them
            // These cookies pair the admin's name with the real console id but an invented
            // session, so a known id alone must not grant access.
            f.Cookies.Add(new Uri(site.BaseUrl), new System.Net.Cookie("tUser", "tUserID=1&tUserName=" + SiteFixture.AdminName + "&tSessionID=x", "/"));
            f.Cookies.Add(new Uri(site.BaseUrl), new System.Net.Cookie("SecurityID", Id(b), "/"));
            Assert.Contains("security error", f.Get("/admin/System/UserShow.aspx"));

            // Every address the forms accept logs in, "+" and "'" too; what is no address is refused.
            foreach (string prefix in new[] { "li+", "o'" })
            {
                Browser u = Login(NewUser("p123456", prefix), "p123456", out body);
                Assert.Contains("name=\"ifrm\"", body);
                Assert.Contains("<form", u.Get("/admin/System/EditPass.aspx"));
                // sysOnlines answers the bare text "succeed" while the session is live.
                Assert.Equal("succeed", u.Get("/common/sysOnlines.aspx?id=" + Id(u)));
            }
            Login("not-an-email", "p123456", out body);
            Assert.StartsWith("security error", body);
        }

        [Fact]
        public void Login_WrongPasswordCountedAndMoreThanFiveRefused()
        {
            string name = NewUser("p123456"), body;
            // Each wrong try raises FailNum by one, checked after tries 1 to 6; the seventh try
            // uses the right password but is still refused because the count is already above
            // five.
            for (int i = 1; i <= 6; i++)
            {
                Login(name, "wrong" + i, out body);
                Assert.Contains("密码不正确", body);
                Assert.Equal(i, Count("select [FailNum] from [Ralnelia_UFails] where [UserName]=@n", P("@n", name)));
            }
            Browser b = Login(name, "p123456", out body);
            Assert.Contains("尝试次数太多", body);
            // Being refused means the browser never reaches the console.
            Assert.DoesNotContain("main.aspx", b.Url);
        }

        [Fact]
        public void Login_RememberMeRefillsName()
        {
            string body;
            Browser b = Login(SiteFixture.AdminName, SiteFixture.AdminPass, out body, true);
            // With remember-me ticked, the same browser finds the name prefilled on the login
            // page; a fresh browser lacks that cookie and sees no prefill.
            Assert.Contains("value=\"" + SiteFixture.AdminName + "\"", b.Get("/admin/Default.aspx"));
            Assert.DoesNotContain("value=\"" + SiteFixture.AdminName + "\"", site.NewBrowser().Get("/admin/Default.aspx"));
        }

        [Fact]
        public void Licence_PromptUntilWellFormedSerialSaved()
        {
            // Keeps the original config text so the finally block can restore it however the test
            // ends.
            string cfg = Path.Combine(site.WebRoot, "xml", "webconfig.config"), saved = File.ReadAllText(cfg);
            Browser b = site.Admin();
            try
            {
                // With the serial emptied, the login page shows the prompt, and admin pages link
                // to key.aspx instead of showing their form.
                File.WriteAllText(cfg, Regex.Replace(saved, "<SN>[^<]*</SN>", "<SN></SN>"));
                Assert.Contains("id=\"sn_prompt\"", site.NewBrowser().Get("/admin/Default.aspx"));
                string page = b.Get("/admin/System/UserShow.aspx");
                Assert.Contains("/admin/key.aspx", page);
                Assert.DoesNotContain("<form", page);
                // A 71-character serial and a short malformed one are both refused and leave the
                // serial empty; only TestSN is saved.
                Assert.Contains("序列号不正确", b.Submit("/admin/key.aspx", new Form { { "SN", new string('A', 71) } }));
                Assert.Contains("序列号不正确", b.Submit("/admin/key.aspx", new Form { { "SN", "TEST-123" } }));
                Assert.Contains("<SN></SN>", File.ReadAllText(cfg));
                Assert.Contains("更新成功", b.Submit("/admin/key.aspx", new Form { { "SN", SiteFixture.TestSN } }));
                Assert.Contains("<SN>" + SiteFixture.TestSN + "</SN>", File.ReadAllText(cfg));
                Assert.DoesNotContain("sn_prompt", site.NewBrowser().Get("/admin/Default.aspx"));
                Assert.Contains("<form", b.Get("/admin/System/UserShow.aspx"));
            }
            finally { File.WriteAllText(cfg, saved); }
        }

        [Fact]
        public void Console_RefusesWrongOrMissingId()
        {
            Browser b = site.Admin();
            Assert.Contains("security error", b.Get("/admin/main.aspx"));
            // A wrong id of the right length is refused like a missing one, and the real id is
            // refused in a browser that lacks the session's cookies.
            Assert.Contains("security error", b.Get("/admin/main.aspx?id=" + new string('0', 32)));
            Assert.Contains("security error", site.NewBrowser().Get("/admin/main.aspx?id=" + Id(b)));
        }

        [Fact]
        public void OnlineChecks_KeepLiveSession_SendStaleOrReplacedOrQuitBack()
        {
            string name = NewUser("p123456"), body;
            Browser a = Login(name, "p123456", out body);
            string id = Id(a), main = a.Url;
            // sysUrl accepts the session's own console URL and refuses the same page carrying a
            // different id.
            Assert.Equal("succeed", a.Get("/common/sysUrl.aspx?id=" + id + "&sUrl=" + Uri.EscapeDataString(main)));
            Assert.StartsWith("security error", a.Get("/common/sysUrl.aspx?id=" + id + "&sUrl=" + Uri.EscapeDataString(site.BaseUrl + "/admin/main.aspx?id=x")));
            Assert.Equal("succeed", a.Get("/common/sysOnlines.aspx?id=" + id));
            // Moving UpdateTime two hours back makes the session stale, so the online check fails
            // until sysUpdate refreshes it.
            site.Scalar("update [Ralnelia_UOnlines] set [UpdateTime]=@t where [UserName]=@n", P("@t", DateTime.Now.AddHours(-2)), P("@n", name));
            Assert.StartsWith("security error", a.Get("/common/sysOnlines.aspx?id=" + id));
            a.Get("/common/sysUpdate.aspx?id=" + id);
            Assert.Equal("succeed", a.Get("/common/sysOnlines.aspx?id=" + id));

            // A second login by the same user replaces the first session: the old id is refused
            // and the new one accepted.
            Browser c = Login(name, "p123456", out body);
            Assert.StartsWith("security error", a.Get("/common/sysOnlines.aspx?id=" + id));
            Assert.Equal("succeed", c.Get("/common/sysOnlines.aspx?id=" + Id(c)));

            string cmain = c.Url;
            // Quitting redirects to the login page and afterwards refuses both the old console URL
            // and its id.
            c.Get("/admin/sysQuit.aspx");
            Assert.EndsWith("/admin/Default.aspx", c.Url);
            Assert.Contains("security error", c.Get(cmain));
            Assert.StartsWith("security error", c.Get("/common/sysOnlines.aspx?id=" + Id(c)));
        }

        [Fact]
        public void EditPass_ChecksOldPassword()
        {
            string name = NewUser("p123456"), body;
            Browser b = Login(name, "p123456", out body);
            // A wrong old password leaves the stored hash at MD5 of the first password; the right
            // one changes it, and the new password then logs in.
            Assert.Contains("旧密码不正确", b.Submit("/admin/System/EditPass.aspx", new Form { { "oldUserPass", "x123456" }, { "UserPass1", "n123456" }, { "UserPass2", "n123456" } }));
            Assert.Equal(Md5("p123456"), site.Scalar("select [UserPass] from [Ralnelia_Users] where [UserName]=@n", P("@n", name)));
            Assert.Contains("修改密码", b.Submit("/admin/System/EditPass.aspx", new Form { { "oldUserPass", "p123456" }, { "UserPass1", "n123456" }, { "UserPass2", "n123456" } }));
            Assert.Equal(Md5("n123456"), site.Scalar("select [UserPass] from [Ralnelia_Users] where [UserName]=@n", P("@n", name)));
            Assert.Contains("main.aspx?id=", Login(name, "n123456", out body).Url);
        }

        [Fact]
        public void Users_AddRefusesDuplicates_ListResetDelete_AdminKept()
        {
            Browser b = site.Admin();
            string n = Uniq(), name = "a" + n + "@example.com";
            Func<string, string, string> add = (u, nick) => b.Submit("/admin/System/UserAdd.aspx", new Form { { "UserName", u }, { "NickName", nick }, { "UserPass1", "x123456" }, { "UserPass2", "x123456" } });
            Assert.Contains("用户添加", add(name, "nk" + n));
            // A user added from this page gets type 8, while the admin is found below as type 9.
            Assert.Equal(8, Count("select [UserType] from [Ralnelia_Users] where [UserName]=@n", P("@n", name)));
            // Both a repeated user name and a repeated nickname are refused, and neither adds a
            // row.
            Assert.Contains("不合法", add(name, "other" + n));
            Assert.Equal(1, Count("select count(*) from [Ralnelia_Users] where [UserName]=@n", P("@n", name)));
            Assert.Contains("不合法", add("b" + n + "@example.com", "nk" + n));
            Assert.Equal(0, Count("select count(*) from [Ralnelia_Users] where [UserName]=@n", P("@n", "b" + n + "@example.com")));

            // The list must offer a delete link for the new user and none for the type-9 admin;
            // the quote after the id keeps e.g. delID=1 from matching inside delID=12.
            int uid = Count("select [UserID] from [Ralnelia_Users] where [UserName]=@n", P("@n", name));
            int admin = Count("select [UserID] from [Ralnelia_Users] where [UserType]=9");
            string list = b.Get("/admin/System/UserShow.aspx");
            Assert.Contains(name, list);
            Assert.Contains("?delID=" + uid + "'", list);
            Assert.Contains(SiteFixture.AdminName, list);
            Assert.DoesNotContain("?delID=" + admin + "'", list);

            // PwdID resets the password to t123456, which the page shows and the table stores as
            // its MD5.
            Assert.Contains("t123456", b.Get("/admin/System/UserShow.aspx?PwdID=" + uid));
            Assert.Equal(Md5("t123456"), site.Scalar("select [UserPass] from [Ralnelia_Users] where [UserID]=" + uid));
            b.Get("/admin/System/UserShow.aspx?delID=" + uid);
            Assert.Equal(0, Count("select count(*) from [Ralnelia_Users] where [UserID]=" + uid));
        }

        [Fact]
        public void SysConfig_SavedToXmlAndVisitUrlsRecomputed()
        {
            Browser b = site.Admin();
            // The original values are restored in the finally block by posting them back through
            // the form, so the site itself rewrites both the config and the category URLs.
            string cfg = site.ReadFile("/xml/webconfig.config"), n = Uniq();
            // Reads one element's text from the saved copy of the config.
            Func<string, string> get = k => Regex.Match(cfg, "<" + k + ">([^<]*)</" + k + ">").Groups[1].Value;
            try
            {
                Assert.Contains("博客设置更新成功", b.Submit("/admin/System/SysConfig.aspx", new Form { { "SiteTitle", "Title " + n }, { "DirCat", "cat" + n }, { "SiteDes", "it's " + n } }));
                string saved = site.ReadFile("/xml/webconfig.config");
                Assert.Contains("<SiteTitle>Title " + n + "</SiteTitle>", saved);
                Assert.Contains("<DirCat>cat" + n + "</DirCat>", saved);
                // Changing DirCat recomputes category VisitUrls, so the first category's URL must
                // start with /cat plus the unique part.
                Assert.StartsWith("/cat" + n + "/", (string)site.Scalar("select top 1 [VisitUrl] from [Ralnelia_Categorys] order by [CategoryID]"));
                string form = b.Get("/admin/System/SysConfig.aspx");
                Assert.Contains("value=\"Title " + n + "\"", form);
                // The apostrophe comes back HTML-encoded as &#39; inside the textarea.
                Assert.Contains("it&#39;s " + n + "</textarea>", form);
            }
            finally
            {
                b.Submit("/admin/System/SysConfig.aspx", new Form { { "SiteTitle", get("SiteTitle") }, { "DirCat", get("DirCat") }, { "SiteUrl", get("SiteUrl") }, { "SiteDes", get("SiteDes") } });
            }
        }

        [Fact]
        public void Labels_AddRefusesDuplicate_EditListDelete()
        {
            Browser b = site.Admin();
            string n = Uniq(), name = "lab" + n;
            Assert.Contains("饰件添加", b.Submit("/admin/System/LabelAdd.aspx", new Form { { "LabelTitle", "T" + n }, { "LabelName", name }, { "LabelContent", "<b>c</b>" } }));
            // Label names are compared without regard to case: the uppercased name counts as a
            // duplicate, and the count stays 1.
            Assert.Contains("模块重复", b.Submit("/admin/System/LabelAdd.aspx", new Form { { "LabelTitle", "T2" }, { "LabelName", name.ToUpper() }, { "LabelContent", "" } }));
            Assert.Equal(1, Count("select count(*) from [Ralnelia_Labels] where [LabelName]=@n", P("@n", name)));
            int id = Count("select [LabelID] from [Ralnelia_Labels] where [LabelName]=@n", P("@n", name));

            Assert.Contains("编辑饰件", b.Submit("/admin/System/LabelEdit.aspx?LabelID=" + id, new Form { { "LabelContent", "<i>it's</i>" } }));
            // Content is stored HTML-encoded, so it's becomes it&#39;s, and the title, which was
            // not posted, keeps its value.
            Assert.Equal("<i>it&#39;s</i>", site.Scalar("select [LabelContent] from [Ralnelia_Labels] where [LabelID]=" + id));
            Assert.Contains("it&#39;s", b.Get("/admin/System/LabelEdit.aspx?LabelID=" + id));
            Assert.Equal("T" + n, site.Scalar("select [LabelTitle] from [Ralnelia_Labels] where [LabelID]=" + id));

            Assert.Contains(name, b.Get("/admin/System/LabelShow.aspx"));
            b.Get("/admin/System/LabelShow.aspx?delID=" + id);
            Assert.Equal(0, Count("select count(*) from [Ralnelia_Labels] where [LabelID]=" + id));
        }

        [Fact]
        public void Themes_ListExportImportInfoActivateDelete()
        {
            Browser b = site.Admin();
            string list = b.Get("/admin/System/ThemeShow.aspx");
            Assert.Contains("已启用", list);
            Assert.Contains("/theme/default/screenshot.png", list);

            // Export redirects to LoadFile with a file under /temp/; the body is read as text only
            // to find a template path inside the package.
            string pack = b.Get("/admin/System/ThemeShow.aspx?export=true");
            Assert.Contains("/common/LoadFile.aspx?filePath=/temp/", b.Url);
            Assert.Contains("template/index.html", pack);
            byte[] all = b.GetBytes(b.Url);
            using (HttpClient c = new HttpClient(new HttpClientHandler { CookieContainer = b.Cookies }) { Timeout = TimeSpan.FromSeconds(20) })
            {
                HttpRequestMessage r = new HttpRequestMessage(HttpMethod.Get, b.Url);
                // Range 10-29 covers 20 bytes, so the 206 body must equal bytes 10 to 29 of the
                // full download; a range running past the end returns the rest from byte 10.
                r.Headers.Range = new RangeHeaderValue(10, 29);
                HttpResponseMessage res = c.SendAsync(r).Result;
                Assert.Equal(206, (int)res.StatusCode);
                Assert.Equal(all.Skip(10).Take(20).ToArray(), res.Content.ReadAsByteArrayAsync().Result);
                r = new HttpRequestMessage(HttpMethod.Get, b.Url);
                r.Headers.Range = new RangeHeaderValue(10, all.Length + 100);
                Assert.Equal(all.Skip(10).ToArray(), c.SendAsync(r).Result.Content.ReadAsByteArrayAsync().Result);
            }
            // The package is the logged-in admin's only; other site files are not handed out.
            Assert.Contains("security error", site.NewBrowser().Get(b.Url));
            Assert.Contains("security error", b.Get("/common/LoadFile.aspx?filePath=/theme/default/screenshot.png"));

            string id = "t" + Uniq(), path = "/theme/" + id + "/";
            // The exported package is uploaded again with a new value in its id element, so it
            // installs as a second theme under /theme/ plus that id.
            byte[] upload = Encoding.UTF8.GetBytes(Regex.Replace(Encoding.UTF8.GetString(all), "<id>[^<]*</id>", "<id>" + id + "</id>"));
            Assert.Contains("操作成功", b.Submit("/admin/System/ThemeShow.aspx", new Form(), "Button1", "FileUpload1", "x.ralnelia", upload));
            Assert.Equal(site.ReadFile("/theme/default/template/index.html"), site.ReadFile(path + "template/index.html"));
            Assert.Contains("?qThemePath=" + path, b.Get("/admin/System/ThemeShow.aspx"));

            // The posted name contains <i> and must be stored and shown encoded as &lt;i&gt;.
            Assert.Contains("主题信息更新成功", b.Submit("/admin/System/ThemeInfo.aspx?tPath=" + path, new Form { { "xname", "Name <i>" + id } }));
            Assert.Contains("<name>Name &lt;i&gt;" + id + "</name>", site.ReadFile(path + "theme.xml"));
            Assert.Contains("<h3>Name &lt;i&gt;" + id + "</h3>", b.Get("/admin/System/ThemeShow.aspx"));
            try
            {
                // Activating the theme writes its ThemePath; the finally block switches back to
                // the default so later tests keep it.
                Assert.Contains("新主题更改成功", b.Get("/admin/System/ThemeShow.aspx?qThemePath=" + path));
                Assert.Contains("<ThemePath>" + path + "</ThemePath>", site.ReadFile("/xml/webconfig.config"));
            }
            finally { b.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/default/"); }
            Assert.Contains("<ThemePath>/theme/default/</ThemePath>", site.ReadFile("/xml/webconfig.config"));
            // Deleting the new theme removes its folder, while a delete aimed at a folder under
            // /upfile/ must leave that folder alone.
            b.Get("/admin/System/ThemeShow.aspx?delThemePath=" + path);
            Assert.False(Directory.Exists(Path.Combine(site.WebRoot, "theme", id)));
            Directory.CreateDirectory(Path.Combine(site.WebRoot, "upfile", id));
            b.Get("/admin/System/ThemeShow.aspx?delThemePath=/upfile/" + id + "/");
            Assert.True(Directory.Exists(Path.Combine(site.WebRoot, "upfile", id)));
        }

        [Fact]
        public void Templates_ListOpenSave()
        {
            Browser b = site.Admin();
            string list = b.Get("/admin/System/TemplateShow.aspx?tPath=/theme/default/");
            Assert.Contains("TemplateEdit.aspx?tPath=/theme/default/template/index.html", list);
            // The pattern accepts extra slashes before style.css and keeps the path exactly as the
            // list wrote it; the original CSS is kept for the finally block.
            string path = Regex.Match(list, @"TemplateEdit\.aspx\?tPath=(/theme/default/template/+style\.css)").Groups[1].Value, file = Path.Combine(site.WebRoot, "theme/default/template/style.css"), orig = File.ReadAllText(file);
            try
            {
                string page = b.Get("/admin/System/TemplateEdit.aspx?tPath=" + path);
                Assert.Contains("name=\"TemplateContent\"", page);
                Assert.Contains(path, page);
                string mark = "/* " + Uniq() + " */";
                Assert.Contains("模板编辑成功", b.Submit("/admin/System/TemplateEdit.aspx?tPath=" + path, new Form { { "TemplateContent", orig + mark } }));
                Assert.Equal(orig + mark, File.ReadAllText(file));
            }
            finally { File.WriteAllText(file, orig); }
            // Asking to edit a file outside a theme's template folder sends the browser back to
            // the template list.
            b.Get("/admin/System/TemplateEdit.aspx?tPath=/xml/webconfig.config");
            Assert.Contains("TemplateShow.aspx", b.Url);
        }
    }
}
