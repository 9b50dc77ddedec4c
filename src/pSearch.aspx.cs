/*
 * Searches posts by the skey request value and shows one page of results, or a prompt when the key
 * is empty. A delID value deletes those posts and redirects back with the same key and page.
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
    public class admin_Post_pSearch : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();

            string skey = "";
            if (Request["skey"] != null)
            {
                skey = Request["skey"].ToString();
            }
            int Page = 1;
            if (Request["Page"] != null)
            {
                // Page must be integer text, because Convert.ToInt32 throws otherwise; it defaults
                // to 1.
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            if (skey.Length > 0)
            {
                fshow.InnerHtml = Ralnelia_Blog.PostSearch(skey, Page);
            }
            else
            {
                fshow.InnerHtml = "请输入关键词！";
            }
            // The delete runs whether or not a key was given, after the results were already
            // built, so the redirect is what shows the updated list.
            if (Request["delID"] != null)
            {
                string sql = "delete from [Ralnelia_Posts] where [PostID] in (" + ToIdList(Request["delID"].ToString()) + ")";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, sql);
                // UrlEncode keeps the key intact in the query string, so "a&b" becomes "a%26b"
                // instead of splitting into a second parameter.
                Response.Redirect("pSearch.aspx?skey=" + HttpUtility.UrlEncode(skey) + "&Page=" + Page);
            }
        }

        /// <summary>
        /// Keeps only the parts that parse as int, so "4,x" gives "4", and yields "0" when nothing
        /// parses.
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
