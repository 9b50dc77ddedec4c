/*
 * Edits the text of one comment, chosen by the CommentID query value. First load fills the
 * nickname label and the content box from Ralnelia_Comments, and builds a back link that carries
 * the list page number. Button1_Click saves the content and returns to that same page of
 * CommentShow.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using System.Data.SqlClient;


namespace Ralnelia.Blog
{
    public class admin_Post_CommentEdit : System.Web.UI.Page
    {
        protected HtmlTableCell ftitle;
        protected Label Label1;
        protected TextBox Content;
        protected Button Button1;
        protected HtmlForm form1;
        
        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();   //后台验证

            Ralnelia_Version.Copyright();      //软件版本验证（此处不能更改，改变程序运行）


            if (!(IsPostBack))
            {

                int CommentID = Ralnelia_Function.RequestIsNumber("CommentID");

                //绑定数据
                System.Data.SqlClient.SqlDataReader _dr;
                _dr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Comments] where [CommentID]=" + CommentID, null);
                if (_dr.Read())
                {
                    // The nickname is shown in a Label and is not written back on save, so only
                    // Content can change on this page.
                    Label1.Text = Ralnelia_Function.OutputText(_dr["NickName"].ToString());                   
                    Content.Text = Ralnelia_Function.OutputText(_dr["Content"].ToString());
                }
                _dr.Close();
                _dr.Dispose();


                int Page = 1;
                if (Request["Page"] != null)
                {
                    Page = Convert.ToInt32(Request["Page"].ToString());
                }
                // Page goes through Convert.ToInt32, so only a number can be placed in the
                // back-link script.
                ftitle.InnerHtml = "编辑评论&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('CommentShow.aspx?page=" + Page + "');\" >返回管理</a>";


            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int CommentID = Ralnelia_Function.RequestIsNumber("CommentID");

            string _Content = Ralnelia_Function.InputText(Content.Text.ToString());

            //截断           
            _Content = Ralnelia_Function.stringCut(_Content, 900);


            // Only Content is updated. CommentID is an int from RequestIsNumber and is joined into
            // the statement. The content text, cut by stringCut at 900, goes in as a parameter.
            string _SqlQuery = "update  [Ralnelia_Comments] set [Content]=@Content where [CommentID]=" + CommentID;

            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, _SqlQuery, new SqlParameter[] { new SqlParameter("@Content", _Content ?? "") });

            // Page is read from the request again on postback, so the redirect returns to the list
            // page given in the URL, defaulting to 1.
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            
            
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，评论编辑成功！\\n');window.location.href='CommentShow.aspx?page=" + Page + "';</script>");


        }

    }

}
