/*
 * Lets a signed-in user change their password from a form with old and new password fields.
 * Button1_Click hashes both entries with Ralnelia_Function.MD5 and reads the user row named by the
 * tUserName value of the tUser cookie. It compares that row's stored UserPass with the hashed old
 * password. Only on an exact match does it write the hashed new password back to the same row and
 * emit a script that alerts and navigates to ../sysHome.aspx; otherwise Label1 gets an error text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_EditPass : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox oldUserPass;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label1;
        protected TextBox UserPass1;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox UserPass2;
        protected RequiredFieldValidator RequiredFieldValidator3;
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
            // Both entries are hashed before the lookup, so the check below compares hash strings,
            // not plain text, and UserPass must hold hashes made the same way.
            string Ralnelia_oldUserPass = Ralnelia_Function.MD5(oldUserPass.Text.ToString());
            string Ralnelia_UserPass1 = Ralnelia_Function.MD5(UserPass1.Text.ToString());

            // Without the tUser cookie the handler does nothing: no message is set and the page
            // just re-renders.
            if (Request.Cookies["tUser"] != null)
            {
                SqlDataReader dr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [Ralnelia_Users] WHERE [UserName]=@UserName", new SqlParameter("@UserName", Ralnelia_Function.InputText(Request.Cookies["tUser"]["tUserName"].ToString())));
                if (dr.Read())
                {
                    // string.Compare with no options is case-sensitive, so a result of 0 needs the
                    // stored hash and the new hash to match character for character, including
                    // letter case.
                    if (string.Compare(dr["UserPass"].ToString(), Ralnelia_oldUserPass) == 0)
                    {
                        Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "UPDATE [Ralnelia_Users] set [UserPass]=@UserPass where [UserName]=@UserName", new SqlParameter("@UserPass", Ralnelia_UserPass1), new SqlParameter("@UserName", Ralnelia_Function.InputText(Request.Cookies["tUser"]["tUserName"].ToString())));
                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改密码\"操作成功！\\n');window.location.href='../sysHome.aspx';</script>");
                    }
                    else
                    {
                        Label1.Text = "您的旧密码不正确!";
                    }
                }
                else
                {
                    Label1.Text = "读取信息失败";
                }
                // The match, mismatch and not-found branches all fall through to here, so the
                // reader is closed on each of them.
                dr.Close();
                dr.Dispose();
            }

        }
    }
}
