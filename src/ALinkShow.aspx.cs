/*
 * Renders one page of the link list into fshow. When a delID query value is present, it deletes
 * those links, calls Ralnelia_Html.creat_alinks and redirects back to the same page number.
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
    public class admin_Post_ALinkShow : System.Web.UI.Page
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
                // Page must be integer text, because Convert.ToInt32 throws on anything else; a
                // missing value keeps page 1.
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            fshow.InnerHtml = Ralnelia_Blog.ALinkList(Page);

            if (Request["delID"] != null)
            {
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "delete from [Ralnelia_ALinks] where [LinkID] in (" + ToIdList(Request["delID"].ToString()) + ")");
                Ralnelia_Html.creat_alinks();
                // The list above was built before the delete, so the redirect is what shows the
                // result; Response.Redirect also ends the response here.
                Response.Redirect("ALinkShow.aspx?page=" + Page);
            }
        }

        /// <summary>
        /// Keeps only the comma-separated parts that int.TryParse accepts and rejoins them, so "
        /// 3,x, 12" gives "3,12"; if nothing parses it returns "0", so the IN list is never empty.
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
