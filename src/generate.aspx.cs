/*
 * Rebuilds generated pages on request. When create is present, it is compared with all, index and
 * category, and the matching Ralnelia_Html method is called with a return address.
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
    public class admin_Post_generate : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            if (Request["create"] != null)
            {
                 // The return address defaults to a browser history-back script and is replaced by
                 // the furl field when one is sent.
                 string turl="javascript:history.back(-1)";
                 if(Request["furl"]!=null)
                 {
                     turl=Request["furl"].ToString();
                 }

                string create = Request["create"].ToString();
                // These are separate case-sensitive exact matches, so a create value other than
                // the three listed does nothing.
                if (string.Compare(create, "all") == 0)
                {

                    Ralnelia_Html.gHtmlAll(turl);

                }
                if (string.Compare(create, "index") == 0)
                {

                    Ralnelia_Html.gHtmlIndex(turl);

                }
                if (string.Compare(create, "category") == 0)
                {

                    // The category id comes from the cid field through RequestIsNumber and is
                    // passed along with the return address.
                    int ctgID = Ralnelia_Function.RequestIsNumber("cid");
                    Ralnelia_Html.gHtmlCategory(turl, ctgID);

                }

            }

        }
    }
}
