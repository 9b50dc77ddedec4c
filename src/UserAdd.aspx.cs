/*
 * Adds a user account from a form with user name, nickname and password. Button1_Click rejects a
 * user name or a nickname that already exists, each with the same message in its own label.
 * Otherwise it inserts the row with IsLocked 0 and UserType 8, plus the MD5 hash of the password,
 * empty face and sign, and the current time as both AddTime and LoginTime. The row also gets zero
 * counts and the client IP, and the browser is then sent to UserShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_UserAdd : System.Web.UI.Page
    {
        protected TextBox UserName;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label1;
        protected TextBox NickName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label2;
        protected TextBox UserPass1;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox UserPass2;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected CompareValidator CompareValidator1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int Ralnelia_IsLocked = 0;
            int Ralnelia_UserType = 8;
            string Ralnelia_UserName = Ralnelia_Function.InputText(UserName.Text.ToString());
            // The password is hashed with the same MD5 routine that EditPass compares against, so
            // an account created here can change its password on that page.
            string Ralnelia_UserPass = Ralnelia_Function.MD5(UserPass1.Text.ToString());
            string Ralnelia_NickName = Ralnelia_Function.InputText(NickName.Text.ToString());

            // The two uniqueness checks run in order and the first hit returns, so a request that
            // clashes on both reports only the user name, in Label1.
            if (Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Users] where [UserName]=@UserName", new SqlParameter("@UserName", Ralnelia_UserName))) > 0)
            {
                Label1.Text = "对不起，邮箱/昵称/密码不合法！";
                return;
            }
            if (Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Users] where [NickName]=@NickName", new SqlParameter("@NickName", Ralnelia_NickName))) > 0)
            {
                Label2.Text = "对不起，邮箱/昵称/密码不合法！";
                return;
            }
            // DateTime.Now is inlined as text, so its format follows the server's current culture.
            string Ralnelia_CommandText = "insert into [Ralnelia_Users]([IsLocked],[UserType],[UserName],[UserPass],[NickName],[UserFace],[UserSign],[AddTime],[LoginIP],[LoginTime],[PostCount],[CommentCount]) values(" + Ralnelia_IsLocked + "," + Ralnelia_UserType + ",@UserName,@UserPass,@NickName,'','','" + DateTime.Now + "',@LoginIP,'" + DateTime.Now + "',0,0)";
            // A null client IP is stored as an empty string through the ?? fallback.
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, Ralnelia_CommandText, new SqlParameter("@UserName", Ralnelia_UserName), new SqlParameter("@UserPass", Ralnelia_UserPass), new SqlParameter("@NickName", Ralnelia_NickName), new SqlParameter("@LoginIP", Ralnelia_Function.GetClientIP() ?? ""));
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"用户添加\"操作成功！\\n');window.location.href='UserShow.aspx';</script>");
        }
    }
}
