/*
 * Renders the admin HTML tables for posts, pages, categories, comments, tags, external links,
 * attachments and label blocks. It also runs maintenance: reordering categories, recounting stored
 * totals, recording keywords as tags and reconciling uploaded files with the attachment table. The
 * private helpers wrap the SQL helper and build table heads, cells, checkboxes and javascript
 * links. The paged lists share one pattern: count rows, clamp the page with PageFix, advance the
 * reader past earlier pages with Skip, then read at most PageSize rows. Action links point back to
 * the same page with query strings such as delID, IsTop or Order. Each public method sends
 * exceptions to Error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 后台内容管理：日志、页面、分类、评论、标签、外链、附件、标签块
    /// </summary>
    public class Ralnelia_Blog
    {
        /// <summary>
        /// Rows per page; PageFix, PageBar, Skip and every paged loop rely on this same value, so
        /// changing it moves all of them together.
        /// </summary>
        private const int PageSize = 20;
        /// <summary>
        /// Opening tag for each data row, with a hover background; rows built from it are closed
        /// with "&lt;/tr&gt;" by the caller.
        /// </summary>
        private const string TR = "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";

        #region 公用
        private static string Conn { get { return Ralnelia_SqlHelper.DbConnectionString; } }

        private static SqlDataReader Reader(string sql, params SqlParameter[] p)
        {
            return Ralnelia_SqlHelper.ExecuteReader(Conn, CommandType.Text, sql, p);
        }

        /// <summary>
        /// Returns the first column of the first row as an integer by going through ToString; used
        /// for count(*) queries.
        /// </summary>
        private static int Count(string sql, params SqlParameter[] p)
        {
            return Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Conn, CommandType.Text, sql, p).ToString());
        }

        private static void Exec(string sql, params SqlParameter[] p)
        {
            Ralnelia_SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, sql, p);
        }

        /// <summary>
        /// Writes the code and message to the response, then ends it, so the admin page shows this
        /// text instead of the partly built table.
        /// </summary>
        private static void Error(string mCode, Exception ex)
        {
            HttpContext.Current.Response.Write(mCode + "<br/>" + ex.Message);
            HttpContext.Current.Response.End();
        }

        //表头
        private static string Head(params string[] mTitles)
        {
            string s = "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n<tr>";
            foreach (string t in mTitles)
            {
                s = s + "<td class=\"stitle\">" + t + "</td>";
            }
            return s + "</tr>\r\n";
        }

        private static string Td(object mText)
        {
            return "<td class=\"srow\" >" + mText + "</td>";
        }

        /// <summary>
        /// Every row checkbox shares the name "ids"; the bulk-action links append the result of the
        /// client function iids() to their URL expression.
        /// </summary>
        private static string Box(object mID)
        {
            return "<input type=\"checkbox\" name=\"ids\" value=\"" + mID + "\" />";
        }

        //iurl 链接，mJs 为脚本表达式
        private static string Go(string mText, string mJs)
        {
            return "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl(" + mJs + ");return false;\" >" + mText + "</a>";
        }

        //itip 确认链接
        private static string Tip(string mText, string mJs)
        {
            return "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除吗？'," + mJs + ");return false;\" >" + mText + "</a>";
        }

        //标记切换链接：mName=1|0&mKey=ID
        private static string Flag(int mValue, string mOn, string mOff, string mName, string mKey, object mID, string mTail)
        {
            return Go(mValue == 1 ? mOff : mOn, "'?" + mName + "=" + (1 - mValue) + "&" + mKey + "=" + mID + mTail + "'");
        }

        //分页条
        private static string PageBar(int mCount, int mPage, string mUrl)
        {
            string s = "<div class=\"pagebar\">共 " + mCount + " 条&nbsp;";
            int pages = (mCount + PageSize - 1) / PageSize;
            for (int i = 1; i <= pages; i++)
            {
                s = s + (i == mPage ? "<b>" + i + "</b>" : "<a href=\"" + mUrl + i + "\">" + i + "</a>");
            }
            return s + "</div>\r\n";
        }

        /// <summary>
        /// Clamps the requested page into 1..pages, with at least one page. Examples: 0 rows gives
        /// 1; page 9 with 41 rows gives 3; page 0 or a negative page gives 1.
        /// </summary>
        private static int PageFix(int mCount, int mPage)
        {
            int pages = Math.Max(1, (mCount + PageSize - 1) / PageSize);
            return Math.Max(1, Math.Min(mPage, pages));
        }

        //跳过前面的页
        private static void Skip(SqlDataReader sr, int mPage)
        {
            for (int i = 0; i < (mPage - 1) * PageSize && sr.Read(); i++) { }
        }

        //编号与名称对照
        private static Dictionary<int, string> Names(string sql)
        {
            Dictionary<int, string> d = new Dictionary<int, string>();
            SqlDataReader sr = Reader(sql);
            while (sr.Read())
            {
                d[Convert.ToInt32(sr[0].ToString())] = sr[1].ToString();
            }
            sr.Close();
            return d;
        }

        /// <summary>
        /// Looks up the display name for an id read from a row; an id missing from the map shows
        /// "-".
        /// </summary>
        private static string Name(Dictionary<int, string> d, object mID)
        {
            int id = Convert.ToInt32(mID.ToString());
            return d.ContainsKey(id) ? d[id] : "-";
        }

        /// <summary>
        /// Anything that is not a DateTime, such as DBNull, renders as an empty cell.
        /// </summary>
        private static string Time(object mTime)
        {
            return mTime is DateTime ? ((DateTime)mTime).ToString("yyyy-MM-dd HH:mm") : "";
        }

        /// <summary>
        /// An empty URL gives plain text instead of a link.
        /// </summary>
        private static string Link(object mText, object mUrl)
        {
            return mUrl.ToString().Length > 0 ? "<a href=\"" + mUrl + "\" target=\"_blank\">" + mText + "</a>" : mText.ToString();
        }
        #endregion

        #region 日志管理 - 日志列表
        /// <summary>
        /// List mode: passing a null key tells PostTable to show the unfiltered list with the top
        /// and elite toggles.
        /// </summary>
        public static string PostList(int mPage)
        {
            return PostTable(null, mPage);
        }

        //搜索日志标题
        public static string PostSearch(string mKey, int mPage)
        {
            return PostTable(mKey, mPage);
        }

        /// <summary>
        /// Shared renderer for the post list and the title search; mKey null selects list mode.
        /// </summary>
        private static string PostTable(string mKey, int mPage)
        {
            string strRetuen = "";
            try
            {
                // Only null means list mode. An empty key still searches, and the pattern "%%"
                // matches every non-null title.
                bool list = mKey == null;
                // Rows with CategoryID 0 are the standalone pages shown by PageList, so they are
                // excluded from posts.
                string where = "[CategoryID]<>0" + (list ? "" : " and [Title] like @Key");
                // The key is carried in action links as "skey=...&". Apostrophes are encoded as
                // %27 because the URL ends up inside a single-quoted javascript string.
                string q = list ? "" : "skey=" + HttpUtility.UrlEncode(mKey).Replace("'", "%27") + "&";
                // A factory builds fresh parameter objects for each of the two queries instead of
                // sharing one array. The key goes through InputText so quotes match their entity
                // form.
                Func<SqlParameter[]> ps = () => list ? new SqlParameter[0] : new SqlParameter[] { new SqlParameter("@Key", "%" + Ralnelia_Function.InputText(mKey) + "%") };
                int count = Count("select count(*) from [Ralnelia_Posts] where " + where, ps());
                // Clamped before building tail so every link and the pager carry a page that
                // exists.
                mPage = PageFix(count, mPage);
                string tail = "&Page=" + mPage;
                Dictionary<int, string> cats = Names("select [CategoryID],[CategoryName] from [Ralnelia_Categorys]");
                strRetuen = strRetuen + Head("选择", "标题", "分类", "浏览/评论", "发布时间", "操作");
                // Top posts come first, then the newest; Skip and the loop page through this same
                // order.
                SqlDataReader sr = Reader("select * from [Ralnelia_Posts] where " + where + " order by [IsTop] desc,[PostID] desc", ps());
                Skip(sr, mPage);
                for (int n = 0; n < PageSize && sr.Read(); n++)
                {
                    int isTop = Convert.ToInt32(sr["IsTop"].ToString());
                    int isElite = Convert.ToInt32(sr["IsElite"].ToString());
                    string mark = (isTop == 1 ? "<span class=\"red\">[顶]</span>" : "") + (isElite == 1 ? "<span class=\"red\">[精]</span>" : "");
                    strRetuen = strRetuen + TR + Td(Box(sr["PostID"])) + Td(mark + Link(sr["Title"], sr["VisitUrl"])) + Td(Name(cats, sr["CategoryID"]));
                    strRetuen = strRetuen + Td(sr["ViewCount"] + "/" + sr["CommentCount"]) + Td(Time(sr["AddTime"])) + "<td class=\"srow\" >";
                    // Top and elite toggles appear only in list mode; search rows get only edit
                    // and delete.
                    if (list)
                    {
                        strRetuen = strRetuen + Flag(isTop, "置顶", "取消置顶", "IsTop", "PostID", sr["PostID"], tail);
                        strRetuen = strRetuen + Flag(isElite, "精华", "取消精华", "IsElite", "PostID", sr["PostID"], tail);
                    }
                    // Edit carries the page and, when searching, "&skey=..." without the trailing
                    // ampersand, so PostEdit.aspx receives both values.
                    strRetuen = strRetuen + Go("编辑", "'PostEdit.aspx?PostID=" + sr["PostID"] + tail + (list ? "" : "&" + q.TrimEnd('&')) + "'");
                    // Example in search mode: "?skey=abc&delID=5&Page=2", which keeps the search
                    // after the delete.
                    strRetuen = strRetuen + Tip("删除", "'?" + q + "delID=" + sr["PostID"] + tail + "'");
                    strRetuen = strRetuen + "</td></tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">";
                // Bulk delete splices the selected ids into the javascript string:
                // "'?delID='+iids()+'&Page=2'".
                strRetuen = strRetuen + Tip("删除选中", "'?" + q + "delID='+iids()+'" + tail + "'");
                if (list)
                {
                    strRetuen = strRetuen + Go("置顶选中", "'?IsTop=1&PostID='+iids()+'" + tail + "'") + Go("取消置顶", "'?IsTop=0&PostID='+iids()+'" + tail + "'");
                    strRetuen = strRetuen + Go("精华选中", "'?IsElite=1&PostID='+iids()+'" + tail + "'") + Go("取消精华", "'?IsElite=0&PostID='+iids()+'" + tail + "'");
                }
                // Pager links are built as "?skey=abc&Page=" plus the number, or "?Page=" plus the
                // number in list mode.
                strRetuen = strRetuen + "</div>\r\n" + PageBar(count, mPage, "?" + q + "Page=");
            }
            catch (Exception ex)
            {
                Error("B01", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 页面管理 - 页面列表
        /// <summary>
        /// Lists every standalone page (CategoryID 0) in one unpaged table; the alias column shows
        /// VisitFile.
        /// </summary>
        public static string PageList()
        {
            string strRetuen = "";
            try
            {
                strRetuen = strRetuen + Head("选择", "标题", "别名", "发布时间", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_Posts] where [CategoryID]=0 order by [PostID] desc");
                while (sr.Read())
                {
                    strRetuen = strRetuen + TR + Td(Box(sr["PostID"])) + Td(Link(sr["Title"], sr["VisitUrl"])) + Td(sr["VisitFile"]) + Td(Time(sr["AddTime"]));
                    strRetuen = strRetuen + Td(Go("编辑", "'PageEdit.aspx?PostID=" + sr["PostID"] + "'") + Tip("删除", "'?delID=" + sr["PostID"] + "'")) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">" + Tip("删除选中", "'?delID='+iids()") + "</div>\r\n";
            }
            catch (Exception ex)
            {
                Error("B02", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 分类管理
        #region 分类列表
        /// <summary>
        /// Rows are sorted top-first, then by OrderID and CategoryID. CategoryDrop and
        /// CategoryOrder use the same order, so up and down move relative to what is displayed.
        /// </summary>
        public static string CategoryList()
        {
            string strRetuen = "";
            try
            {
                strRetuen = strRetuen + Head("选择", "名称", "别名", "日志/评论", "排序", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_Categorys] order by [IsOnTop] desc,[OrderID],[CategoryID]");
                while (sr.Read())
                {
                    object id = sr["CategoryID"];
                    int isOnTop = Convert.ToInt32(sr["IsOnTop"].ToString());
                    strRetuen = strRetuen + TR + Td(Box(id)) + Td((isOnTop == 1 ? "<span class=\"red\">[顶]</span>" : "") + Link(sr["CategoryName"], sr["VisitUrl"])) + Td(sr["CategoryDir"]);
                    strRetuen = strRetuen + Td(sr["PostCount"] + "/" + sr["CommentCount"]) + Td(Go("上移", "'?Order=up&CategoryID=" + id + "'") + Go("下移", "'?Order=down&CategoryID=" + id + "'"));
                    strRetuen = strRetuen + Td(Flag(isOnTop, "置顶", "取消置顶", "IsOnTop", "CategoryID", id, "") + Go("编辑", "'CategoryEdit.aspx?CategoryID=" + id + "'") + Tip("删除", "'?delID=" + id + "'")) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">" + Tip("删除选中", "'?delID='+iids()");
                strRetuen = strRetuen + Go("置顶选中", "'?IsOnTop=1&CategoryID='+iids()") + Go("取消置顶", "'?IsOnTop=0&CategoryID='+iids()") + "</div>\r\n";
            }
            catch (Exception ex)
            {
                Error("B03", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 分类下拉框
        /// <summary>
        /// Builds the category select box in display order, marking the option whose id equals
        /// mCategoryID; with no match, no option is selected.
        /// </summary>
        public static string CategoryDrop(int mCategoryID)
        {
            string strRetuen = "<select name=\"CategoryID\">";
            try
            {
                SqlDataReader sr = Reader("select [CategoryID],[CategoryName] from [Ralnelia_Categorys] order by [IsOnTop] desc,[OrderID],[CategoryID]");
                while (sr.Read())
                {
                    int id = Convert.ToInt32(sr["CategoryID"].ToString());
                    strRetuen = strRetuen + "<option value=\"" + id + "\"" + (id == mCategoryID ? " selected=\"selected\"" : "") + ">" + sr["CategoryName"] + "</option>";
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                Error("B04", ex);
            }
            return strRetuen + "</select>";
        }
        #endregion

        #region 分类排序：与相邻分类交换排序号
        /// <summary>
        /// Loads categories in display order, finds the given id and swaps its OrderID with the row
        /// above ("up", ignoring case) or below (any other value). Example: A (order 1) then B
        /// (order 2); "down" on A gives i=0 and j=1, so A gets 2 and B gets 1.
        /// </summary>
        public static void CategoryOrder(string mOrder, int mCategoryID)
        {
            try
            {
                List<int[]> list = new List<int[]>();
                SqlDataReader sr = Reader("select [CategoryID],[OrderID] from [Ralnelia_Categorys] order by [IsOnTop] desc,[OrderID],[CategoryID]");
                while (sr.Read())
                {
                    list.Add(new int[] { Convert.ToInt32(sr[0].ToString()), Convert.ToInt32(sr[1].ToString()) });
                }
                sr.Close();
                int i = list.FindIndex(x => x[0] == mCategoryID);
                int j = string.Compare(mOrder, "up", true) == 0 ? i - 1 : i + 1;
                // Does nothing for an unknown id, for "up" on the first row, or for "down" on the
                // last row.
                if (i < 0 || j < 0 || j >= list.Count) return;
                Exec("update [Ralnelia_Categorys] set [OrderID]=" + list[j][1] + " where [CategoryID]=" + list[i][0]);
                Exec("update [Ralnelia_Categorys] set [OrderID]=" + list[i][1] + " where [CategoryID]=" + list[j][0]);
            }
            catch (Exception ex)
            {
                Error("B05", ex);
            }
        }
        #endregion
        #endregion

        #region 评论管理 - 评论列表
        /// <summary>
        /// Paged list of comments, newest first, with the title of each comment's post taken from
        /// one map loaded up front.
        /// </summary>
        public static string CommentList(int mPage)
        {
            string strRetuen = "";
            try
            {
                int count = Count("select count(*) from [Ralnelia_Comments]");
                mPage = PageFix(count, mPage);
                string tail = "&Page=" + mPage;
                Dictionary<int, string> posts = Names("select [PostID],[Title] from [Ralnelia_Posts]");
                strRetuen = strRetuen + Head("选择", "昵称", "内容", "所属日志", "时间/IP", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_Comments] order by [CommentID] desc");
                Skip(sr, mPage);
                for (int n = 0; n < PageSize && sr.Read(); n++)
                {
                    object id = sr["CommentID"];
                    int isElite = Convert.ToInt32(sr["IsElite"].ToString());
                    // Stored text is turned back from entities with OutputText and then
                    // HTML-encoded for display.
                    strRetuen = strRetuen + TR + Td(Box(id)) + Td((isElite == 1 ? "<span class=\"red\">[精]</span>" : "") + HttpUtility.HtmlEncode(Ralnelia_Function.OutputText(sr["Nickname"].ToString())));
                    // The content has its markup stripped and is cut to 60 characters before
                    // encoding, so the cell shows a short plain excerpt.
                    strRetuen = strRetuen + Td(HttpUtility.HtmlEncode(Ralnelia_Function.GetDiaryIntro(Ralnelia_Function.OutputText(sr["Content"].ToString()), 60))) + Td(Name(posts, sr["PostID"])) + Td(Time(sr["PubTime"]) + "<br/>" + sr["PubIP"]);
                    strRetuen = strRetuen + Td(Flag(isElite, "精华", "取消精华", "IsElite", "CommentID", id, tail) + Go("编辑", "'CommentEdit.aspx?CommentID=" + id + tail + "'") + Tip("删除", "'?delID=" + id + tail + "'")) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">" + Tip("删除选中", "'?delID='+iids()+'" + tail + "'");
                strRetuen = strRetuen + Go("精华选中", "'?IsElite=1&CommentID='+iids()+'" + tail + "'") + Go("取消精华", "'?IsElite=0&CommentID='+iids()+'" + tail + "'") + "</div>\r\n";
                strRetuen = strRetuen + PageBar(count, mPage, "?Page=");
            }
            catch (Exception ex)
            {
                Error("B06", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 统计更新：按记录重新计算数量
        /// <summary>
        /// Recomputes four stored totals from the actual rows: posts and comments per category,
        /// comments per post, and posts per user. Pages (CategoryID 0) are excluded from the user
        /// count.
        /// </summary>
        public static void CountUpdate()
        {
            try
            {
                Recount("Ralnelia_Categorys", "CategoryID", "PostCount", "select count(*) from [Ralnelia_Posts] where [CategoryID]=");
                Recount("Ralnelia_Categorys", "CategoryID", "CommentCount", "select count(*) from [Ralnelia_Comments] where [CategoryID]=");
                Recount("Ralnelia_Posts", "PostID", "CommentCount", "select count(*) from [Ralnelia_Comments] where [PostID]=");
                Recount("Ralnelia_Users", "UserID", "PostCount", "select count(*) from [Ralnelia_Posts] where [CategoryID]<>0 and [UserID]=");
            }
            catch (Exception ex)
            {
                Error("B07", ex);
            }
        }

        /// <summary>
        /// Reads each row's key and stored value, runs one count query per row and writes only
        /// totals that differ. The comparison is textual: a stored "3" with a count of 3 is left
        /// alone, while a null stored value ("") is always rewritten.
        /// </summary>
        private static void Recount(string mTable, string mKey, string mField, string mCountSql)
        {
            Dictionary<int, string> rows = Names("select [" + mKey + "],[" + mField + "] from [" + mTable + "]");
            foreach (KeyValuePair<int, string> r in rows)
            {
                int n = Count(mCountSql + r.Key);
                if (n.ToString() != r.Value)
                {
                    Exec("update [" + mTable + "] set [" + mField + "]=" + n + " where [" + mKey + "]=" + r.Key);
                }
            }
        }
        #endregion

        #region 标签管理
        #region 标签列表
        /// <summary>
        /// Paged tag list, newest first; each tag links to /tags.aspx with its text turned back
        /// from entities and URL-encoded.
        /// </summary>
        public static string TagList(int mPage)
        {
            string strRetuen = "";
            try
            {
                int count = Count("select count(*) from [Ralnelia_Tags]");
                mPage = PageFix(count, mPage);
                string tail = "&Page=" + mPage;
                strRetuen = strRetuen + Head("选择", "标签", "点击", "引用", "更新时间", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_Tags] order by [TagID] desc");
                Skip(sr, mPage);
                for (int n = 0; n < PageSize && sr.Read(); n++)
                {
                    object id = sr["TagID"];
                    int isElite = Convert.ToInt32(sr["IsElite"].ToString());
                    strRetuen = strRetuen + TR + Td(Box(id)) + Td((isElite == 1 ? "<span class=\"red\">[精]</span>" : "") + Link(sr["TagText"], "/tags.aspx?t=" + HttpUtility.UrlEncode(Ralnelia_Function.OutputText(sr["TagText"].ToString()))));
                    strRetuen = strRetuen + Td(sr["HitCount"]) + Td(sr["CiteCount"]) + Td(Time(sr["UpdateTime"]));
                    strRetuen = strRetuen + Td(Flag(isElite, "精华", "取消精华", "IsElite", "TagID", id, tail) + Go("编辑", "'TagEdit.aspx?TagID=" + id + tail + "'") + Tip("删除", "'?delID=" + id + tail + "'")) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">" + Tip("删除选中", "'?delID='+iids()+'" + tail + "'");
                strRetuen = strRetuen + Go("精华选中", "'?IsElite=1&TagID='+iids()+'" + tail + "'") + Go("取消精华", "'?IsElite=0&TagID='+iids()+'" + tail + "'") + "</div>\r\n";
                strRetuen = strRetuen + PageBar(count, mPage, "?Page=");
            }
            catch (Exception ex)
            {
                Error("B08", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 关键字记入标签：已有则引用数加1，否则新增
        /// <summary>
        /// Splits on commas and trims each piece, skipping texts shorter than 2 characters. An
        /// existing tag gets CiteCount + 1; a new one is inserted with CiteCount 1 and its length.
        /// Example: "a, news ,news" skips "a", inserts "news", then raises its count to 2.
        /// </summary>
        public static void TagsAdd(string mKeywords)
        {
            try
            {
                foreach (string k in (mKeywords ?? "").Split(','))
                {
                    string t = k.Trim();
                    if (t.Length < 2) continue;
                    if (Count("select count(*) from [Ralnelia_Tags] where [TagText]=@TagText", new SqlParameter("@TagText", t)) > 0)
                    {
                        Exec("update [Ralnelia_Tags] set [CiteCount]=[CiteCount]+1 where [TagText]=@TagText", new SqlParameter("@TagText", t));
                    }
                    else
                    {
                        Exec("insert into [Ralnelia_Tags]([TagLen],[TagText],[HitCount],[CiteCount],[Keywords],[Description],[IsElite],[UpdateTime]) values(" + t.Length + ",@TagText,0,1,'','',0,@UpdateTime)", new SqlParameter("@TagText", t), new SqlParameter("@UpdateTime", DateTime.Now));
                    }
                }
            }
            catch (Exception ex)
            {
                Error("B09", ex);
            }
        }
        #endregion
        #endregion

        #region 外链管理 - 外链列表
        /// <summary>
        /// Paged external-link list in id order; delete keeps the page, edit links do not carry it.
        /// </summary>
        public static string ALinkList(int mPage)
        {
            string strRetuen = "";
            try
            {
                int count = Count("select count(*) from [Ralnelia_ALinks]");
                mPage = PageFix(count, mPage);
                string tail = "&Page=" + mPage;
                strRetuen = strRetuen + Head("选择", "名称", "描述", "地址", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_ALinks] order by [LinkID]");
                Skip(sr, mPage);
                for (int n = 0; n < PageSize && sr.Read(); n++)
                {
                    object id = sr["LinkID"];
                    strRetuen = strRetuen + TR + Td(Box(id)) + Td(sr["LinkName"]) + Td(sr["LinkDes"]) + Td(Link(sr["LinkUrl"], sr["LinkUrl"]));
                    strRetuen = strRetuen + Td(Go("编辑", "'ALinkEdit.aspx?LinkID=" + id + "'") + Tip("删除", "'?delID=" + id + tail + "'")) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">" + Tip("删除选中", "'?delID='+iids()+'" + tail + "'") + "</div>\r\n";
                strRetuen = strRetuen + PageBar(count, mPage, "?Page=");
            }
            catch (Exception ex)
            {
                Error("B10", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 附件管理
        #region 附件列表
        /// <summary>
        /// Paged attachment list, newest first, without checkboxes or bulk actions. PostID 0 is
        /// shown as unused, and the size is formatted as B, KB or MB.
        /// </summary>
        public static string AttList(int mPage)
        {
            string strRetuen = "";
            try
            {
                int count = Count("select count(*) from [Ralnelia_Atts]");
                mPage = PageFix(count, mPage);
                Dictionary<int, string> posts = Names("select [PostID],[Title] from [Ralnelia_Posts]");
                strRetuen = strRetuen + Head("名称", "大小", "所属日志", "上传时间", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_Atts] order by [AttID] desc");
                Skip(sr, mPage);
                for (int n = 0; n < PageSize && sr.Read(); n++)
                {
                    int postID = Convert.ToInt32(sr["PostID"].ToString());
                    strRetuen = strRetuen + TR + Td(Link(sr["AttName"], sr["AttPath"])) + Td(Ralnelia_Function.FeileSizeFormat(Convert.ToDouble(sr["AttSize"].ToString())));
                    strRetuen = strRetuen + Td(postID == 0 ? "<span class=\"red\">未使用</span>" : Name(posts, postID)) + Td(Time(sr["AddTime"]));
                    strRetuen = strRetuen + Td(Tip("删除", "'?delID=" + sr["AttID"] + "&Page=" + mPage + "'")) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n" + PageBar(count, mPage, "?Page=");
            }
            catch (Exception ex)
            {
                Error("B11", ex);
            }
            return strRetuen;
        }
        #endregion

        #region 删除附件：文件与记录
        /// <summary>
        /// Removes the file first and then the record; a missing or null path skips the file step
        /// but still deletes the row.
        /// </summary>
        public static void AttDel(int mAttID)
        {
            try
            {
                object path = Ralnelia_SqlHelper.ExecuteScalar(Conn, CommandType.Text, "select [AttPath] from [Ralnelia_Atts] where [AttID]=" + mAttID);
                if (path != null && path != DBNull.Value)
                {
                    Ralnelia_Function.FileDelete(path.ToString());
                }
                Exec("delete from [Ralnelia_Atts] where [AttID]=" + mAttID);
            }
            catch (Exception ex)
            {
                Error("B12", ex);
            }
        }
        #endregion

        #region 附件应用检测：登记上传文件，并找出引用它的日志
        /// <summary>
        /// Runs three passes. First it drops records whose file no longer exists. Next it registers
        /// any file under /upfile/ that has no record, with PostID 0. Last it points each
        /// attachment at the first post, by lowest PostID, whose content or picture path contains
        /// its path.
        /// </summary>
        public static void AttUpdate()
        {
            try
            {
                string root = Path.GetFullPath(HttpContext.Current.Server.MapPath("/upfile/")).TrimEnd('/', '\\');
                Dictionary<int, string> atts = Names("select [AttID],[AttPath] from [Ralnelia_Atts]");
                foreach (KeyValuePair<int, string> a in atts)
                {
                    if (!File.Exists(HttpContext.Current.Server.MapPath(a.Value))) Exec("delete from [Ralnelia_Atts] where [AttID]=" + a.Key);
                }
                if (Directory.Exists(root))
                {
                    // Uses the path snapshot taken before the deletes, compared ignoring case.
                    HashSet<string> known = new HashSet<string>(atts.Values, StringComparer.OrdinalIgnoreCase);
                    foreach (FileInfo f in new DirectoryInfo(root).GetFiles("*", SearchOption.AllDirectories))
                    {
                        string vpath = "/upfile" + f.FullName.Substring(root.Length).Replace('\\', '/');
                        if (known.Contains(vpath)) continue;
                        Exec("insert into [Ralnelia_Atts]([PostID],[AttName],[AttPath],[AttSize],[AddTime]) values(0,@AttName,@AttPath," + (int)f.Length + ",@AddTime)", new SqlParameter("@AttName", f.Name), new SqlParameter("@AttPath", vpath), new SqlParameter("@AddTime", DateTime.Now));
                    }
                }
                //日志内容与图片
                List<KeyValuePair<int, string>> posts = new List<KeyValuePair<int, string>>();
                SqlDataReader sr = Reader("select [PostID],[Content],[PicPath] from [Ralnelia_Posts] order by [PostID]");
                while (sr.Read())
                {
                    posts.Add(new KeyValuePair<int, string>(Convert.ToInt32(sr["PostID"].ToString()), sr["Content"] + "\n" + sr["PicPath"]));
                }
                sr.Close();
                // Both maps are reloaded because the first two passes changed the table. The
                // stored PostID is text, so it is compared with postID.ToString() to skip rows
                // that already match.
                Dictionary<int, string> used = Names("select [AttID],[PostID] from [Ralnelia_Atts]");
                atts = Names("select [AttID],[AttPath] from [Ralnelia_Atts]");
                foreach (KeyValuePair<int, string> a in atts)
                {
                    int postID = 0;
                    foreach (KeyValuePair<int, string> p in posts)
                    {
                        // An empty path is skipped because IndexOf("") is 0 and would match every
                        // post.
                        if (a.Value.Length > 0 && p.Value.IndexOf(a.Value, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            postID = p.Key;
                            break;
                        }
                    }
                    if (used[a.Key] != postID.ToString())
                    {
                        Exec("update [Ralnelia_Atts] set [PostID]=" + postID + " where [AttID]=" + a.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                Error("B13", ex);
            }
        }
        #endregion
        #endregion

        #region 标签块管理 - 列表
        /// <summary>
        /// Lists label blocks by OrderID, showing each call name wrapped as "{$...$}". System
        /// labels get no checkbox and a greyed delete, so they cannot be selected or deleted from
        /// this list.
        /// </summary>
        public static string LabelList()
        {
            string strRetuen = "";
            try
            {
                strRetuen = strRetuen + Head("选择", "标题", "调用名称", "排序", "操作");
                SqlDataReader sr = Reader("select * from [Ralnelia_Labels] order by [OrderID],[LabelID]");
                while (sr.Read())
                {
                    object id = sr["LabelID"];
                    bool sys = Convert.ToInt32(sr["IsSystem"].ToString()) == 1;
                    strRetuen = strRetuen + TR + Td(sys ? "" : Box(id)) + Td(sr["LabelTitle"]) + Td("{$" + sr["LabelName"] + "$}") + Td(sr["OrderID"]);
                    strRetuen = strRetuen + Td(Go("编辑", "'LabelEdit.aspx?LabelID=" + id + "'") + (sys ? "<font color=\"#999999\">删除</font>" : Tip("删除", "'?delID=" + id + "'"))) + "</tr>\r\n";
                }
                sr.Close();
                strRetuen = strRetuen + "</table>\r\n<div class=\"pagebar\">" + Tip("删除选中", "'?delID='+iids()") + "</div>\r\n";
            }
            catch (Exception ex)
            {
                Error("B14", ex);
            }
            return strRetuen;
        }
        #endregion
    }
}
