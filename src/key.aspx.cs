/*
 * Serial-number entry page. Button1_Click accepts the typed value only if it contains a hyphen and
 * is exactly 71 characters long. It then passes the value to Ralnelia_SN.SNCreate and sends a
 * script that alerts and goes to Default.aspx.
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
    public class admin_key : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected TextBox SN;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string txtsn = SN.Text.ToString();
            // Each failed check writes an alert script that reloads key.aspx, and Response.End
            // then stops the request so SNCreate is never reached.
            if (txtsn.IndexOf("-") < 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }
            // The 71-character length counts the whole typed string, hyphens included; surrounding
            // spaces are not trimmed first.
            if (txtsn.Length != 71)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n序列号不正确！\\n');window.location.href='key.aspx';</script>");
                Response.End();
                return;
            }
            //创建序列号
            Ralnelia_SN.SNCreate(txtsn);

            //转回首页
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站序列号更新成功！\\n');window.location.href='Default.aspx';</script>");
        }
    }
}
