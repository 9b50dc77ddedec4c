/*
 * Admin tag list. On every request it renders TagList(page) into fshow. When the delID or IsElite
 * query field is present, it deletes the listed tags or sets their IsElite value, then redirects
 * to the same page so the list is rebuilt with the change.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
namespace Ralnelia.Blog
{
    public class admin_Post_TagShow : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();

            int page = 1;
            if (Request["Page"] != null)
            {
                page = Convert.ToInt32(Request["Page"].ToString());
            }
            // The list is built before any delete or update runs, so the redirect that follows is
            // what shows the changed data.
            fshow.InnerHtml = Ralnelia_Blog.TagList(page);

            if (Request["delID"] != null)
            {
                // SafeIdList reduces the value to numeric ids, so "3, x,5" becomes "3,5"; an empty
                // result skips the statement but still redirects.
                string delIDs = SafeIdList(Request["delID"].ToString());
                if (delIDs.Length > 0)
                {
                    Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "delete from [Ralnelia_Tags] where [TagID] in (" + delIDs + ")", null);
                }
                Response.Redirect("TagShow.aspx?page=" + page);
            }

            if (Request["IsElite"] != null)
            {
                // In this branch the ids come from the TagID field, and the new flag value is
                // converted to an integer before being placed in the statement.
                string tagIDs = SafeIdList(Request["TagID"].ToString());
                if (tagIDs.Length > 0)
                {
                    Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Tags] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [TagID] in (" + tagIDs + ")", null);
                }
                Response.Redirect("TagShow.aspx?page=" + page);
            }


        }

        //只保留数字编号，防止拼接非法内容
        private static string SafeIdList(string ids)
        {
            // Each comma-separated piece is trimmed and kept only if it parses as an int. It is
            // then rewritten with ToString, so the joined result holds only integer text, and an
            // input with no valid ids gives an empty string.
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (string part in ids.Split(','))
            {
                int tid;
                if (int.TryParse(part.Trim(), out tid))
                {
                    list.Add(tid.ToString());
                }
            }
            return string.Join(",", list.ToArray());
        }
    }
}
