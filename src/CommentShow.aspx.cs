/*
 * Lists comments page by page and acts on query values. delID deletes one or more comments and
 * then calls CountUpdate. IsElite sets that flag for the comments named in CommentID. Each action
 * redirects back to the same list page.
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
using System.Collections.Generic;



namespace Ralnelia.Blog
{
    public class admin_Post_CommentShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;
        
        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();   //后台验证

            Ralnelia_Version.Copyright();      //软件版本验证（此处不能更改，改变程序运行）


            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            fshow.InnerHtml =Ralnelia_Blog.CommentList(Page);


            //删除评论
            if (Request["delID"] != null)
            {

                // delID may hold several comma-separated ids. IdList keeps the numeric ones, and
                // when none are numeric the statement targets CommentID 0.
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "delete from [Ralnelia_Comments] where [CommentID] in (" + IdList(Request["delID"].ToString()) + ")", null);


                // CountUpdate runs after the delete, so it works on the table with those comments
                // already gone.
                Ralnelia_Blog.CountUpdate(); 


                Response.Redirect("CommentShow.aspx?page=" + Page);
            }



            //精华，推荐操作
            if (Request["IsElite"] != null)
            {

                // IsElite is converted to an int before it is joined into the statement, so a
                // value that is not numeric throws here instead of going into the SQL.
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Comments] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [CommentID] in (" + IdList(Request["CommentID"].ToString()) + ")", null);  //选中更新


                Response.Redirect("CommentShow.aspx?Page=" + Page);
            }





        }

        private static string IdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string part in ids.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    list.Add(id.ToString());
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : "0";
        }

    }

}
