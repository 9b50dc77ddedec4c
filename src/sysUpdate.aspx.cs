/*
 * Refreshes UpdateTime on the user's Ralnelia_UOnlines row, which keeps the freshness check in
 * sysOnlines passing. An id parameter is required; without a tUser cookie nothing is updated, and
 * no response body is written either way.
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
    public class common_sysUpdate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //防止非法调用
            if (HttpContext.Current.Request["id"] == null)
            {
                HttpContext.Current.Response.Write("security error");
                HttpContext.Current.Response.End();
            }
            if (Request.Cookies["tUser"] != null)
            {
                //更新同时在线时间
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_UOnlines] set [UpdateTime]='" + System.DateTime.Now + "'  where  [UserName]=@UserName and  [OSessionID]=@OSessionID", new SqlParameter("@UserName", Ralnelia_Function.InputText(Request.Cookies["tUser"]["tUserName"].ToString())), new SqlParameter("@OSessionID", Request.Cookies["tUser"]["tSessionID"].ToString()));
            }
        }
    }
}
