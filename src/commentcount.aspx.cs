/*
 * Returns a post's comment count as a JavaScript document.write statement, so a static page can
 * show it through a script tag. The id comes from Ralnelia_Function.RequestIsNumber, and the count
 * comes from a scalar query on Ralnelia_Posts.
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
    public class common_commentcount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            int iPostID = Ralnelia_Function.RequestIsNumber("id");
            int iCommentCount = Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select [CommentCount] from [Ralnelia_Posts] where [PostID]=" + iPostID));
            Response.Write("document.write(\"" + iCommentCount + "\");");
        }
   }
}
