/*
 * Lists attachments page by page. When delID is present, it deletes that attachment and redirects
 * back to the same list page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;

namespace Ralnelia.Blog
{
    public class admin_Post_AttShow : System.Web.UI.Page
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
                // Page defaults to 1. A Page value that is not numeric makes Convert.ToInt32
                // throw.
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            fshow.InnerHtml = Ralnelia_Blog.AttList(Page);


            //删除附件
            if (Request["delID"] != null)
            {

                // The list above is built before this delete, but the redirect drops it. The next
                // request shows the list without the removed attachment.
                Ralnelia_Blog.AttDel(Convert.ToInt32(Request["delID"].ToString()));

                Response.Redirect("AttShow.aspx?page=" + Page);
            }


        }

    }

}
