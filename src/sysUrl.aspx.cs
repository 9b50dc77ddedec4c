/*
 * Checks that a submitted URL contains "main.aspx?id=" followed by the SecurityID cookie value,
 * and answers "succeed" or "security error". An id parameter and a tUser cookie are required
 * first.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Ralnelia.Blog
{
    public class common_sysUrl : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ////防止非法调用
            if (HttpContext.Current.Request["id"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            if (HttpContext.Current.Request.Cookies["tUser"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            try
            {
                // A missing sUrl throws here and lands in the catch, which rejects the request.
                string sTestUrl = Request["sUrl"].ToString();
                if (HttpContext.Current.Request.Cookies["SecurityID"] != null)
                {
                    string sTestIDUrl = "main.aspx?id=" + Request.Cookies["SecurityID"].Value.ToString();
                    // A result below 1 rejects a missing match (-1) and also a match at position
                    // 0. "main.aspx?id=5" alone fails, while "/admin/main.aspx?id=5" passes.
                    if (sTestUrl.LastIndexOf(sTestIDUrl) < 1)
                    {
                        HttpContext.Current.Response.Write("security error");
                        HttpContext.Current.Response.End();
                    }
                }
                else
                {
                    HttpContext.Current.Response.Write("security error");
                    HttpContext.Current.Response.End();
                }
            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            HttpContext.Current.Response.Write("succeed");
            HttpContext.Current.Response.End();
        }
    }
}
