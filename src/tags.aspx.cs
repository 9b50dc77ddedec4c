/*
 * Shows the posts for one tag. The tag text from t is cleaned with HTMLRemove and InputText, and
 * the page defaults to 1. The matching Ralnelia_Tags row's HitCount rises by one before the HTML
 * from Ralnelia_Html.Tags is written.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Ralnelia.Blog
{
    public class tags : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string sTag = "";
            if (Request["t"] != null)
            {
                sTag = Ralnelia_Function.InputText(Ralnelia_Function.HTMLRemove(Request["t"].ToString()));
            }
            int iPage = 1;
            if (Request["Page"] != null)
            {
                iPage = Ralnelia_Function.RequestIsNumber("Page");
            }
            // An empty or unknown tag matches no row, so the update changes nothing.
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Tags] set [HitCount]=[HitCount]+1 where [TagText]=@TagText", new SqlParameter("@TagText", sTag));
            Response.Write(Ralnelia_Html.Tags(sTag,iPage));
        }
    }
}
