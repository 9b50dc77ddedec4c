/*
 * Renders a page of posts and handles three query-driven actions on a set of post IDs. It can
 * delete them, followed by Ralnelia_Blog.CountUpdate, or set IsElite or IsTop to a given integer.
 * Each action redirects back to the same page number. Because Response.Redirect ends the response,
 * at most one action runs per request, checked in the order delete, elite, top.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Ralnelia.Blog
{
    public class admin_Post_PostShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();

            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            fshow.InnerHtml = Ralnelia_Blog.PostList(Page);

            if (Request["delID"] != null)
            {
                string sql = "delete from [Ralnelia_Posts] where [PostID] in (" + ToIdList(Request["delID"].ToString()) + ")";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, sql);
                // Called after the delete, so it runs against the table with the rows already
                // removed.
                Ralnelia_Blog.CountUpdate();

                Response.Redirect("PostShow.aspx?Page=" + Page);
            }
            if (Request["IsElite"] != null)
            {
                // Needs a PostID value alongside IsElite, because the IDs come from PostID rather
                // than delID; IsElite itself must be integer text.
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Posts] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [PostID] in (" + ToIdList(Request["PostID"].ToString()) + ")");
                Response.Redirect("PostShow.aspx?Page=" + Page);
            }
            if (Request["IsTop"] != null)
            {
                // Same as the IsElite branch, with IsTop as the integer value written to every
                // listed post.
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Posts] set [IsTop]=" + Convert.ToInt32(Request["IsTop"].ToString()) + " where [PostID] in (" + ToIdList(Request["PostID"].ToString()) + ")");
                Response.Redirect("PostShow.aspx?Page=" + Page);
            }
        }

        /// <summary>
        /// Rejoins the comma-separated parts that parse as int, so "1, 2,a" gives "1,2"; it returns
        /// "0" when none parse.
        /// </summary>
        private static string ToIdList(string ids)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (string part in ids.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    list.Add(id.ToString());
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }
    }
}
