/*
 * Edits site settings stored under the configuration node of /xml/webconfig.config: titles, site
 * URL, keywords, description, four Dir* values and four Model* values. On the first GET each text
 * box is filled by XMLRead; the text fields pass through OutputText and the Dir* values do not.
 * Button1_Click cleans each entry (InputText for text, FileNameFilter for Dir*) and writes every
 * key back with XMLUpdate. It then passes the four Dir* and four Model* values to
 * Ralnelia_Html.UpBuild and reloads the page with an alert. The not-a-postback guard keeps
 * Page_Load from overwriting the posted values before the click handler reads them.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_SysConfig : System.Web.UI.Page
    {
        protected TextBox SiteTitle;
        protected TextBox SubTitle;
        protected TextBox SiteUrl;
        protected TextBox SiteKey;
        protected TextBox SiteDes;
        protected TextBox DirPost;
        protected TextBox DirPage;
        protected TextBox DirCat;
        protected TextBox DirArc;
        protected TextBox ModelPost;
        protected TextBox ModelPage;
        protected TextBox ModelCat;
        protected TextBox ModelArc;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            if (!IsPostBack)
            {
                SiteTitle.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteTitle"));
                SubTitle.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SubTitle"));
                string qCurrentDoName = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToString().Replace("/admin/System/SysConfig.aspx", "");
                string qConfigDoName = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteUrl");
                if (string.Compare(qConfigDoName, "") == 0)
                {
                    SiteUrl.Text = qCurrentDoName;
                }
                else if (qConfigDoName.IndexOf(qCurrentDoName) > -1)
                {
                    SiteUrl.Text = qConfigDoName;
                }
                else
                {
                    SiteUrl.Text = qCurrentDoName;
                }
                SiteKey.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteKey"));
                SiteDes.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteDes"));
                // The Dir* values are shown raw, without OutputText, matching the save path, which
                // runs them through FileNameFilter rather than InputText.
                DirPost.Text = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.DirPost");
                DirPage.Text = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.DirPage");
                DirCat.Text = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.DirCat");
                DirArc.Text = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.DirArc");
                ModelPost.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ModelPost"));
                ModelPage.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ModelPage"));
                ModelCat.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ModelCat"));
                ModelArc.Text = Ralnelia_Function.OutputText(Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ModelArc"));
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string qSiteTitle = Ralnelia_Function.InputText(SiteTitle.Text.ToString());
            string qSubTitle = Ralnelia_Function.InputText(SubTitle.Text.ToString());
            string qSiteUrl = Ralnelia_Function.InputText(SiteUrl.Text.ToString());
            string qSiteKey = Ralnelia_Function.InputText(SiteKey.Text.ToString());
            string qSiteDes = Ralnelia_Function.InputText(SiteDes.Text.ToString());
            string qDirPost = Ralnelia_Function.FileNameFilter(DirPost.Text.ToString());
            string qDirPage = Ralnelia_Function.FileNameFilter(DirPage.Text.ToString());
            string qDirCat = Ralnelia_Function.FileNameFilter(DirCat.Text.ToString());
            string qDirArc = Ralnelia_Function.FileNameFilter(DirArc.Text.ToString());
            string qModelPost = Ralnelia_Function.InputText(ModelPost.Text.ToString());
            string qModelPage = Ralnelia_Function.InputText(ModelPage.Text.ToString());
            string qModelCat = Ralnelia_Function.InputText(ModelCat.Text.ToString());
            string qModelArc = Ralnelia_Function.InputText(ModelArc.Text.ToString());

            // The ideographic comma and the fullwidth comma become ASCII commas, so keywords
            // 'a、b，c' are stored as 'a,b,c'.
            qSiteKey = qSiteKey.Replace("、", ",").Replace("，", ",");

            // The keys are written one at a time, in this order; if a later XMLUpdate throws, the
            // earlier keys stay saved.
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.SiteTitle", qSiteTitle);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.SubTitle", qSubTitle);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.SiteUrl", qSiteUrl);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.SiteKey", qSiteKey);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.SiteDes", qSiteDes);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.DirPost", qDirPost);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.DirPage", qDirPage);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.DirCat", qDirCat);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.DirArc", qDirArc);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.ModelPost", qModelPost);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.ModelPage", qModelPage);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.ModelCat", qModelCat);
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.ModelArc", qModelArc);
            // UpBuild gets the freshly filtered values directly rather than reading the file
            // again, so it sees exactly what was just written.
            Ralnelia_Html.UpBuild(qDirPost, qDirPage, qDirCat, qDirArc, qModelPost, qModelPage, qModelCat, qModelArc);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，博客设置更新成功！\\n');window.location.href='SysConfig.aspx';</script>");
        }
    }
}
