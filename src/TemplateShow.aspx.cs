/*
 * Admin page that lists a theme's templates. It loads theme.xml from the folder given by the tPath
 * request value, puts the theme's name in the title cell, and fills the list cell with HTML built
 * from that folder's template subfolder.
 */
using System;
using System.Web;
using System.Web.UI;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 模板列表
    /// </summary>
    public partial class admin_System_TemplateShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            // tPath is joined directly to file names, so it must end with a slash. When it is
            // empty, MapPath resolves theme.xml next to this page.
            string tPath = "";
            if (Request["tPath"]!= null)
            {
                tPath = Request["tPath"].ToString();
            }

            //载入模板xml文件
            System.Xml.XmlDocument myTemplate = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            myTemplate.XmlResolver = null;
            myTemplate.Load(System.Web.HttpContext.Current.Server.MapPath(tPath + "theme.xml"));
            System.Xml.XmlNodeList themexml = myTemplate.SelectNodes("/qtheme");
            // Only the first qtheme root is read. A missing name child throws here.
            System.Xml.XmlNode myxml = themexml[0];
            ftitle.InnerHtml = "模板列表&nbsp;&nbsp;<font color=\"#FF0000\">[" + myxml["name"].InnerText.ToString() + "]</font>";
            fshow.InnerHtml = Ralnelia_System.TemplateList(tPath + "template/");
        }
    }
}
