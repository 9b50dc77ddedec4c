/*
 * Shows and edits the descriptive fields of a theme's theme.xml. The file path is the tPath
 * request value with theme.xml appended directly, so tPath needs a trailing separator, as in
 * '/theme/blue/'. Page_Load fills the id label and four text boxes once through XMLRead under the
 * qtheme node. Button1_Click writes name, author, website and pubdate back with XMLUpdate and
 * returns to ThemeShow.aspx.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_ThemeInfo : System.Web.UI.Page
    {
        protected Label Label1;
        protected TextBox xname;
        protected TextBox xauthor;
        protected TextBox xwebsite;
        protected TextBox xpubdate;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            if (!IsPostBack)
            {
                string qtPath = "";
                if (Request["tPath"] != null)
                {
                    qtPath = Request["tPath"].ToString();
                }
                // Without tPath the file path is just 'theme.xml'.
                Label1.Text = Ralnelia_Function.XMLRead(qtPath + "theme.xml", "qtheme.id");
                xname.Text = Ralnelia_Function.XMLRead(qtPath + "theme.xml", "qtheme.name");
                xauthor.Text = Ralnelia_Function.XMLRead(qtPath + "theme.xml", "qtheme.author");
                xwebsite.Text = Ralnelia_Function.XMLRead(qtPath + "theme.xml", "qtheme.website");
                xpubdate.Text = Ralnelia_Function.XMLRead(qtPath + "theme.xml", "qtheme.pubdate");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string qtPath = "";
            if (Request["tPath"] != null)
            {
                qtPath = Request["tPath"].ToString();
            }

            // The id appears only in a label and is never written back, so only these four values
            // change.
            string qxname = xname.Text.ToString();
            string qxauthor = xauthor.Text.ToString();
            string qxwebsite = xwebsite.Text.ToString();
            string qxpubdate = xpubdate.Text.ToString();

            Ralnelia_Function.XMLUpdate(qtPath + "theme.xml", "qtheme.name", qxname);
            Ralnelia_Function.XMLUpdate(qtPath + "theme.xml", "qtheme.author", qxauthor);
            Ralnelia_Function.XMLUpdate(qtPath + "theme.xml", "qtheme.website", qxwebsite);
            Ralnelia_Function.XMLUpdate(qtPath + "theme.xml", "qtheme.pubdate", qxpubdate);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，主题信息更新成功！\\n');window.location.href='ThemeShow.aspx';</script>");
        }
    }
}
