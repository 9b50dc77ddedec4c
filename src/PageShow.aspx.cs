/*
 * Renders the page list into fshow. When delID is present, it deletes those IDs from
 * Ralnelia_Posts and redirects to PageShow.aspx; the redirect ends the response, so the list is
 * rebuilt without the removed rows.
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
    public class admin_Post_PageShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();

            fshow.InnerHtml = Ralnelia_Blog.PageList();

            if (Request["delID"] != null)
            {
                // ToIdList reduces delID to integers, so a value with no numeric part becomes the
                // list "0".
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "delete from [Ralnelia_Posts] where [PostID]  in (" + ToIdList(Request["delID"].ToString()) + ")");
                Response.Redirect("PageShow.aspx");
            }
        }

        /// <summary>
        /// Splits on commas, keeps the trimmed parts int.TryParse accepts and rejoins them; "5,,7"
        /// gives "5,7" and "" gives "0".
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
