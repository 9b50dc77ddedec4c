/*
 * Lists users and acts on two request values. delID deletes one user by numeric UserID and
 * redirects back to this page. PwdID resets that user's password to a fixed value stored as its
 * MD5 hash, then alerts and reloads the list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

namespace Ralnelia.Blog
{
    public class admin_System_UserShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            fshow.InnerHtml = Ralnelia_System.UserList();
            if (Request["delID"] != null)
            {
                // Convert.ToInt32 throws on a non-numeric delID, so only an integer reaches the
                // SQL text.
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "delete from [Ralnelia_Users] where [UserID]=" + Convert.ToInt32(Request["delID"].ToString()) + "");
                Response.Redirect("UserShow.aspx");
            }
            if (Request["PwdID"] != null)
            {
                // The fixed value is hashed with the same MD5 routine EditPass uses, so the reset
                // user can enter it there as the old password.
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update  [Ralnelia_Users] set [UserPass]='" + Ralnelia_Function.MD5("t123456") + "'  where [UserID]=" + Convert.ToInt32(Request["PwdID"].ToString()) + "");
                Response.Write("<script language='javascript'>alert('所操作用户密码初始化为\"t123456\"成功！');window.location.href='UserShow.aspx';</script>");
            }
        }
    }
}
