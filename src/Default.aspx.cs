/*
 * Handles the admin login form. On the first request it fills the user name from the remUserName
 * cookie and adds a client-side click script to Button1. On every request it shows or hides
 * sn_prompt based on Ralnelia_Version.SNPrompt(). On submit, Button1_Click rejects user names that
 * are not e-mail addresses and looks the user up. It refuses the attempt when the count from
 * LoginFailNum is above 5. Otherwise it compares the MD5 of the typed password with the stored
 * UserPass, and then either records a failure or calls LoginSuccess and redirects to main.aspx
 * with the id from LoginSecurityID.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
namespace Ralnelia.Blog
{
    public class admin_Default : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected TextBox UserName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Label Label1;
        protected TextBox UserPass;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label2;
        protected CheckBox CheckBox1;
        protected Button Button1;
        protected HtmlGenericControl sn_prompt;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The cookie value is filled in only on the first request, so a value posted back by
            // the user is not replaced by the cookie.
            if (!IsPostBack)
            {
                if (Request.Cookies["remUserName"] != null)
                {
                    UserName.Text = Request.Cookies["remUserName"].Value.ToString();
                }
                // The script empties the box when it still holds the placeholder word, so the
                // placeholder is not posted as a user name.
                Button1.Attributes.Add("onclick", "if(document.forms['form1'].UserName.value=='邮箱')document.forms['form1'].UserName.value='';");

            }
            // An empty SNPrompt result hides the element; any other text is rendered as HTML
            // inside it.
            if (string.Compare(Ralnelia_Version.SNPrompt(), "") == 0)
            {
                sn_prompt.Visible = false;
            }
            else
            {
                sn_prompt.InnerHtml = Ralnelia_Version.SNPrompt();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            string txtname = Ralnelia_Function.InputText(UserName.Text.ToString());
            // The password is hashed before comparison, so it can only match if the UserPass
            // column holds the hash in the exact form MD5 returns; string.Compare here is
            // case-sensitive.
            string txtpass = Ralnelia_Function.MD5(UserPass.Text.ToString());

            // The failure count is read once, before any check, and is used both for the lockout
            // test and as the starting value passed to LoginFailAdd.
            int FailNum = Ralnelia_System.LoginFailNum(txtname);

            //判断用户名格式
            if (!Ralnelia_Function.IsEmail(txtname))
            {
                HttpContext.Current.Response.Write("security error");
                // Response.End stops the request here, so nothing below runs for a name that fails
                // the e-mail check.
                HttpContext.Current.Response.End();
            }

            //判断用户名存在
            SqlDataReader sdr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Users] where [UserName]=@UserName", new SqlParameter[] { new SqlParameter("@UserName", txtname) });
            if (!sdr.Read())
            {
                Label1.Text = "帐号不存在";
            }
            else
            {

                // The lockout applies only to accounts that exist: with a count of 6 the password
                // is not checked at all, while with 5 it still is.
                if (FailNum > 5)
                {
                    Label1.Text = "尝试次数太多，请稍后";
                }
                else
                {

                    //判断密码是否正确
                    if (string.Compare(sdr["UserPass"].ToString(), txtpass) != 0)
                    {
                        Label2.Text = "密码不正确";
                        Ralnelia_System.LoginFailAdd(txtname, FailNum);
                    }
                    else
                    {
                        //登录并且转向到管理主页
                        Ralnelia_System.LoginSuccess(Convert.ToInt32(sdr["UserID"].ToString()), txtname, CheckBox1.Checked);
                        // The reader is closed here because Response.Redirect ends the request, so
                        // the Close and Dispose calls at the end of the method are not reached on
                        // success.
                        sdr.Close();

                        Response.Redirect("main.aspx?id=" + Ralnelia_System.LoginSecurityID());
                    }
                }

            }
            // This point is reached on the not-found, too-many-attempts and wrong-password paths.
            sdr.Close();
            sdr.Dispose();
        }
    }
}
