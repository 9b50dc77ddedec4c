/*
 * Tests drive the site's admin pages for posts, pages, categories, comments, tags, links and
 * attachments through a Browser from the fixture's Admin method. They then check the results in
 * the database through Q, N and S, and in files under site.WebRoot. Each test tags its names with
 * a random suffix from U, so rows from different tests and runs sharing one database don't clash
 * and can be found by name. Some tests insert rows straight into the tables to build long lists
 * quickly, then read them back page by page through AssertPaged.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ralnelia.Blog.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one at a time, so these tests do not write to the
    /// shared site in parallel.
    /// </summary>
    [Collection("site")]
    public class PostTests
    {
        readonly SiteFixture site;
        public PostTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Image bytes sent as the upload payload; tests only check that a stored file appears or
        /// disappears, never its contents.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        /// <summary>
        /// The first 8 hex digits of a new GUID, e.g. "3f2a9c1b", so lookups by a name such as
        /// "p3f2a9c1b" find only this test's row.
        /// </summary>
        static string U() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        object Q(string sql, params object[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            // Parameters are named by position: the first value binds to @p0, the second to @p1,
            // and so on.
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            return site.Scalar(sql, ps);
        }
        /// <summary>
        /// A null result, such as a lookup that finds no row, becomes 0, so a refused add makes
        /// AddCategory or AddPost return 0.
        /// </summary>
        int N(string sql, params object[] values) { object o = Q(sql, values); return o == null ? 0 : Convert.ToInt32(o); }
        /// <summary>
        /// Convert.ToString turns a null result into "".
        /// </summary>
        string S(string sql, params object[] values) { return Convert.ToString(Q(sql, values)); }

        int AddCategory(Browser b, string name)
        {
            // The name doubles as the directory alias, so two categories with the same suffix
            // collide on both.
            b.Submit("/admin/Post/CategoryAdd.aspx", new Form { { "CategoryName", name }, { "CategoryDir", name } });
            return N("select [CategoryID] from [Ralnelia_Categorys] where [CategoryName]=@p0", name);
        }

        // PostAdd ends with HtmlPost; the row is written before it, so only the database is checked.
        int AddPost(Browser b, string title, Form more = null, byte[] pic = null)
        {
            Form f = new Form { { "Title", title }, { "Content", "<p>" + title + "</p>" } };
            // Entries in more override the default title and content as well as adding fields.
            if (more != null) foreach (var kv in more) f[kv.Key] = kv.Value;
            // The file part is sent only when a picture is given; with pic null, Submit posts
            // url-encoded.
            b.Submit("/admin/Post/PostAdd.aspx", f, "Button1", pic == null ? null : "FileUpload1", "a.png", pic);
            return N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", title);
        }

        void InsertPost(string title, int categoryID = 1)
        {
            // Writes the row directly, skipping the admin form, with comments allowed and the
            // other flags off. Nothing else that the admin form might change is touched here.
            Q("insert into [Ralnelia_Posts]([IsDraft],[CategoryID],[UserID],[Title],[Intro],[Content],[IsComment],[IsTop],[IsElite],[ViewCount],[CommentCount],[Keywords],[Description],[AddIP],[AddTime],[UpdateTime],[IsPic],[PicPath],[VisitFile],[VisitUrl]) values(0,@p1,1,@p0,'','',1,0,0,0,0,'','','',@p2,@p3,0,'','','')", title, categoryID, DateTime.Now, DateTime.Now);
        }

        // Reads every page of a list: each holds at most 20 rows, and together they hold each title once.
        void AssertPaged(Browser b, string url, string[] titles)
        {
            string first = b.Get(url);
            int pages = 1;
            // The highest Page=N" link on the first page gives the page count, e.g. links to
            // Page=2" and Page=3" give 3.
            foreach (Match m in Regex.Matches(first, @"Page=(\d+)""")) pages = Math.Max(pages, int.Parse(m.Groups[1].Value));
            // Callers pass 21 titles, one more than the 20-row limit, so a second page must exist.
            Assert.True(pages >= 2);
            string all = "";
            for (int p = 1; p <= pages; p++)
            {
                // Appends Page with & when the URL already has a query, e.g.
                // "pSearch.aspx?skey=s1&Page=1".
                string body = b.Get(url + (url.Contains("?") ? "&" : "?") + "Page=" + p);
                // Each listed row carries one "ids" checkbox, so this counts rows on the page.
                Assert.True(Regex.Matches(body, @"name=""ids""").Count <= 20);
                all += body;
            }
            // The trailing "<" ends the match at the title's text, so "l1_1" does not also match
            // inside "l1_10". Exactly one hit each means no row is missing or repeated across
            // pages.
            foreach (string t in titles) Assert.Single(Regex.Matches(all, Regex.Escape(t) + "<"));
        }

        [Fact]
        public void PostAdd_PictureCategoryAndKeywordsAsTags()
        {
            Browser b = site.Admin();
            string u = U(), tag = "tg" + u;
            int cid = AddCategory(b, "c" + u);
            // The tag exists before the post, so the post's content can be matched against it.
            b.Submit("/admin/Post/TagAdd.aspx", new Form { { "TagText", tag } });
            // The content holds the tag's text, so saving the post is expected to add it to
            // Keywords and raise its CiteCount to 1.
            int id = AddPost(b, "p" + u, new Form { { "CategoryID", cid.ToString() }, { "Content", "<b>x " + tag + " y</b>" } }, Png);
            Assert.True(id > 0);
            Assert.Equal(cid, N("select [CategoryID] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Contains(tag, S("select [Keywords] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(1, N("select [CiteCount] from [Ralnelia_Tags] where [TagText]=@p0", tag));
            Assert.Equal(1, N("select [IsPic] from [Ralnelia_Posts] where [PostID]=" + id));
            // PicPath starts with "/", which is trimmed because Path.Combine returns a rooted
            // second argument unchanged and would drop WebRoot.
            Assert.True(File.Exists(Path.Combine(site.WebRoot, S("select [PicPath] from [Ralnelia_Posts] where [PostID]=" + id).TrimStart('/'))));
            // Keywords split on the full-width comma each become a new tag, each with CiteCount 1.
            AddPost(b, "q" + u, new Form { { "Keywords", "ka" + u + "，kb" + u } });
            Assert.Equal(1, N("select [CiteCount] from [Ralnelia_Tags] where [TagText]=@p0", "ka" + u));
            Assert.Equal(1, N("select [CiteCount] from [Ralnelia_Tags] where [TagText]=@p0", "kb" + u));
        }

        [Fact]
        public void PostEdit_CategoryFlagsAndPicture()
        {
            Browser b = site.Admin();
            string u = U();
            int cid = AddCategory(b, "e" + u);
            int id = AddPost(b, "p" + u, null, Png);
            string oldPic = S("select [PicPath] from [Ralnelia_Posts] where [PostID]=" + id);
            Assert.Contains("p" + u, b.Get("/admin/Post/PostEdit.aspx?PostID=" + id));
            // 5000 non-ASCII characters check that long multibyte content is stored back exactly.
            string content = "<p>" + new string('长', 5000) + "</p>";
            // Flags are set as "on" and IsComment is unchecked with null. A second picture is
            // uploaded to replace the first.
            b.Submit("/admin/Post/PostEdit.aspx?PostID=" + id + "&Page=1", new Form { { "Title", "r" + u }, { "Content", content }, { "CategoryID", cid.ToString() }, { "IsTop", "on" }, { "IsElite", "on" }, { "IsComment", null } }, "Button1", "FileUpload1", "b.png", Png);
            Assert.Equal("r" + u, S("select [Title] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(content, S("select [Content] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(cid, N("select [CategoryID] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(1, N("select [IsTop] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(1, N("select [IsElite] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(0, N("select [IsComment] from [Ralnelia_Posts] where [PostID]=" + id));
            string newPic = S("select [PicPath] from [Ralnelia_Posts] where [PostID]=" + id);
            Assert.NotEqual(oldPic, newPic);
            // Replacing the picture deletes the old file and its attachment row, and drops it from
            // the attachment list.
            Assert.False(File.Exists(Path.Combine(site.WebRoot, oldPic.TrimStart('/'))));
            Assert.True(File.Exists(Path.Combine(site.WebRoot, newPic.TrimStart('/'))));
            Assert.Equal(0, N("select count(*) from [Ralnelia_Atts] where [AttPath]=@p0", oldPic));
            Assert.DoesNotContain(oldPic, b.Get("/admin/Post/AttShow.aspx"));

            // A new picture with an alias another post holds: nothing saved, the post's picture kept.
            AddPost(b, "o" + u, new Form { { "VisitFile", "o" + u } });
            // The alias now belongs to post "o"+u, so the edit is refused with the page's message
            // and the new upload is not kept.
            Assert.Contains("别名重复", b.Submit("/admin/Post/PostEdit.aspx?PostID=" + id, new Form { { "VisitFile", "o" + u } }, "Button1", "FileUpload1", "c.png", Png));
            Assert.Equal(newPic, S("select [PicPath] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.True(File.Exists(Path.Combine(site.WebRoot, newPic.TrimStart('/'))));
            // Leaves this post unpinned for the other tests that share the database.
            Q("update [Ralnelia_Posts] set [IsTop]=0 where [PostID]=" + id);
        }

        [Fact]
        public void PostShow_ListsPaged()
        {
            string u = U();
            string[] titles = new string[21];
            // 21 rows, one more than a page holds.
            for (int i = 0; i < 21; i++) { titles[i] = "l" + u + "_" + i; InsertPost(titles[i]); }
            AssertPaged(site.Admin(), "/admin/Post/PostShow.aspx", titles);
        }

        [Fact]
        public void PostShow_FeaturedAndPinnedSetAndCleared()
        {
            Browser b = site.Admin();
            string u = U();
            InsertPost("f" + u); InsertPost("g" + u);
            int a = N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", "f" + u), c = N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", "g" + u);
            // An unfeatured post's row offers the link that features it.
            Assert.Contains("?IsElite=1&PostID=" + a, b.Get("/admin/Post/PostShow.aspx"));
            b.Get("/admin/Post/PostShow.aspx?IsElite=1&PostID=" + a);
            // A comma-separated PostID list applies the change to both posts.
            b.Get("/admin/Post/PostShow.aspx?IsTop=1&PostID=" + a + "," + c);
            Assert.Equal(1, N("select [IsElite] from [Ralnelia_Posts] where [PostID]=" + a));
            Assert.Equal(2, N("select count(*) from [Ralnelia_Posts] where [IsTop]=1 and [PostID] in (" + a + "," + c + ")"));
            // Once pinned, the row offers the unpin link instead.
            Assert.Contains("?IsTop=0&PostID=" + a, b.Get("/admin/Post/PostShow.aspx"));
            b.Get("/admin/Post/PostShow.aspx?IsElite=0&PostID=" + a);
            b.Get("/admin/Post/PostShow.aspx?IsTop=0&PostID=" + a + "," + c);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Posts] where ([IsTop]=1 or [IsElite]=1) and [PostID] in (" + a + "," + c + ")"));
        }

        [Fact]
        public void PostShow_DeletesOneAndSeveral()
        {
            Browser b = site.Admin();
            string u = U();
            int cid = AddCategory(b, "d" + u);
            foreach (string t in new[] { "x" + u, "y" + u, "z" + u }) InsertPost(t, cid);
            int x = N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", "x" + u);
            b.Get("/admin/Post/PostShow.aspx?delID=" + x);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Posts] where [PostID]=" + x));
            // The rows were inserted directly, so this expects the delete to leave the category's
            // count at the posts remaining: 3 - 1 = 2.
            Assert.Equal(2, N("select [PostCount] from [Ralnelia_Categorys] where [CategoryID]=" + cid));
            string ids = N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", "y" + u) + "," + N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", "z" + u);
            // A comma-separated list deletes both remaining posts at once.
            b.Get("/admin/Post/PostShow.aspx?delID=" + ids);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Posts] where [CategoryID]=" + cid));
        }

        [Fact]
        public void PSearch_PagedWithEditAndDelete()
        {
            Browser b = site.Admin();
            string u = U();
            string[] titles = new string[21];
            for (int i = 0; i < 21; i++) { titles[i] = "s" + u + "_" + i; InsertPost(titles[i]); }
            AssertPaged(b, "/admin/Post/pSearch.aspx?skey=s" + u, titles);
            // A key matching nothing lists none of these titles.
            Assert.DoesNotContain("s" + u, b.Get("/admin/Post/pSearch.aspx?skey=nothing" + u));
            int id = N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", titles[0]);
            // Edit links from the search list carry the page number and search key.
            Assert.Contains("PostEdit.aspx?PostID=" + id + "&Page=2&skey=s" + u, b.Get("/admin/Post/pSearch.aspx?skey=s" + u + "&Page=2"));
            string body = b.Submit("/admin/Post/PostEdit.aspx?PostID=" + id + "&Page=2&skey=s" + u, new Form { { "Title", titles[0] + "e" } });
            Assert.Equal(titles[0] + "e", S("select [Title] from [Ralnelia_Posts] where [PostID]=" + id));
            // After saving, the edit page links back to the same search and page.
            Assert.Contains("pSearch.aspx?skey=s" + u + "&Page=2", body);
            b.Get("/admin/Post/pSearch.aspx?skey=s" + u + "&Page=1&delID=" + id);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Posts] where [PostID]=" + id));
            // Url is the final address after redirects, so the delete returns to the search list.
            Assert.Contains("/admin/Post/pSearch.aspx?skey=s" + u, b.Url);
        }

        [Fact]
        public void Pages_AddEditListDelete()
        {
            Browser b = site.Admin();
            string u = U();
            b.Submit("/admin/Post/PageAdd.aspx", new Form { { "Title", "pg" + u }, { "VisitFile", "pg" + u }, { "Content", "c" } });
            // CategoryID 0 marks a standalone page rather than a post.
            int id = N("select [PostID] from [Ralnelia_Posts] where [CategoryID]=0 and [VisitFile]=@p0", "pg" + u);
            Assert.True(id > 0);
            Assert.Contains("PageEdit.aspx?PostID=" + id, b.Get("/admin/Post/PageShow.aspx"));
            // Unchecking IsComment with null leaves the field out of the post, which saves it as
            // 0.
            b.Submit("/admin/Post/PageEdit.aspx?PostID=" + id, new Form { { "Title", "pe" + u }, { "IsComment", null } });
            Assert.Equal("pe" + u, S("select [Title] from [Ralnelia_Posts] where [PostID]=" + id));
            Assert.Equal(0, N("select [IsComment] from [Ralnelia_Posts] where [PostID]=" + id));
            b.Get("/admin/Post/PageShow.aspx?delID=" + id);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Posts] where [PostID]=" + id));
        }

        [Fact]
        public void Categories_AddEditListOrderPinDelete()
        {
            Browser b = site.Admin();
            string u = U();
            int a = AddCategory(b, "ca" + u), c = AddCategory(b, "cb" + u);
            // Renames category a and sets its intro.
            b.Submit("/admin/Post/CategoryEdit.aspx?CategoryID=" + a, new Form { { "CategoryName", "cc" + u }, { "CategoryIntro", "i" + u } });
            Assert.Equal("i" + u, S("select [CategoryIntro] from [Ralnelia_Categorys] where [CategoryName]=@p0", "cc" + u));
            string list = b.Get("/admin/Post/CategoryShow.aspx");
            Assert.Contains("cb" + u, list);
            // Created first, the renamed category lists ahead of the second.
            Assert.True(list.IndexOf("cc" + u) > 0 && list.IndexOf("cc" + u) < list.IndexOf("cb" + u));
            int oa = N("select [OrderID] from [Ralnelia_Categorys] where [CategoryID]=" + a), oc = N("select [OrderID] from [Ralnelia_Categorys] where [CategoryID]=" + c);
            // Moving c up swaps the two OrderID values, so each takes the other's.
            b.Get("/admin/Post/CategoryShow.aspx?Order=up&CategoryID=" + c);
            Assert.Equal(oa, N("select [OrderID] from [Ralnelia_Categorys] where [CategoryID]=" + c));
            Assert.Equal(oc, N("select [OrderID] from [Ralnelia_Categorys] where [CategoryID]=" + a));
            // Moving c down swaps them back.
            b.Get("/admin/Post/CategoryShow.aspx?Order=down&CategoryID=" + c);
            Assert.Equal(oc, N("select [OrderID] from [Ralnelia_Categorys] where [CategoryID]=" + c));
            b.Get("/admin/Post/CategoryShow.aspx?IsOnTop=1&CategoryID=" + c);
            Assert.Equal(1, N("select [IsOnTop] from [Ralnelia_Categorys] where [CategoryID]=" + c));
            // Pinned first in the list, the post form's drop-down and the public sidebar; nothing above it to move up past.
            foreach (string page in new[] { "/admin/Post/CategoryShow.aspx", "/admin/Post/PostAdd.aspx", "/search.aspx?skey=x" })
            {
                string body = b.Get(page);
                Assert.True(body.IndexOf("cb" + u) > 0 && body.IndexOf("cb" + u) < body.IndexOf("cc" + u), page);
            }
            b.Get("/admin/Post/CategoryShow.aspx?Order=up&CategoryID=" + c);
            // The pinned category is already first, so moving it up leaves its OrderID unchanged.
            Assert.Equal(oc, N("select [OrderID] from [Ralnelia_Categorys] where [CategoryID]=" + c));
            // A comma-separated list deletes both categories.
            b.Get("/admin/Post/CategoryShow.aspx?delID=" + a + "," + c);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Categorys] where [CategoryID] in (" + a + "," + c + ")"));
        }

        [Fact]
        public void Comments_ListEditFeaturedDeleteRecounts()
        {
            Browser b = site.Admin();
            string u = U();
            InsertPost("cm" + u);
            int pid = N("select [PostID] from [Ralnelia_Posts] where [Title]=@p0", "cm" + u);
            for (int i = 0; i < 2; i++)
                Q("insert into [Ralnelia_Comments]([CategoryID],[PostID],[UserID],[Nickname],[Content],[IsElite],[PubIP],[PubTime]) values(1,@p0,0,@p1,'hello',0,'127.0.0.1',@p2)", pid, "n" + i + u, DateTime.Now);
            // Nickname and content contain markup, which the list must show HTML-encoded.
            Q("insert into [Ralnelia_Comments]([CategoryID],[PostID],[UserID],[Nickname],[Content],[IsElite],[PubIP],[PubTime]) values(1,@p0,0,@p1,@p2,0,'127.0.0.1',@p3)", pid, "<b>" + u + "</b>", "a<b c" + u, DateTime.Now);
            // A deliberately wrong count: after one of the three comments is deleted, it must be
            // recounted to 2.
            Q("update [Ralnelia_Posts] set [CommentCount]=5 where [PostID]=" + pid);
            int cid = N("select [CommentID] from [Ralnelia_Comments] where [Nickname]=@p0", "n0" + u);
            string list = b.Get("/admin/Post/CommentShow.aspx");
            Assert.Contains("n0" + u, list);
            // The markup appears encoded between tags, not as live elements.
            Assert.Contains(">&lt;b&gt;" + u + "&lt;/b&gt;<", list);
            Assert.Contains(">a&lt;b c" + u + "<", list);
            Assert.Contains("n0" + u, b.Get("/admin/Post/CommentEdit.aspx?CommentID=" + cid));
            b.Submit("/admin/Post/CommentEdit.aspx?CommentID=" + cid, new Form { { "Content", "bye" + u } });
            Assert.Equal("bye" + u, S("select [Content] from [Ralnelia_Comments] where [CommentID]=" + cid));
            b.Get("/admin/Post/CommentShow.aspx?IsElite=1&CommentID=" + cid);
            Assert.Equal(1, N("select [IsElite] from [Ralnelia_Comments] where [CommentID]=" + cid));
            b.Get("/admin/Post/CommentShow.aspx?delID=" + cid);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Comments] where [CommentID]=" + cid));
            Assert.Equal(2, N("select [CommentCount] from [Ralnelia_Posts] where [PostID]=" + pid));
        }

        [Fact]
        public void Tags_AddEditListPagedFeaturedDelete()
        {
            Browser b = site.Admin();
            string u = U();
            // A successful add answers with a page that refers to the tag list.
            Assert.Contains("TagShow.aspx", b.Submit("/admin/Post/TagAdd.aspx", new Form { { "TagText", "ta" + u }, { "HitCount", "3" } }));
            int id = N("select [TagID] from [Ralnelia_Tags] where [TagText]=@p0", "ta" + u);
            Assert.Equal(3, N("select [HitCount] from [Ralnelia_Tags] where [TagID]=" + id));
            // The edit renames the tag and sets its citation count directly.
            b.Submit("/admin/Post/TagEdit.aspx?TagID=" + id, new Form { { "TagText", "tb" + u }, { "CiteCount", "7" } });
            Assert.Equal(7, N("select [CiteCount] from [Ralnelia_Tags] where [TagText]=@p0", "tb" + u));
            string[] titles = new string[21];
            for (int i = 0; i < 21; i++)
            {
                titles[i] = "tl" + u + "_" + i;
                // Direct inserts fill the list past one page.
                Q("insert into [Ralnelia_Tags]([TagLen],[TagText],[HitCount],[CiteCount],[Keywords],[Description],[IsElite],[UpdateTime]) values(5,@p0,0,0,'','',0,@p1)", titles[i], DateTime.Now);
            }
            AssertPaged(b, "/admin/Post/TagShow.aspx", titles);
            b.Get("/admin/Post/TagShow.aspx?IsElite=1&TagID=" + id);
            Assert.Equal(1, N("select [IsElite] from [Ralnelia_Tags] where [TagID]=" + id));
            b.Get("/admin/Post/TagShow.aspx?delID=" + id);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Tags] where [TagID]=" + id));
        }

        [Fact]
        public void Links_AddEditListDeleteWithLinksFile()
        {
            Browser b = site.Admin();
            string u = U();
            b.Submit("/admin/Post/ALinkAdd.aspx", new Form { { "LinkName", "ln" + u }, { "LinkUrl", "http://example.com/" + u } });
            int id = N("select [LinkID] from [Ralnelia_ALinks] where [LinkName]=@p0", "ln" + u);
            // Adding a link rewrites the links script file under the site root.
            Assert.Contains("ln" + u, site.ReadFile("/js/alinks.js"));
            b.Submit("/admin/Post/ALinkEdit.aspx?LinkID=" + id, new Form { { "LinkDes", "d" + u } });
            Assert.Equal("d" + u, S("select [LinkDes] from [Ralnelia_ALinks] where [LinkID]=" + id));
            // The description appears inside the script as a title attribute with an escaped
            // quote.
            Assert.Contains("title=\\\"d" + u, site.ReadFile("/js/alinks.js"));
            Assert.Contains("ALinkEdit.aspx?LinkID=" + id, b.Get("/admin/Post/ALinkShow.aspx"));
            b.Get("/admin/Post/ALinkShow.aspx?delID=" + id);
            Assert.Equal(0, N("select count(*) from [Ralnelia_ALinks] where [LinkID]=" + id));
            // Deleting the link removes it from the script file again.
            Assert.DoesNotContain("ln" + u, site.ReadFile("/js/alinks.js"));
        }

        [Fact]
        public void Attachments_ListedWithPostAndDeleted()
        {
            Browser b = site.Admin();
            string u = U();
            int pid = AddPost(b, "at" + u, null, Png);
            string path = S("select [PicPath] from [Ralnelia_Posts] where [PostID]=" + pid);
            // The uploaded picture gets an attachment row under the same path, tied to the post.
            int att = N("select [AttID] from [Ralnelia_Atts] where [AttPath]=@p0", path);
            Assert.Equal(pid, N("select [PostID] from [Ralnelia_Atts] where [AttID]=" + att));
            string list = b.Get("/admin/Post/AttShow.aspx");
            Assert.Contains(path, list);
            Assert.Contains("at" + u, list);
            b.Get("/admin/Post/AttShow.aspx?delID=" + att);
            Assert.Equal(0, N("select count(*) from [Ralnelia_Atts] where [AttID]=" + att));
            // Deleting the attachment also deletes its file.
            Assert.False(File.Exists(Path.Combine(site.WebRoot, path.TrimStart('/'))));
        }

        [Fact]
        public void Rules_DuplicatesAndShortTagsRefused()
        {
            Browser b = site.Admin();
            string u = U();
            b.Submit("/admin/Post/PageAdd.aspx", new Form { { "Title", "a" + u }, { "VisitFile", "al" + u } });
            // A second page with the same alias is refused, and only the first row exists.
            Assert.Contains("别名重复", b.Submit("/admin/Post/PageAdd.aspx", new Form { { "Title", "b" + u }, { "VisitFile", "al" + u } }));
            Assert.Equal(1, N("select count(*) from [Ralnelia_Posts] where [VisitFile]=@p0", "al" + u));

            AddCategory(b, "n" + u);
            Assert.Contains("名称已经存在", b.Submit("/admin/Post/CategoryAdd.aspx", new Form { { "CategoryName", "n" + u }, { "CategoryDir", "o" + u } }));
            // The alias differs only in letter case and is still refused, so the alias check
            // ignores case.
            Assert.Contains("别名已经存在", b.Submit("/admin/Post/CategoryAdd.aspx", new Form { { "CategoryName", "m" + u }, { "CategoryDir", "N" + u.ToUpper() } }));
            // Neither refused category was saved.
            Assert.Equal(0, N("select count(*) from [Ralnelia_Categorys] where [CategoryName]=@p0 or [CategoryDir]=@p1", "m" + u, "o" + u));

            // A one-character tag is refused.
            Assert.Contains("标签词不复合要求", b.Submit("/admin/Post/TagAdd.aspx", new Form { { "TagText", "z" } }));
            b.Submit("/admin/Post/TagAdd.aspx", new Form { { "TagText", "t" + u } });
            Assert.Contains("名称已经存在", b.Submit("/admin/Post/TagAdd.aspx", new Form { { "TagText", "t" + u } }));
            Assert.Equal(1, N("select count(*) from [Ralnelia_Tags] where [TagText]=@p0", "t" + u));

            b.Submit("/admin/Post/ALinkAdd.aspx", new Form { { "LinkName", "k" + u } });
            // A link whose name already exists is refused, leaving one row.
            Assert.Contains("名称已经存在", b.Submit("/admin/Post/ALinkAdd.aspx", new Form { { "LinkName", "k" + u } }));
            Assert.Equal(1, N("select count(*) from [Ralnelia_ALinks] where [LinkName]=@p0", "k" + u));
        }
    }
}
