/*
 * Reads the search key and page number from the request and writes the HTML returned by
 * Ralnelia_Html.Search. The key passes through HTMLRemove and then InputText, and the page
 * defaults to 1 when absent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Ralnelia.Blog
{
    public class search : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string sKey = "";
            if (Request["skey"] != null)
            {
                sKey = Ralnelia_Function.InputText(Ralnelia_Function.HTMLRemove(Request["skey"].ToString()));
            }
            int iPage = 1;
            if (Request["Page"] != null)
            {
                iPage = Ralnelia_Function.RequestIsNumber("Page");
            }
            Response.Write(Ralnelia_Html.Search(sKey, iPage));
        }
    }
}
