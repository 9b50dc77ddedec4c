/*
 * Writes a post's view count as a JavaScript document.write statement. When the tj parameter is
 * present it also increments the stored count.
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
    public class common_viewcount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            int PostID = Ralnelia_Function.RequestIsNumber("id");
            int ViewCount = Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select [ViewCount] from [Ralnelia_Posts] where [PostID]=" + PostID));
            if (Request["tj"] != null)
            {
                // The printed value is raised locally to match the stored count after the update
                // below. For example, a stored 41 prints 42, and the row then becomes 42.
                ViewCount = ViewCount + 1;
                Response.Write("document.write(\"" + ViewCount + "\");");
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Posts] set [ViewCount]=[ViewCount]+1 where [PostID]=" + PostID + "");
            }
            else
            {
                Response.Write("document.write(\"" + ViewCount + "\");");
            }
        }
   }
}
