/*
 * Answers "succeed" or "security error" for a logged-in user's online check. The request needs an
 * id parameter plus tUser and SecurityID cookies, and the tSessionID value in tUser must equal the
 * current session ID. A row in Ralnelia_UOnlines must also match the user name and session, with
 * an UpdateTime close to now. Each failed step writes the error text and ends the response.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Ralnelia.Blog
{
    public class common_sysOnlines : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //防止非法调用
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
            if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            //防止多点登录账号被登陆
            if (string.Compare(Session.SessionID.ToString(), Request.Cookies["tUser"]["tSessionID"].ToString()) != 0)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            SqlDataReader SDr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [Ralnelia_UOnlines] where [UserName]=@UserName and [OSessionID]=@OSessionID", new SqlParameter("@UserName", Ralnelia_Function.InputText(Request.Cookies["tUser"]["tUserName"].ToString())), new SqlParameter("@OSessionID", Request.Cookies["tUser"]["tSessionID"].ToString()));
            if (!SDr.Read())
            {
                // Response.End aborts the request, so the reader is closed first; the Close calls
                // further down would never run.
                SDr.Close();
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            else
            {
                // Math.Abs accepts a stored time before or after now. Above 3000 in the units
                // TimeDiffer returns, the row counts as stale; sysUpdate refreshes UpdateTime.
                int tDifferTime = Math.Abs(Ralnelia_Function.TimeDiffer(System.DateTime.Now, (DateTime)SDr["UpdateTime"]));
                if (tDifferTime > 3000)
                {
                    SDr.Close();
                    HttpContext.Current.Response.Write("security error");
                    HttpContext.Current.Response.End();
                }
            }
            SDr.Close();
            SDr.Dispose();
            HttpContext.Current.Response.Write("succeed");
            HttpContext.Current.Response.End();
        }
    }
}
