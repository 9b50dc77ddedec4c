/*
 * Theme management page. Page_Load lists the themes, then checks three request values in turn:
 * qThemePath switches the active theme, delThemePath removes a theme folder, and export builds a
 * package and redirects to a download. Button1_Click saves an uploaded file under /temp/ with a
 * random GUID name. It then hands that file to Ralnelia_System.ThemeRelease, whose boolean result
 * picks the success or failure alert.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_ThemeShow : System.Web.UI.Page
    {
        protected FileUpload FileUpload1;
        protected Button Button1;
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            // The list is built before any action below runs, so a change made in this request
            // shows only on the next load.
            fshow.InnerHtml = Ralnelia_System.ThemeList();
            if (Request["qThemePath"] != null)
            {
                // The path is stored in the config first and then passed to UpThemePath. The
                // confirm script then sends the user either to generate.aspx?create=all, which
                // returns to this page afterwards, or straight back here.
                Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.ThemePath", Request["qThemePath"].ToString());
                Ralnelia_Html.UpThemePath(Request["qThemePath"].ToString());
                Response.Write("<script language='javascript'>if(confirm('\\n恭喜您，新主题更改成功。\\n\\n博客重构后新主题才会生效，是否立即重构？\\n')){window.location.href='../Post/generate.aspx?create=all&furl=../System/ThemeShow.aspx';}else{window.location.href='ThemeShow.aspx';}</script>");
            }
            if (Request["delThemePath"] != null)
            {
                //只删除主题目录之内的文件夹
                string tDelPath = Server.MapPath(Request["delThemePath"].ToString());
                // IsInFolder is applied in both directions between the mapped target and /theme/.
                // The folder is deleted only when the first test holds and the reversed one does
                // not, and the page redirects back either way.
                if (Ralnelia_System.IsInFolder(tDelPath, Server.MapPath("/theme/")) && !Ralnelia_System.IsInFolder(Server.MapPath("/theme/"), tDelPath))
                {
                    Ralnelia_Function.FolderDelete(Request["delThemePath"].ToString());
                }
                Response.Redirect("ThemeShow.aspx");
            }

            if (Request["export"] != null)
            {
                string Ralnelia_ThemePath = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ThemePath");
                Response.Redirect("/common/LoadFile.aspx?filePath=" + Ralnelia_System.ThemeCreate(Ralnelia_ThemePath));
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string saveDir = "/temp/";

            // A fresh GUID for each upload keeps two uploads from writing to the same temporary
            // file.
            Guid myGuid = Guid.NewGuid();
            string saveFileName = saveDir + myGuid.ToString() + ".ralnelia";
            // When there is no file or the save fails, Response.End stops the request after the
            // alert script, so ThemeRelease is never reached.
            if (FileUpload1.HasFile)
            {
                try
                {
                    FileUpload1.SaveAs(Server.MapPath(saveFileName));
                    FileUpload1.Dispose();
                }
                catch
                {
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"主题上传\"可能失败！\\n');window.location.href='ThemeShow.aspx';</script>");
                    Response.End();
                }
            }
            else
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n请选择你要上传的qwx文件！\\n');window.location.href='ThemeShow.aspx';</script>");
                Response.End();
            }
            if (Ralnelia_System.ThemeRelease(saveFileName))
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"主题上传\"操作成功！\\n');window.location.href='ThemeShow.aspx';</script>");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"主题上传\"可能失败！\\n');window.location.href='ThemeShow.aspx';</script>");
            }
        }
    }
}
