/*
 * Builds the blog's static HTML files from the current theme's templates and database rows, and
 * renders the dynamic search and tag pages with the same list layout. Posts, pages, category
 * lists, monthly archives and the index are each filled by Common, which swaps the shared {$Name$}
 * tokens, and are then written by Ralnelia_System.FileCreate to the path held in their visit URL.
 * Settings, the category table and the shared token dictionary are cached in
 * HttpContext.Current.Items, so they are read once per request. The theme path is cached in a
 * static field for the whole application. gHtmlAll first stores fresh VisitUrl values through
 * UpBuild, then writes posts before category and archive lists, because the lists and sidebar link
 * to the stored VisitUrl. Failures are written to the response with a short code such as H01, and
 * the response is then ended.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 静态生成：用当前主题的模板生成博客页面
    /// </summary>
    public class Ralnelia_Html
    {
        /// <summary>
        /// Null until first read, and shared by every request in the application; UpThemePath
        /// replaces it directly so later templates come from the new theme.
        /// </summary>
        private static string mThemePath = null;

        #region 内部方法
        //当前主题路径，首次从设置读取
        private static string ThemePath
        {
            get
            {
                if (mThemePath == null) mThemePath = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
                return mThemePath;
            }
        }

        //读取设置（本次请求内缓存）
        private static string Cfg(string mName)
        {
            // Items lives only for the current request, and the "rh_" prefix keeps these keys
            // apart from other entries; the stored value must be a string for the cast below.
            object o = HttpContext.Current.Items["rh_" + mName];
            if (o == null)
            {
                o = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration." + mName);
                HttpContext.Current.Items["rh_" + mName] = o;
            }
            return (string)o;
        }

        //读取记录
        private static DataTable Rows(string mSql, params SqlParameter[] mParams)
        {
            // Copies the whole result into a DataTable so the reader can be closed before
            // returning, which also closes the connection opened with CloseConnection in
            // ExecuteReader.
            DataTable dt = new DataTable();
            SqlDataReader sr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, mSql, mParams);
            // Column names and CLR types come from the reader, so callers can index rows by the
            // SQL column names.
            for (int i = 0; i < sr.FieldCount; i++) dt.Columns.Add(sr.GetName(i), sr.GetFieldType(i));
            while (sr.Read())
            {
                object[] v = new object[sr.FieldCount];
                sr.GetValues(v);
                dt.Rows.Add(v);
            }
            sr.Close();
            sr.Dispose();
            return dt;
        }

        /// <summary>
        /// Goes through ToString, so any boxed number or numeric string converts; a DBNull becomes
        /// an empty string and makes Convert throw a FormatException.
        /// </summary>
        private static int Int(object o) { return Convert.ToInt32(o.ToString()); }

        //保存访问地址
        private static void SaveUrl(string mTable, string mKey, object mID, string mUrl)
        {
            // The id passes through Int before being put into the SQL text, and the URL travels as
            // a parameter; table and key names come from the callers as fixed strings.
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [" + mTable + "] set [VisitUrl]=@VisitUrl where [" + mKey + "]=" + Int(mID), new SqlParameter("@VisitUrl", mUrl));
        }

        //按规则生成地址
        private static string Fill(string mDir, string mModel, int mID, string mFile, string mCatDir, DateTime mTime)
        {
            // Tokens are replaced in the model after OutputText; an empty file name falls back to
            // the id. Example: dir "post", model "{dir}/{id}.html", id 12, category dir "news"
            // gives "/post/news/12.html".
            return "/" + mDir + "/" + Ralnelia_Function.OutputText(mModel).Replace("{id}", mID.ToString()).Replace("{file}", mFile == "" ? mID.ToString() : mFile).Replace("{dir}", mCatDir).Replace("{yyyy}", mTime.ToString("yyyy")).Replace("{mm}", mTime.ToString("MM")).Replace("{dd}", mTime.ToString("dd"));
        }

        //第n页的地址
        private static string PageUrl(string mUrl, int n)
        {
            // Page 1 keeps the base URL, so the first page and the sidebar links share one
            // address.
            if (n < 2) return mUrl;
            int i = mUrl.LastIndexOf(".");
            // The suffix goes before the extension only when the last dot comes after the last
            // slash. "/list/a.html" with n=3 gives "/list/a_3.html", while "/a.b/list" gives
            // "/a.b/list_3".
            return i > mUrl.LastIndexOf("/") ? mUrl.Substring(0, i) + "_" + n + mUrl.Substring(i) : mUrl + "_" + n;
        }

        //分类（本次请求内缓存）
        private static DataTable Cats()
        {
            // Ordered pinned first, then by OrderID, then by id; the sidebar, Cat lookups and
            // UpBuild all read this one cached table.
            DataTable dt = (DataTable)HttpContext.Current.Items["rh_cats"];
            if (dt == null)
            {
                dt = Rows("select * from [Ralnelia_Categorys] order by [IsOnTop] desc,[OrderID],[CategoryID]");
                HttpContext.Current.Items["rh_cats"] = dt;
            }
            return dt;
        }

        private static DataRow Cat(int mID)
        {
            // Linear scan of the cached table; returns null for id 0, which marks a page, or for
            // an id that has no row.
            foreach (DataRow c in Cats().Rows) if (Int(c["CategoryID"]) == mID) return c;
            return null;
        }

        private static string CatUrl(DataRow c, string mDir, string mModel)
        {
            // The category directory fills both {file} and {dir}, and the current time fills the
            // date tokens, so any date in a category model reflects the moment of generation.
            return c == null ? "" : Fill(mDir, mModel, Int(c["CategoryID"]), c["CategoryDir"].ToString(), c["CategoryDir"].ToString(), DateTime.Now);
        }

        /// <summary>
        /// Uses the saved settings, whereas UpBuild passes in the new ones.
        /// </summary>
        private static string CatUrl(DataRow c) { return CatUrl(c, Cfg("DirCat"), Cfg("ModelCat")); }

        private static string PostUrl(DataRow r, string mDirPost, string mDirPage, string mModelPost, string mModelPage)
        {
            // CategoryID 0 marks a standalone page, which takes the page directory and model; any
            // other value is a post. A missing category row leaves {dir} empty.
            bool isPost = Int(r["CategoryID"]) != 0;
            DataRow c = Cat(Int(r["CategoryID"]));
            return Fill(isPost ? mDirPost : mDirPage, isPost ? mModelPost : mModelPage, Int(r["PostID"]), r["VisitFile"].ToString(), c == null ? "" : c["CategoryDir"].ToString(), Convert.ToDateTime(r["AddTime"]));
        }

        //按月分组，新的在前
        private static SortedDictionary<string, List<DataRow>> Months(DataTable dt)
        {
            // The comparer reverses ordinal order, so the "yyyyMM" keys run newest month first;
            // rows within a month keep the table's order.
            SortedDictionary<string, List<DataRow>> m = new SortedDictionary<string, List<DataRow>>(Comparer<string>.Create((a, b) => string.CompareOrdinal(b, a)));
            foreach (DataRow r in dt.Rows)
            {
                string k = Convert.ToDateTime(r["AddTime"]).ToString("yyyyMM");
                if (!m.ContainsKey(k)) m[k] = new List<DataRow>();
                m[k].Add(r);
            }
            return m;
        }

        private static string ArcUrl(List<DataRow> mRows)
        {
            // All rows in a group share year and month, so the first row's time fills {yyyy} and
            // {mm}; id 0 with an empty file name makes both {id} and {file} "0".
            return Fill(Cfg("DirArc"), Cfg("ModelArc"), 0, "", "", Convert.ToDateTime(mRows[0]["AddTime"]));
        }
        #endregion

        #region 模板公共标签
        //替换公共标签：标签(Labels)、网站设置、侧栏列表
        private static string Common(string mTpl, string mKeywords, string mDescription)
        {
            // Built once per request. Labels go in first, and the site settings and generated
            // lists then overwrite any label that has the same name.
            Dictionary<string, string> d = (Dictionary<string, string>)HttpContext.Current.Items["rh_common"];
            if (d == null)
            {
                d = new Dictionary<string, string>();
                foreach (DataRow r in Rows("select * from [Ralnelia_Labels] order by [OrderID]").Rows) d[r["LabelName"].ToString()] = Ralnelia_Function.OutputText(r["LabelContent"].ToString());
                foreach (string n in new string[] { "SiteTitle", "SubTitle", "SiteUrl", "SiteKey", "SiteDes" }) d[n] = Cfg(n);
                d["ThemePath"] = ThemePath;
                string s = "<ul>";
                foreach (DataRow c in Cats().Rows) s = s + "<li><a href=\"" + CatUrl(c) + "\">" + c["CategoryName"] + "</a></li>";
                d["CategoryList"] = s + "</ul>";
                s = "<ul>";
                // Links use the stored VisitUrl, so they reflect whatever URLs were saved before
                // this dictionary was built; UpBuild removes the cached dictionary so that it gets
                // rebuilt.
                foreach (DataRow r in Rows("select top 10 [Title],[VisitUrl] from [Ralnelia_Posts] where [CategoryID]<>0 order by [PostID] desc").Rows) s = s + "<li><a href=\"" + r["VisitUrl"] + "\">" + r["Title"] + "</a></li>";
                d["NewPosts"] = s + "</ul>";
                s = "<ul>";
                foreach (KeyValuePair<string, List<DataRow>> m in Months(Rows("select [PostID],[AddTime] from [Ralnelia_Posts] where [CategoryID]<>0")))
                {
                    // Shows the month of the group's first row with the number of posts in that
                    // month.
                    s = s + "<li><a href=\"" + ArcUrl(m.Value) + "\">" + Convert.ToDateTime(m.Value[0]["AddTime"]).ToString("yyyy年MM月") + "</a> (" + m.Value.Count + ")</li>";
                }
                d["ArchiveList"] = s + "</ul>";
                s = "";
                foreach (DataRow r in Rows("select top 30 [TagText] from [Ralnelia_Tags] order by [IsElite] desc,[CiteCount] desc").Rows)
                {
                    // Tags link to the dynamic tags.aspx page with the tag text URL-encoded, and
                    // no static file is made for them.
                    s = s + "<a href=\"/tags.aspx?t=" + HttpUtility.UrlEncode(Ralnelia_Function.OutputText(r["TagText"].ToString())) + "\">" + r["TagText"] + "</a> ";
                }
                d["TagList"] = s;
                HttpContext.Current.Items["rh_common"] = d;
            }
            foreach (KeyValuePair<string, string> kv in d) mTpl = mTpl.Replace("{$" + kv.Key + "$}", kv.Value);
            // Keywords and Description are replaced last, with the values for this page rather
            // than cached ones.
            return mTpl.Replace("{$Keywords$}", mKeywords).Replace("{$Description$}", mDescription);
        }

        private static string Template(string mName)
        {
            // ThemePath is concatenated directly, so it has to end with a path separator for the
            // template path to resolve.
            return Ralnelia_System.TemplateRead(ThemePath + "template/" + mName + ".html");
        }
        #endregion

        #region 列表页
        //列表页第mPage页：ListTitle、PostList、PageBar
        private static string ListPage(string mTpl, string mTitle, DataRow[] mRows, int mPage, Func<int, string> mLink, string mKeywords, string mDes)
        {
            // Ten posts per page, and always at least one page. Example: 23 rows gives (23+9)/10 =
            // 3 pages, and page 3 shows indexes 20 to 22.
            int n = Math.Max(1, (mRows.Length + 9) / 10);
            string strList = "";
            // The i >= 0 check makes a page below 1 produce an empty list, and a page past the end
            // also yields no items.
            for (int i = (mPage - 1) * 10; i >= 0 && i < mRows.Length && i < mPage * 10; i++)
            {
                DataRow r = mRows[i];
                DataRow c = Cat(Int(r["CategoryID"]));
                strList = strList + "<div class=\"item\">\r\n<h2><a href=\"" + r["VisitUrl"] + "\">" + r["Title"] + "</a></h2>\r\n";
                strList = strList + "<p class=\"info\">" + Convert.ToDateTime(r["AddTime"]).ToString("yyyy-MM-dd HH:mm") + (c == null ? "" : " | <a href=\"" + CatUrl(c) + "\">" + c["CategoryName"] + "</a>") + "</p>\r\n";
                strList = strList + "<div class=\"intro\">" + Ralnelia_Function.OutputText(r["Intro"].ToString()) + "</div>\r\n</div>\r\n";
            }
            string strBar = "";
            if (n > 1)
            {
                strBar = "<div class=\"pagebar\">";
                // The current page is shown bold without a link; every other page number links
                // through mLink.
                for (int i = 1; i <= n; i++) strBar = strBar + (i == mPage ? "<b>" + i + "</b> " : "<a href=\"" + mLink(i) + "\">" + i + "</a> ");
                strBar = strBar + "</div>";
            }
            // Common runs first so that shared tokens are filled before the list title, page bar
            // and post list are inserted.
            return Common(Template(mTpl), mKeywords, mDes).Replace("{$ListTitle$}", mTitle).Replace("{$PageBar$}", strBar).Replace("{$PostList$}", strList);
        }

        //生成列表的所有页
        private static void WriteList(string mTpl, string mTitle, DataRow[] mRows, string mUrl, string mKeywords, string mDes)
        {
            int n = Math.Max(1, (mRows.Length + 9) / 10);
            // The same PageUrl closure gives both each file's path and the page bar links, so
            // written files and links match.
            for (int p = 1; p <= n; p++) Ralnelia_System.FileCreate(ListPage(mTpl, mTitle, mRows, p, i => PageUrl(mUrl, i), mKeywords, mDes), PageUrl(mUrl, p));
        }

        private static void WriteIndex()
        {
            // Only posts (CategoryID not 0), pinned first and then newest; extra pages go to
            // /index_2.html and so on.
            WriteList("index", "最新日志", Rows("select * from [Ralnelia_Posts] where [CategoryID]<>0 order by [IsTop] desc,[PostID] desc").Select(), "/index.html", Cfg("SiteKey"), Cfg("SiteDes"));
        }

        private static void WriteCategory(DataRow c)
        {
            string url = CatUrl(c);
            // The category's URL is saved before its pages are written, so the stored address
            // matches the files.
            SaveUrl("Ralnelia_Categorys", "CategoryID", c["CategoryID"], url);
            WriteList("list", c["CategoryName"].ToString(), Rows("select * from [Ralnelia_Posts] where [CategoryID]=" + Int(c["CategoryID"]) + " order by [PostID] desc").Select(), url, c["Keywords"].ToString(), c["Description"].ToString());
        }

        private static void WriteArchives()
        {
            // Rows are ordered newest id first, and Months keeps that order inside each month's
            // list.
            foreach (KeyValuePair<string, List<DataRow>> m in Months(Rows("select * from [Ralnelia_Posts] where [CategoryID]<>0 order by [PostID] desc")))
            {
                WriteList("list", Convert.ToDateTime(m.Value[0]["AddTime"]).ToString("yyyy年MM月"), m.Value.ToArray(), ArcUrl(m.Value), Cfg("SiteKey"), Cfg("SiteDes"));
            }
        }
        #endregion

        #region 日志、页面
        private static void WritePost(DataRow r)
        {
            int id = Int(r["PostID"]);
            bool isPost = Int(r["CategoryID"]) != 0;
            // The URL is computed and saved before anything is rendered, so the sidebar built
            // later in this call can already link to it.
            string url = PostUrl(r, Cfg("DirPost"), Cfg("DirPage"), Cfg("ModelPost"), Cfg("ModelPage"));
            SaveUrl("Ralnelia_Posts", "PostID", id, url);
            DataRow c = Cat(Int(r["CategoryID"]));
            //标签
            string strTags = "";
            // Keywords are comma separated, and blank entries are skipped after trimming.
            foreach (string k in r["Keywords"].ToString().Split(','))
            {
                if (k.Trim() != "") strTags = strTags + "<a href=\"/tags.aspx?t=" + HttpUtility.UrlEncode(Ralnelia_Function.OutputText(k.Trim())) + "\">" + k.Trim() + "</a> ";
            }
            //评论列表
            string strComments = "";
            foreach (DataRow m in Rows("select * from [Ralnelia_Comments] where [PostID]=" + id + " order by [CommentID]").Rows)
            {
                // Comment nickname and text are HTML-encoded after OutputText; the post's own
                // fields below are inserted as they come.
                strComments = strComments + "<div class=\"comment\"><p class=\"info\"><b>" + HttpUtility.HtmlEncode(Ralnelia_Function.OutputText(m["Nickname"].ToString())) + "</b> " + Convert.ToDateTime(m["PubTime"]).ToString("yyyy-MM-dd HH:mm") + "</p>";
                strComments = strComments + "<p>" + HttpUtility.HtmlEncode(Ralnelia_Function.OutputText(m["Content"].ToString())) + "</p></div>\r\n";
            }
            //评论表单
            string strForm = "";
            // A nonzero IsComment adds the form; returnURL carries this post's address to the
            // handler that saves the comment.
            if (Int(r["IsComment"]) != 0)
            {
                strForm = "<form method=\"post\" action=\"/common/commentsave.aspx\">\r\n<input type=\"hidden\" name=\"id\" value=\"" + id + "\" /><input type=\"hidden\" name=\"returnURL\" value=\"" + url + "\" />\r\n";
                strForm = strForm + "<p>昵称 <input type=\"text\" name=\"iNickName\" maxlength=\"20\" /></p>\r\n<p><textarea name=\"iContent\" rows=\"5\" cols=\"60\"></textarea></p>\r\n";
                strForm = strForm + "<p>验证码 <input type=\"text\" name=\"mcode\" size=\"6\" /> <img src=\"/common/scode.aspx\" alt=\"\" /> <input type=\"submit\" value=\"发表评论\" /></p>\r\n</form>";
            }
            // Posts use the "post" template and pages use the "page" template.
            string t = Common(Template(isPost ? "post" : "page"), r["Keywords"].ToString(), r["Description"].ToString());
            t = t.Replace("{$PostID$}", id.ToString()).Replace("{$Title$}", r["Title"].ToString()).Replace("{$AddTime$}", Convert.ToDateTime(r["AddTime"]).ToString("yyyy-MM-dd HH:mm"));
            t = t.Replace("{$CategoryName$}", c == null ? "" : c["CategoryName"].ToString()).Replace("{$CategoryUrl$}", CatUrl(c)).Replace("{$Tags$}", strTags);
            // View and comment counts are loaded by scripts when the page is viewed, so the static
            // file does not need rebuilding when they change.
            t = t.Replace("{$ViewCount$}", "<script src=\"/common/viewcount.aspx?id=" + id + "&tj=1\"></script>").Replace("{$CommentCount$}", "<script src=\"/common/commentcount.aspx?id=" + id + "\"></script>");
            t = t.Replace("{$CommentList$}", strComments).Replace("{$CommentForm$}", strForm).Replace("{$Content$}", Ralnelia_Function.OutputText(r["Content"].ToString()));
            Ralnelia_System.FileCreate(t, url);
        }

        #region 生成一篇日志或页面（0：最新一篇），日志同时生成首页
        public static void HtmlPost(int mPostID)
        {
            try
            {
                // An id of 0 takes the newest row by PostID, which may be a page.
                DataTable dt = Rows(mPostID == 0 ? "select top 1 * from [Ralnelia_Posts] order by [PostID] desc" : "select * from [Ralnelia_Posts] where [PostID]=" + mPostID);
                if (dt.Rows.Count == 0) return;
                WritePost(dt.Rows[0]);
                // The index is rebuilt only for a post, because pages never appear in it.
                if (Int(dt.Rows[0]["CategoryID"]) != 0) WriteIndex();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion
        #endregion

        #region 友情链接 /js/alinks.js
        public static void creat_alinks()
        {
            try
            {
                string s = "<ul class=\"alinks\">";
                foreach (DataRow r in Rows("select * from [Ralnelia_ALinks] order by [LinkID]").Rows)
                {
                    s = s + "<li><a href=\"" + r["LinkUrl"] + "\" title=\"" + r["LinkDes"] + "\" target=\"_blank\">" + r["LinkName"] + "</a></li>\r\n";
                }
                s = s + "</ul>";
                // The list is turned into a JavaScript string literal for document.write.
                // Backslashes are escaped first so the escapes added for quotes are not doubled;
                // CR is dropped and LF becomes \n.
                Ralnelia_System.FileCreate("document.write(\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\");", "/js/alinks.js");
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 生成
        private static void Done(string turl)
        {
            // Shows an alert, then sends the browser to turl.
            HttpContext.Current.Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，生成完成！\\n');window.location.href='" + turl + "';</script>");
        }

        //全部：日志、页面、分类、归档、首页、链接
        public static void gHtmlAll(string turl)
        {
            try
            {
                // Recomputes and stores every visit URL with the current settings before any file
                // is written.
                UpBuild(Cfg("DirPost"), Cfg("DirPage"), Cfg("DirCat"), Cfg("DirArc"), Cfg("ModelPost"), Cfg("ModelPage"), Cfg("ModelCat"), Cfg("ModelArc"));
                // Every post and page is written in id order, saving each one's URL.
                foreach (DataRow r in Rows("select * from [Ralnelia_Posts] order by [PostID]").Rows) WritePost(r);
                foreach (DataRow c in Cats().Rows) WriteCategory(c);
                WriteArchives();
                WriteIndex();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            creat_alinks();
            Done(turl);
        }

        public static void gHtmlIndex(string turl)
        {
            try
            {
                WriteIndex();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            Done(turl);
        }

        //分类（0：所有分类）
        public static void gHtmlCategory(string turl, int mCategoryID)
        {
            try
            {
                foreach (DataRow c in Cats().Rows)
                {
                    if (mCategoryID == 0 || Int(c["CategoryID"]) == mCategoryID) WriteCategory(c);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            Done(turl);
        }
        #endregion

        #region 地址规则更改：重算所有访问地址
        /// <summary>
        /// Takes the directory and model settings as arguments so URLs can be recomputed for new
        /// rules; only the stored URLs change, and no file is written here.
        /// </summary>
        public static void UpBuild(string mDirPost, string mDirPage, string mDirCat, string mDirArc, string mModelPost, string mModelPage, string mModelCat, string mModelArc)
        {
            try
            {
                // Drops the cached sidebar so that, later in this request, it is rebuilt from the
                // new URLs.
                HttpContext.Current.Items.Remove("rh_common");
                // Reads only the four columns that PostUrl uses.
                foreach (DataRow r in Rows("select [PostID],[CategoryID],[VisitFile],[AddTime] from [Ralnelia_Posts]").Rows)
                {
                    SaveUrl("Ralnelia_Posts", "PostID", r["PostID"], PostUrl(r, mDirPost, mDirPage, mModelPost, mModelPage));
                }
                foreach (DataRow c in Cats().Rows) SaveUrl("Ralnelia_Categorys", "CategoryID", c["CategoryID"], CatUrl(c, mDirCat, mModelCat));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H06<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 主题更改
        /// <summary>
        /// Takes effect at the next template read; the cached shared tokens for this request keep
        /// the old ThemePath.
        /// </summary>
        public static void UpThemePath(string mThemePath)
        {
            Ralnelia_Html.mThemePath = mThemePath;
        }
        #endregion

        #region 搜索、标签（动态页）
        public static string Search(string mKey, int mPage)
        {
            // The key is wrapped in % and sent as a parameter, so it matches anywhere in the title
            // or the content.
            return Found("([Title] like @Key or [Content] like @Key)", mKey, "搜索：", "/search.aspx?skey=", mPage);
        }

        public static string Tags(string mTag, int mPage)
        {
            // LIKE also matches substrings, so rows are filtered again to an exact,
            // case-insensitive match on a trimmed keyword. Example: tag "net" passes LIKE on
            // "dotnet,web", but the predicate rejects that row.
            return Found("[Keywords] like @Key", mTag, "标签：", "/tags.aspx?t=", mPage, r => Array.Exists(r["Keywords"].ToString().Split(','), k => string.Compare(k.Trim(), mTag, true) == 0));
        }

        //符合条件的日志列表页（mMatch 再筛选）
        private static string Found(string mWhere, string mKey, string mTitle, string mLink, int mPage, Predicate<DataRow> mMatch = null)
        {
            string strRetuen = "";
            try
            {
                // Only posts, newest first; the where text from the caller is appended after the
                // post filter.
                DataRow[] rows = Rows("select * from [Ralnelia_Posts] where [CategoryID]<>0 and " + mWhere + " order by [PostID] desc", new SqlParameter("@Key", "%" + mKey + "%")).Select();
                if (mMatch != null) rows = Array.FindAll(rows, mMatch);
                // The page is clamped to at least 1. Page links point back to the dynamic page
                // with the key URL-encoded, and the HTML is returned rather than written to a
                // file.
                strRetuen = ListPage("list", mTitle + mKey, rows, Math.Max(1, mPage), i => mLink + HttpUtility.UrlEncode(Ralnelia_Function.OutputText(mKey)) + "&Page=" + i, Cfg("SiteKey"), Cfg("SiteDes"));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("H07<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }
        #endregion
    }
}
