/*
 * Loads a theme template file into a text box and saves edits back, limited to files under the
 * configured ThemePath. Page_Load and Button1_Click both read ThemePath and the tPath request
 * value. Both redirect to TemplateShow.aspx when a non-empty tPath falls outside the theme folder,
 * as judged by IsInThemeFolder. For paths containing '.css', a CodeMirror script block is also
 * written into scode.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_TemplateEdit : System.Web.UI.Page
    {
        protected HtmlTableCell ftitle;
        protected HtmlTableCell fPath;
        protected TextBox TemplateContent;
        protected Button Button1;
        protected HtmlGenericControl scode;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            if (!IsPostBack)
            {
                string qPath = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
                string qtPath = "";

                if (Request["tPath"] != null)
                {
                    qtPath = Request["tPath"].ToString();
                }
                // An empty tPath skips the folder check, and the page goes on with an empty path.
                if (qtPath.Length > 0 && !IsInThemeFolder(qPath, qtPath))
                {
                    Response.Redirect("TemplateShow.aspx?tPath=" + qPath);
                    return;
                }
                ftitle.InnerHtml = "模板编辑&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateShow.aspx?tPath=" + qPath + "');\" >返回管理</a>";
                fPath.InnerHtml = qtPath;
                TemplateContent.Text = Ralnelia_System.TemplateRead(qtPath);
                // LastIndexOf(".css") > 0 holds for any occurrence after the first character, not
                // only as the final extension.
                if (qtPath.LastIndexOf(".css") > 0)
                {
                    scode.InnerHtml = "<script type=\"text/javascript\" src=\"../tcode/css.js\"></script>\r\n<script>CodeMirror.fromTextArea(document.getElementById(\"TemplateContent\"), {lineNumbers: true,theme:\"default\"});</script>\r\n";
                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string qPath = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
            string qtPath = "";

            if (Request["tPath"] != null)
            {
                qtPath = Request["tPath"].ToString();
            }
            // The check is repeated on save because tPath is read from this request again, not
            // carried over from the earlier GET.
            if (qtPath.Length > 0 && !IsInThemeFolder(qPath, qtPath))
            {
                Response.Redirect("TemplateShow.aspx?tPath=" + qPath);
                return;
            }
            string qContent = TemplateContent.Text.ToString();
            Ralnelia_System.FileCreate(qContent, qtPath);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板编辑成功！\\n');window.location.href='TemplateShow.aspx?tPath=" + qPath + "';</script>");
        }

        /// <summary>
        /// Maps both paths to full physical paths and accepts the file only if it lies under the
        /// theme root. The root gets exactly one trailing separator, so a sibling such as
        /// ...\theme2\x does not count as being inside ...\theme. GetFullPath resolves '..'
        /// segments before the prefix test, and any exception while mapping counts as outside.
        /// </summary>
        private bool IsInThemeFolder(string qPath, string qtPath)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(Server.MapPath(qPath)).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                string file = System.IO.Path.GetFullPath(Server.MapPath(qtPath));
                return file.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
    }
}
