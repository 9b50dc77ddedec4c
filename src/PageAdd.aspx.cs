/*
 * Creates a standalone page, stored as a Ralnelia_Posts row with CategoryID 0. Button1_Click
 * collects the form and fills empty keywords and description from the content. It refuses an alias
 * already used by another CategoryID 0 row. It then inserts the row with fixed defaults for the
 * flags and counters, calls AttUpdate and HtmlPost(0), and returns to PageShow.aspx.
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
    public class admin_Post_PageAdd : System.Web.UI.Page
    {
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox VisitFile;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label2;
        protected CheckBox IsComment;
        protected TextBox Content;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;
        
        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();   //后台验证

            Ralnelia_Version.Copyright();      //软件版本验证（此处不能更改，改变程序运行）

            

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            // These values are fixed: not a draft, and CategoryID 0, which is the value the alias
            // check below filters on. UserID falls back to 1 when there is no tUser cookie.
            int IsDraft = 0;
            int CategoryID = 0;
            int UserID = 1;
            if (System.Web.HttpContext.Current.Request.Cookies["tUser"] != null)
            {
                // When the tUser cookie exists, a missing tUserID key gives null and ToString
                // throws. A value that is not numeric makes Convert.ToInt32 throw.
                UserID = Convert.ToInt32(System.Web.HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString());
            }

            string _Title = Ralnelia_Function.InputText(Title.Text.ToString());
            // Intro, the picture fields and VisitUrl stay empty. Only Title, Content, Keywords,
            // Description, VisitFile and the comment box come from the form.
            string _Intro = "";
            string _Content = Ralnelia_Function.InputText(Content.Text.ToString());            
            int _IsComment = 0;
            if (IsComment.Checked)
            {
                _IsComment = 1;
            }
            int _IsTop = 0;
            int _IsElite = 0;
            int ViewCount = 0;
            int CommentCount = 0;


            string _Keywords = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string _Description = Ralnelia_Function.InputText(Description.Text.ToString());
            int _IsPic = 0;
            string _PicPath = "";

            string _VisitFile = Ralnelia_Function.FileNameFilter(VisitFile.Text.ToString().Trim());
            string _VisitUrl = "";



            // The full-width comma and the enumeration comma become ASCII commas, so "a，b、c" turns
            // into "a,b,c" before the cut to 100.
            _Keywords = _Keywords.Replace("，", ",").Replace("、", ",");

            //截断
            _Title = Ralnelia_Function.stringCut(_Title, 80);           
            _Keywords = Ralnelia_Function.stringCut(_Keywords, 100);
            _Description = Ralnelia_Function.stringCut(_Description, 200);


            // Blank keywords come from Ralnelia_Auto.GetWords on the content. This runs after the
            // cut, so the generated value is not limited to 100.
            if (string.Compare(_Keywords, "") == 0)
            {
                _Keywords = Ralnelia_Auto.GetWords(_Content);
            }

            if (string.Compare(_Description, "") == 0)
            {
                // The fallback description is the content run through HTMLRemove and cut at 193, a
                // smaller limit than the 200 used for a typed description.
                _Description = Ralnelia_Function.stringCut(Ralnelia_Function.HTMLRemove(_Content), 193);
            }


          

            //***是否存在
            if ((int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Posts] where [CategoryID]=0 and [VisitFile]=@VisitFile collate Chinese_PRC_CI_AI", new SqlParameter[] { new SqlParameter("@VisitFile", _VisitFile ?? "") }) > 0)
            {
                // The check counts only CategoryID 0 rows and uses the Chinese_PRC_CI_AI
                // collation, so it ignores case and accents. A clash leaves this message in Label1
                // and nothing is saved.
                Label1.Text = "别名重复，请重新输入别名";
                return;
            }


            // The numbers and both timestamps are joined into the text, with the timestamps in
            // DateTime.Now's default string form. Every string from the form is passed as a
            // parameter.
            string _SqlQuery = "insert into [Ralnelia_Posts]([IsDraft],[CategoryID],[UserID],[Title],[Intro],[Content],[IsComment],[IsTop],[IsElite],[ViewCount],[CommentCount],[Keywords],[Description],[AddIP],[AddTime],[UpdateTime],[IsPic],[PicPath],[VisitFile],[VisitUrl]) values(" + IsDraft + "," + CategoryID + "," + UserID + ",@Title,@Intro,@Content,'" + _IsComment + "','" + _IsTop + "','" + _IsElite + "','" + ViewCount + "','" + CommentCount + "',@Keywords,@Description,@AddIP,'" + System.DateTime.Now + "','" + System.DateTime.Now + "'," + _IsPic + ",@PicPath,@VisitFile,@VisitUrl)";

            SqlParameter[] _Params = new SqlParameter[] {
                new SqlParameter("@Title", _Title ?? ""),
                new SqlParameter("@Intro", _Intro ?? ""),
                new SqlParameter("@Content", _Content ?? ""),
                new SqlParameter("@Keywords", _Keywords ?? ""),
                new SqlParameter("@Description", _Description ?? ""),
                new SqlParameter("@AddIP", Ralnelia_Function.GetClientIP() ?? ""),
                new SqlParameter("@PicPath", _PicPath ?? ""),
                new SqlParameter("@VisitFile", _VisitFile ?? ""),
                new SqlParameter("@VisitUrl", _VisitUrl ?? "")
            };

            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, _SqlQuery, _Params);

            // AttUpdate and HtmlPost run only after the insert. HtmlPost is given 0, not the new
            // row's id, which this code never reads back.
            Ralnelia_Blog.AttUpdate();   //附件应用检测

            Ralnelia_Html.HtmlPost(0);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"页面添加\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");

        }


    }

}
