/*
 * Accepts a comment form post, runs it through a chain of checks, stores it and regenerates the
 * post's page. The checks run in order: the referrer must contain the configured site URL, a
 * cookie counter limits posts, the captcha must match Session["vCode"], and the post id must map
 * to a category. Each failed check writes an alert script and calls Response.End, so no later step
 * runs. On success the comment row is inserted, the post and category counters rise by one,
 * Ralnelia_Html.HtmlPost is called and the browser goes to a same-site return URL.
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
    public class common_commentsave : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            //评论提交来自安全的UrlReferrer
            string sReferrer = "";
            try
            {
                // UrlReferrer is null when no Referer header is sent. The resulting exception is
                // swallowed, so sReferrer stays empty and the test below rejects the request.
                sReferrer = Request.UrlReferrer.ToString();
            }
            catch
            {}
            string sSiteUrl = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteUrl");
            // The non-short-circuit | evaluates both sides. A referrer passes if it contains the
            // SiteUrl text anywhere.
            if (string.Compare(sReferrer, "") == 0 | sReferrer.IndexOf(sSiteUrl) < 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提交错误！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            //检测评论速度
            if (Request.Cookies["INumber"] != null)
            {
                int iNumber = 0;
                // An unparsable cookie value leaves iNumber at 0.
                int.TryParse(Request.Cookies["INumber"].Value.ToString(), out iNumber);
                // Trace: the first post sets the cookie to "1" for an hour, and each later post
                // reads n and writes n+1. The 11th post writes 11, and from the 12th on posts are
                // refused. The counter rises before the captcha check, so failed attempts also
                // count.
                if (iNumber > 10)
                {
                    Response.Write("<script language='javascript'>alert('\\n请不要太频繁评论哦！\\n');window.location.href='javascript:history.go(-1)';</script>");
                    Response.End();
                }
                else
                {
                    Response.Cookies["INumber"].Value = Convert.ToString(iNumber + 1);
                }
            }
            else
            {
                //新建Cookie对象
                HttpCookie Co = new HttpCookie("INumber");
                //要往Cookie对象里保存的内容
                Co.Value = "1";
                //设置Cookie对象的失效时间
                Co.Expires = System.DateTime.Now.AddHours(1);
                //把Cookie对象输出到用户浏览器上，让浏览器记录它
                HttpContext.Current.Response.Cookies.Add(Co);
            }
            //检查验证码
            string iVCode = "";
            string iVCodeSave = "";
            if (Request["mcode"] != null)
            {
                iVCode = Request["mcode"].ToString();
            }
            if (Session["vCode"] != null)
            {
                iVCodeSave = Session["vCode"].ToString();
            }
            // An empty answer is refused, and the comparison is exact and case-sensitive. scode
            // stores the code in lower case. With no code in the session, iVCodeSave stays "" and
            // every non-empty answer fails.
            if (string.Compare(iVCode, "") == 0 || string.Compare(iVCode, iVCodeSave) != 0)
            {
                Response.Write("<script language='javascript'>alert('\\n验证码错误！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            //读每项评论的资料
            int PostID = 0;
            if (Request["id"] != null)
            {
                // With no id, PostID stays 0 and the category lookup below decides the outcome.
                PostID = Ralnelia_Function.RequestIsNumber("id");
            }
            int CategoryID = 0;
            object oCategoryID = Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select [CategoryID] from [Ralnelia_Posts] where [PostID]=" + PostID);
            // A null result means no post matched. Response.End stops the request before the (int)
            // cast, which expects an int column.
            if (oCategoryID == null)
            {
                Response.Write("<script language='javascript'>alert('\\n提交错误！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            CategoryID = (int)oCategoryID;
            int UserID = 0;
            string Nickname = "匿名";
            string iContent = "";
            string returnURL = "";
            if (Request["iNickName"] != null)
            {
                Nickname = Ralnelia_Function.InputText(Request["iNickName"].ToString());
            }
            if (Request["iContent"] != null)
            {
                iContent = Ralnelia_Function.stringCut(Ralnelia_Function.InputText(Request["iContent"].ToString()), 900);
            }
            if (Request["returnURL"] != null)
            {
                returnURL = Request["returnURL"].ToString();
            }
            //只返回本站的地址
            if (!returnURL.StartsWith("/") || returnURL.StartsWith("//") || returnURL.StartsWith("/\\"))
            {
                returnURL = "/";
            }
            if (string.Compare("", iContent) == 0)
            {
                Response.Write("<script language='javascript'>alert('\\n请你填写评论！\\n');window.location.href='javascript:history.go(-1)';</script>");
                Response.End();
            }
            //新建Cookie对象
            HttpCookie iHttpCookie = new HttpCookie("comment_nikename");
            //要往Cookie对象里保存的内容
            iHttpCookie.Value = HttpUtility.UrlEncode(Nickname, System.Text.Encoding.UTF8);
            //设置Cookie对象的失效时间
            iHttpCookie.Expires = System.DateTime.Now.AddDays(365);
            //把Cookie对象输出到用户浏览器上，让浏览器记录它
            HttpContext.Current.Response.Cookies.Add(iHttpCookie);
            // Only the nickname, content and IP go in as parameters. The ids are integers, UserID
            // is always 0 and the time text comes from DateTime.Now.
            string sqlStr = "insert into [Ralnelia_Comments]([CategoryID],[PostID],[UserID],[Nickname],[Content],[IsElite],[PubIP],[PubTime]) values(" + CategoryID + "," + PostID + "," + UserID + ",@Nickname,@Content,0,@PubIP,'" + DateTime.Now + "')";
            //添加评论纪录
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, sqlStr, new SqlParameter("@Nickname", Nickname), new SqlParameter("@Content", iContent), new SqlParameter("@PubIP", Ralnelia_Function.GetClientIP()));
            //统计该主题的评论总数
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Posts] set [CommentCount]=[CommentCount]+1,[UpdateTime]='" + System.DateTime.Now + "' where [PostID]=" + PostID + "");
            //统计该类别的评论总数
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Categorys] set [CommentCount]=[CommentCount]+1 where [CategoryID]=" + CategoryID + "");
            //静态化
            Ralnelia_Html.HtmlPost(PostID);
            Random r = new Random();
            // JavaScriptStringEncode keeps returnURL inside the quoted string. The random query
            // makes each redirect URL distinct, so a cached copy of the regenerated page is not
            // reused.
            Response.Write("<script language='javascript'>alert('\\n谢谢您的评论\\n');window.location.href='" + HttpUtility.JavaScriptStringEncode(returnURL) + "?" + r.Next().ToString() + "';</script>");
            Response.End();
        }
    }
}
