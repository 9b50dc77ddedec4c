/*
 * Logs out of the admin area by expiring the tUser and SecurityID cookies and then redirecting to
 * the login page, Default.aspx.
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
    public class admin_sysQuit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //退出管理后台

            if (Request.Cookies["tUser"] != null)
            {
                // A cookie is expired only if the request sent it. Adding it to Response.Cookies
                // with an expiry date in the past tells the browser to delete it.
                Response.Cookies["tUser"].Expires = DateTime.Now.AddDays(-88);
            }
            if (Request.Cookies["SecurityID"] != null)
            {
                Response.Cookies["SecurityID"].Expires = DateTime.Now.AddDays(-88);
            }

            Response.Redirect("Default.aspx");

        }
    }
}
