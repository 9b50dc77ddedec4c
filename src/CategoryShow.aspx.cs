/*
 * Shows the category list and handles three query-string actions. delID deletes categories. Order
 * together with CategoryID moves one category. IsOnTop sets that flag for a list of CategoryID
 * values. Each action redirects back to CategoryShow.aspx, and since Response.Redirect ends the
 * request, only the first action found runs.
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
    public class admin_Post_CategoryShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;
        
        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();   //后台验证

            Ralnelia_Version.Copyright();      //软件版本验证（此处不能更改，改变程序运行）


            fshow.InnerHtml = Ralnelia_Blog.CategoryList();


            //删除类别
            if (Request["delID"] != null)
            {
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "delete from [Ralnelia_Categorys] where [CategoryID]  in (" + IdList(Request["delID"].ToString()) + ")", null);                

                Response.Redirect("CategoryShow.aspx");
            }



            //调整排序
            if (Request["Order"] != null)
            {

                // CategoryID must be a single number here. Only the delete and IsOnTop actions
                // accept the comma list form through IdList.
                Ralnelia_Blog.CategoryOrder(Request["Order"].ToString(), Convert.ToInt32(Request["CategoryID"].ToString()));

                Response.Redirect("CategoryShow.aspx");

            }

            //调整置顶状态
            if (Request["IsOnTop"] != null)
            {

                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Categorys] set [IsOnTop]=" + Convert.ToInt32(Request["IsOnTop"].ToString()) + " where [CategoryID] in (" + IdList(Request["CategoryID"].ToString()) + ")", null);  //选中更新

                Response.Redirect("CategoryShow.aspx");
            }


        }

        /// <summary>
        /// Turns a comma-separated id string into a list for an IN clause, keeping only the parts
        /// that parse as int. For example, " 3, x,7" gives "3,7". Input with no valid number gives
        /// "0", so the IN list is never empty.
        /// </summary>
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
