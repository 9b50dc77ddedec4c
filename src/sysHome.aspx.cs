/*
 * Writes the text from Ralnelia_Version.SysHome into the response on every request, ahead of any
 * markup the page renders itself.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
namespace Ralnelia.Blog
{
    public class admin_sysHome : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Write(Ralnelia_Version.SysHome());
        }
    }
}
