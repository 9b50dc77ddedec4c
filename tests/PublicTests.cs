/*
 * Drives the running blog from outside, as an admin and a reader would, and checks the results in
 * generated files, database rows and HTTP replies. Each test makes its own uniquely named posts,
 * categories or tags through U(), so tests sharing the one site and database of the "site"
 * collection don't read each other's data. Posts come in either through the admin PostAdd form
 * (AddPost) or straight into the table (InsertPosts). Static pages are then read back from the
 * copied web root with ReadFile, while dynamic pages are fetched through a Browser.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Ralnelia.Blog.Tests
{
    /// <summary>The public blog: generated pages, comments, counters, feed, search, tags and themes.</summary>
    [Collection("site")]
    public class PublicTests
    {
        /// <summary>
        /// Shared by every test in the collection: one running site and database, built once by
        /// xUnit and handed to the constructor.
        /// </summary>
        readonly SiteFixture site;
        public PublicTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Ten hex characters of a fresh GUID, enough to keep titles, file names and tags apart
        /// across tests.
        /// </summary>
        static string U() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>
        /// Looks a post up by title, so titles must be unique; if no row matches, ExecuteScalar
        /// returns null and the unboxing cast throws.
        /// </summary>
        int PostID(string title) { return (int)site.Scalar("select [PostID] from [Ralnelia_Posts] where [Title]=@t", new SqlParameter("@t", title)); }
        /// <summary>
        /// The id is an int, so concatenating it into the SQL leaves no quoting to handle.
        /// </summary>
        string VisitUrl(int id) { return (string)site.Scalar("select [VisitUrl] from [Ralnelia_Posts] where [PostID]=" + id); }
        /// <summary>
        /// Counts literal occurrences; Regex.Escape keeps dots, brackets and the like in s from
        /// being read as pattern syntax.
        /// </summary>
        int Count(string html, string s) { return Regex.Matches(html, Regex.Escape(s)).Count; }

        /// <summary>Adds a post with comments allowed through PostAdd; returns its id.</summary>
        int AddPost(string title, string content = "text", string keywords = "")
        {
            // VisitFile gets a unique name so two posts never write the same generated file; "on"
            // is what a checked box posts, and the comment tests need comments allowed.
            site.Admin().Submit("/admin/Post/PostAdd.aspx", new Form { { "Title", title }, { "Content", content }, { "Keywords", keywords }, { "VisitFile", "f" + U() }, { "IsComment", "on" } });
            return PostID(title);
        }

        /// <summary>Inserts n posts straight into the database (category cid), titles prefix-01.. .</summary>
        void InsertPosts(int cid, string prefix, string keywords, int n)
        {
            // These rows skip the admin pages, so no static files exist for them until
            // generate.aspx runs; the zero-padded titles let tests expect -01, inserted first, on
            // page 2 of a ten-item list.
            for (int i = 1; i <= n; i++)
                site.Scalar("insert into [Ralnelia_Posts]([IsDraft],[CategoryID],[UserID],[Title],[Intro],[Content],[IsComment],[IsTop],[IsElite],[ViewCount],[CommentCount],[Keywords],[Description],[AddIP],[AddTime],[UpdateTime],[IsPic],[PicPath],[VisitFile],[VisitUrl]) values(0," + cid + ",1,@t,'intro',@t,1,0,0,0,0,@k,'','',@d,@d,0,'','','')",
                    new SqlParameter("@t", prefix + "-" + i.ToString("00")), new SqlParameter("@k", keywords), new SqlParameter("@d", DateTime.Now));
        }

        /// <summary>Asks for a code image; reads its answer, which stays in the server's session, through a page added to the test's copy of the site.</summary>
        string Code(Browser b)
        {
            // Fetching the image is what makes the server choose a code for this browser's
            // session.
            byte[] gif = b.GetBytes("/common/scode.aspx");
            // A GIF begins with the ASCII bytes "GIF", so this shows an image came back rather
            // than an error page.
            Assert.Equal("GIF", System.Text.Encoding.ASCII.GetString(gif, 0, 3));
            // The answer must not be handed to the client in a cookie; BadCommentsAreRefused also
            // checks that a planted vCode cookie is ignored.
            Assert.Null(b.Cookies.GetCookies(new Uri(site.BaseUrl))["vCode"]);
            // The helper page prints Session["vCode"]; sent with the same session cookie, it
            // returns the code the image showed.
            File.WriteAllText(Path.Combine(site.WebRoot, "vcode.aspx"), "<%@ Page Language=\"C#\" %><%= Session[\"vCode\"] %>");
            return b.Get("/vcode.aspx");
        }

        [Fact]
        public void NewPostAndPageStandAtTheirUrls()
        {
            string title = "Post " + U();
            int id = AddPost(title, "<p>body " + title + "</p>");
            string url = VisitUrl(id);
            // Posts are filed under /post/yyyy/MM/ by date, with the VisitFile name given to
            // AddPost as the file name.
            Assert.Matches(@"^/post/\d{4}/\d{2}/f\w+\.html$", url);
            Assert.Contains("<p>body " + title + "</p>", site.ReadFile(url));
            // Adding a post also regenerates the home page, which must link the new post by its
            // URL and title.
            Assert.Contains("<a href=\"" + url + "\">" + title + "</a>", site.ReadFile("/index.html"));

            string page = "Page " + U(), file = "p" + U();
            // Pages get no date folder: the VisitFile name sits straight under /page/.
            site.Admin().Submit("/admin/Post/PageAdd.aspx", new Form { { "Title", page }, { "VisitFile", file }, { "Content", "page body " + page } });
            Assert.Equal("/page/" + file + ".html", VisitUrl(PostID(page)));
            Assert.Contains("page body " + page, site.ReadFile("/page/" + file + ".html"));
        }

        [Fact]
        public void GenerateWritesTheBlogAndReturns()
        {
            string dir = "c" + U();
            // A throwaway category whose name and directory are the same unique string, so its
            // pages live under /category/<dir>/.
            site.Scalar("insert into [Ralnelia_Categorys]([IsOnTop],[OrderID],[CategoryName],[CategoryDir],[CategoryIntro],[PostCount],[CommentCount],[Keywords],[Description],[VisitUrl]) values(0,99,@n,@n,'',0,0,'','','')", new SqlParameter("@n", dir));
            int cid = (int)site.Scalar("select [CategoryID] from [Ralnelia_Categorys] where [CategoryDir]=@n", new SqlParameter("@n", dir));
            // Eleven posts, one more than a list page holds, so the category needs a second page.
            InsertPosts(cid, dir, "", 11);
            Browser admin = site.Admin();

            // create picks what to regenerate (category, index or all); furl is where the reply's
            // script sends the browser afterwards.
            string body = admin.Get("/admin/Post/generate.aspx?create=category&cid=" + cid + "&furl=CategoryShow.aspx");
            Assert.Contains("window.location.href='CategoryShow.aspx'", body);
            Assert.Equal("/category/" + dir + "/index.html", (string)site.Scalar("select [VisitUrl] from [Ralnelia_Categorys] where [CategoryID]=" + cid));
            // The first page holds ten items, counted by their item divs; the remaining post, -01,
            // goes to index_2.html.
            Assert.Equal(10, Count(site.ReadFile("/category/" + dir + "/index.html"), "<div class=\"item\">"));
            Assert.Contains(dir + "-01", site.ReadFile("/category/" + dir + "/index_2.html"));

            // Deleting the home page first proves the next call wrote it.
            File.Delete(Path.Combine(site.WebRoot, "index.html"));
            Assert.Contains("window.location.href='PostShow.aspx'", admin.Get("/admin/Post/generate.aspx?create=index&furl=PostShow.aspx"));
            Assert.Contains(dir + "-11", site.ReadFile("/index.html"));

            File.Delete(Path.Combine(site.WebRoot, "index.html"));
            // create=all covers the home page, each post page, the month archive and the links
            // script checked below.
            Assert.Contains("window.location.href='sysHome.aspx'", admin.Get("/admin/Post/generate.aspx?create=all&furl=sysHome.aspx"));
            Assert.Contains(dir + "-11", site.ReadFile("/index.html"));
            Assert.Contains(dir + "-05", site.ReadFile(VisitUrl(PostID(dir + "-05"))));
            Assert.Contains(dir + "-11", site.ReadFile("/archives/" + DateTime.Now.ToString("yyyyMM") + "/index.html"));
            Assert.StartsWith("document.write(\"", site.ReadFile("/js/alinks.js"));
        }

        [Fact]
        public void ReaderCommentShowsOnThePost()
        {
            string title = "Commented " + U();
            int id = AddPost(title);
            string url = VisitUrl(id);
            Browser b = site.NewBrowser();
            string code = Code(b);
            // The referrer is the post URL; without one the save is refused, as
            // BadCommentsAreRefused shows.
            string body = b.Post("/common/commentsave.aspx", new Form { { "id", id.ToString() }, { "returnURL", url }, { "iNickName", "reader" }, { "iContent", "nice " + title }, { "mcode", code } }, url);
            Assert.Contains("谢谢您的评论", body);
            Assert.Contains("nice " + title, site.ReadFile(url));
            // Saving raises the stored counter as well as rewriting the static post page.
            Assert.Equal(1, (int)site.Scalar("select [CommentCount] from [Ralnelia_Posts] where [PostID]=" + id));
            // commentcount.aspx answers with a script that writes the count, so static pages can
            // embed it.
            Assert.Equal("document.write(\"1\");", b.Get("/common/commentcount.aspx?id=" + id).Trim());

            // The way back stays on this site, and a quote in it stays inside the script's string.
            Func<string, string> back = returnURL => b.Post("/common/commentsave.aspx", new Form { { "id", id.ToString() }, { "returnURL", returnURL }, { "iContent", "again" }, { "mcode", code } }, url);
            Assert.Contains("window.location.href='" + url + "#it\\u0027s?", back(url + "#it's"));
            // A return address on another host is replaced by the site root.
            Assert.Contains("window.location.href='/?", back("http://example.org/"));
        }

        [Fact]
        public void BadCommentsAreRefused()
        {
            int id = AddPost("Refusing " + U());
            string url = VisitUrl(id);
            Browser b = site.NewBrowser();
            string code = Code(b);
            // Every refused post goes through this helper, varying only content, code and
            // referrer, so each assert changes one thing.
            Func<string, string, string, string> post = (content, mcode, referrer) => b.Post("/common/commentsave.aspx", new Form { { "id", id.ToString() }, { "returnURL", url }, { "iNickName", "x" }, { "iContent", content }, { "mcode", mcode } }, referrer);

            // Wrong code, empty content and a missing referrer each get their own message.
            Assert.Contains("验证码错误", post("text", "wrong", url));
            Assert.Contains("请你填写评论", post("", code, url));
            Assert.Contains("提交错误", post("text", code, null));
            Browser n = site.NewBrowser(); // has asked for no code: neither none nor one of its own passes
            n.Cookies.Add(new Uri(site.BaseUrl), new System.Net.Cookie("vCode", "abcde", "/"));
            // First with no mcode field, then with the planted cookie's value; both fail because
            // this session was never issued a code.
            Assert.Contains("验证码错误", n.Post("/common/commentsave.aspx", new Form { { "id", id.ToString() }, { "returnURL", url }, { "iContent", "text" } }, url));
            Assert.Contains("验证码错误", n.Post("/common/commentsave.aspx", new Form { { "id", id.ToString() }, { "returnURL", url }, { "iContent", "text" }, { "mcode", "abcde" } }, url));
            string config = Path.Combine(site.WebRoot, "xml/webconfig.config"), saved = File.ReadAllText(config);
            try
            {
                // With SiteUrl on another host, the post URL as referrer no longer counts as
                // coming from the site, so even a correct code is refused; finally restores the
                // settings for later tests.
                File.WriteAllText(config, Regex.Replace(saved, "<SiteUrl>.*?</SiteUrl>", "<SiteUrl>http://blog.example.org</SiteUrl>", RegexOptions.Singleline));
                Assert.Contains("提交错误", post("text", code, url));
            }
            finally { File.WriteAllText(config, saved); }
            // Setting the INumber cookie to 11 is enough to bring the too-frequent refusal.
            b.Cookies.Add(new Uri(site.BaseUrl), new System.Net.Cookie("INumber", "11", "/"));
            Assert.Contains("请不要太频繁评论", post("text", code, url));
            // None of the refused attempts may have stored a row.
            Assert.Equal(0, (int)site.Scalar("select count(*) from [Ralnelia_Comments] where [PostID]=" + id));
        }

        [Fact]
        public void ViewCountRisesWithTj()
        {
            int id = AddPost("Viewed " + U());
            Browser b = site.NewBrowser();
            // Only a request with tj=1 counts a view; the second call reads the count without
            // raising it.
            Assert.Equal("document.write(\"1\");", b.Get("/common/viewcount.aspx?id=" + id + "&tj=1").Trim());
            Assert.Equal("document.write(\"1\");", b.Get("/common/viewcount.aspx?id=" + id).Trim());
            Assert.Equal(1, (int)site.Scalar("select [ViewCount] from [Ralnelia_Posts] where [PostID]=" + id));
        }

        [Fact]
        public void FeedIsRss()
        {
            // The ampersand must be escaped in the feed, or LoadXml throws.
            string title = "Q&A " + U();
            AddPost(title);
            XmlDocument x = new XmlDocument();
            x.LoadXml(site.NewBrowser().Get("/feed.aspx"));
            Assert.Equal("2.0", x.DocumentElement.GetAttribute("version"));
            // The title holds no apostrophe, so it fits inside the XPath's quoted literal.
            Assert.NotNull(x.SelectSingleNode("/rss/channel/item[title='" + title + "']"));

            // A post with no date is left out whole.
            site.Scalar("insert into [Ralnelia_Posts]([CategoryID],[Title],[Intro],[VisitUrl]) values(1,@t,'','')", new SqlParameter("@t", "Undated " + title));
            try
            {
                // The feed must still load as XML while the dateless row exists; finally removes
                // the row so other tests never list it.
                x.LoadXml(site.NewBrowser().Get("/feed.aspx"));
                Assert.Null(x.SelectSingleNode("/rss/channel/item[title='Undated " + title + "']"));
            }
            finally { site.Scalar("delete from [Ralnelia_Posts] where [Title]=@t", new SqlParameter("@t", "Undated " + title)); }
        }

        [Fact]
        public void SearchAndTagsListMatchingPostsPaged()
        {
            string word = "w" + U(), tag = "t" + U();
            // Title and content hold word, and the keywords "x,<tag>" put the tag second in a
            // comma list.
            InsertPosts(1, word, "x," + tag, 11);
            InsertPosts(1, "v" + U(), tag + "x", 1); // another tag holding this one: not on its page
            // The tag row must exist for tags.aspx to count hits; HitCount starts at 0.
            site.Scalar("insert into [Ralnelia_Tags]([TagLen],[TagText],[HitCount],[CiteCount],[Keywords],[Description],[IsElite],[UpdateTime]) values(11,@t,0,1,'','',0,@d)", new SqlParameter("@t", tag), new SqlParameter("@d", DateTime.Now));
            Browser b = site.NewBrowser();

            string s = b.Get("/search.aspx?skey=" + word);
            Assert.Equal(10, Count(s, "<div class=\"item\">"));
            // Paging links keep the search key in the URL.
            Assert.Contains("/search.aspx?skey=" + word + "&Page=2", s);
            Assert.Contains(word + "-01", b.Get("/search.aspx?skey=" + word + "&Page=2"));
            // A key matching nothing gives an empty list, not an error.
            Assert.Equal(0, Count(b.Get("/search.aspx?skey=nothing" + word), "<div class=\"item\">"));

            string t = b.Get("/tags.aspx?t=" + tag);
            Assert.Equal(10, Count(t, "<div class=\"item\">"));
            Assert.Contains("/tags.aspx?t=" + tag + "&Page=2", t);
            // Page 2 holds only the eleventh matching post; the post tagged "<tag>x" adds nothing.
            Assert.Equal(1, Count(b.Get("/tags.aspx?t=" + tag + "&Page=2"), "<div class=\"item\">"));
            // Each of the two tag page requests added one hit.
            Assert.Equal(2, (int)site.Scalar("select [HitCount] from [Ralnelia_Tags] where [TagText]=@t", new SqlParameter("@t", tag)));
        }

        [Fact]
        public void AnotherThemeIsUsedOnceActivated()
        {
            // The new theme is a full copy of the default one, made inside the copied web root.
            string other = Path.Combine(site.WebRoot, "theme/other");
            foreach (string f in Directory.GetFiles(Path.Combine(site.WebRoot, "theme/default"), "*", SearchOption.AllDirectories))
            {
                // Keeps the path below theme/default, so the folder layout repeats under
                // theme/other.
                string to = other + f.Substring(Path.Combine(site.WebRoot, "theme/default").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            // Replacing the whole ">default<" text node renames the theme in theme.xml without
            // touching other values.
            File.WriteAllText(Path.Combine(other, "theme.xml"), File.ReadAllText(Path.Combine(other, "theme.xml")).Replace(">default<", ">other<"));
            // A marker at the start of the index and list templates shows which theme drew a page:
            // the home page and search results.
            foreach (string n in new[] { "index", "list" })
                File.WriteAllText(Path.Combine(other, "template/" + n + ".html"), "OTHER-THEME " + File.ReadAllText(Path.Combine(other, "template/" + n + ".html")));
            Browser admin = site.Admin();
            try
            {
                // Activating a theme answers with a link to regenerate everything, since static
                // pages still show the old theme.
                Assert.Contains("create=all", admin.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/other/"));
                admin.Get("/admin/Post/generate.aspx?create=all&furl=ThemeShow.aspx");
                Assert.StartsWith("OTHER-THEME", site.ReadFile("/index.html"));
                Assert.Contains("/theme/other/template/style.css", site.ReadFile("/index.html"));
                // Dynamic pages switch at once, with no regeneration.
                Assert.StartsWith("OTHER-THEME", site.NewBrowser().Get("/search.aspx?skey=x"));
            }
            finally
            {
                // Runs even after a failed assert, so the shared site returns to the default theme
                // and regenerates its home page before the copied folder is removed.
                admin.Get("/admin/System/ThemeShow.aspx?qThemePath=/theme/default/");
                admin.Get("/admin/Post/generate.aspx?create=index");
                Directory.Delete(other, true);
            }
            Assert.DoesNotContain("OTHER-THEME", site.ReadFile("/index.html"));
        }
    }
}
