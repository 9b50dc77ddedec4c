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
    public class admin_main : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This page calls security_main where the other admin pages call security_ifrm.
            Ralnelia_System.security_main();
            Ralnelia_Version.Copyright();
            if (!IsPostBack)
            {
                // Written only on the first load, not on postback.
                Response.Write(Ralnelia_Version.SysMain());
            }
        }
    }
}
