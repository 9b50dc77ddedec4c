using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
namespace Ralnelia.Blog
{
    public class admin_Post_PostAdd : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlTableCell sCategoryID;
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox VisitFile;
        protected Label Label2;
        protected TextBox Content;
        protected TextBox Keywords;
        protected FileUpload FileUpload1;
        protected TextBox Intro;
        protected TextBox Description;
        protected CheckBox IsTop;
        protected CheckBox IsElite;
        protected CheckBox IsComment;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            if (!IsPostBack)
            {
                this.sCategoryID.InnerHtml = Ralnelia_Blog.CategoryDrop(1);

            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Posts added here are always stored with IsDraft 0.
            int IsDraft = 0; //布尔值
            //分类
            int CategoryID = 1;
            // The category comes from the raw request field, not from a server control, and stays
            // 1 when that field is absent.
            if (Request["CategoryID"] != null)
            {
                CategoryID = Convert.ToInt32(Request["CategoryID"].ToString());
            }
            //作者
            int UserID = 1;
            // The author falls back to UserID 1 when the request carries no tUser cookie;
            // otherwise it is taken from that cookie's tUserID subkey.
            if (HttpContext.Current.Request.Cookies["tUser"] != null)
            {
                UserID = Convert.ToInt32(HttpContext.Current.Request.Cookies["tUser"]["tUserID"].ToString());
            }

            string Title_t = Ralnelia_Function.InputText(Title.Text.ToString());
            string Intro_t = Ralnelia_Function.InputText(Intro.Text.ToString());
            string Content_t = Ralnelia_Function.InputText(Content.Text.ToString());

            // Each checkbox becomes 0 or 1 for the insert.
            int IsComment_t = 0;
            if (IsComment.Checked) { IsComment_t = 1; }
            int IsTop_t = 0;
            if (IsTop.Checked) { IsTop_t = 1; }
            int IsElite_t = 0;
            if (IsElite.Checked) { IsElite_t = 1; }

            int ViewCount = 0;
            int CommentCount = 0;

            string Keywords_t = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string Description_t = Ralnelia_Function.InputText(Description.Text.ToString());

            //上传图片
            int IsPic = 0;
            string PicPath = "";
            string VisitFile = Ralnelia_Function.FileNameFilter(this.VisitFile.Text.ToString().Trim());
            string VisitUrl = "";

            // The limits are title 80, intro 800, keywords 100 and description 200. They apply to
            // typed text before the auto-fill steps below, which set their own lengths.
            Title_t = Ralnelia_Function.stringCut(Title_t, 80);
            Intro_t = Ralnelia_Function.stringCut(Intro_t, 800);
            Keywords_t = Ralnelia_Function.stringCut(Keywords_t, 100);
            Description_t = Ralnelia_Function.stringCut(Description_t, 200);

            //判断是否已经选择文件  
            if (this.FileUpload1.HasFile)
            {
                try
                {
                    //用于获取文件扩展名和重设置文件名  
                    PicPath = "/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/" + Ralnelia_Function.GetFileName(this.FileUpload1.FileName);
                    // The folder is created before SaveAs, which writes to the mapped physical
                    // path and needs the directory to exist.
                    Ralnelia_Function.FolderCreat("/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/");
                    this.FileUpload1.SaveAs(Server.MapPath(PicPath));  //保存图片到指定的目录
                    this.FileUpload1.Dispose();
                    IsPic = 1;
                }
                catch 
                {
                    Label1.Text = "图片上传失败";
                    // Any failure while saving ends the whole add: no row is inserted and none of
                    // the later steps run.
                    return;
                }
            }


            //自动获取简介
            if (string.Compare(Intro_t, "") == 0)
            {
                Intro_t = Ralnelia_Function.GetDiaryIntro(Content_t, 800);
            }

            //自动获取关键字
            if (string.Compare(Keywords_t, "") == 0)
            {
                Keywords_t = Ralnelia_Auto.GetWords(Content_t);
            }
            //自动获取描述
            if (string.Compare(Description_t, "") == 0)
            {
                // The automatic description is the content with HTML removed, cut to 193
                // characters.
                Description_t = Ralnelia_Function.stringCut(Ralnelia_Function.HTMLRemove(Content_t), 193);
            }
            // Full-width commas and enumeration commas are replaced one for one with ASCII commas,
            // so the length limit applied earlier still holds. The stored keywords and the text
            // passed to TagsAdd therefore use a single separator.
            Keywords_t = Keywords_t.Replace("，", ",").Replace("、", ",");
            // TagsAdd runs before the alias check below, so it has already run when the page
            // returns on a duplicate alias.
            Ralnelia_Blog.TagsAdd(Keywords_t);

            // An empty alias skips the uniqueness check. Otherwise duplicates are counted only
            // among posts whose CategoryID is not 0, using the Chinese_PRC_CI_AI collation, which
            // ignores case and accents.
            if (string.Compare(VisitFile, "") != 0)
            {
                if ((int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Posts] where [CategoryID]<>0 and [VisitFile]=@VisitFile collate Chinese_PRC_CI_AI", new SqlParameter[] { new SqlParameter("@VisitFile", VisitFile) }) > 0)
                {
                    Label2.Text = "别名重复，请重新输入别名";
                    return;
                }
            }



            // Values computed in code are built into the statement text, while all text taken from
            // the form goes through parameters. AddTime and UpdateTime both receive the current
            // time, and VisitUrl is always an empty string here.
            string sql = "insert into [Ralnelia_Posts]([IsDraft],[CategoryID],[UserID],[Title],[Intro],[Content],[IsComment],[IsTop],[IsElite],[ViewCount],[CommentCount],[Keywords],[Description],[AddIP],[AddTime],[UpdateTime],[IsPic],[PicPath],[VisitFile],[VisitUrl]) values("+IsDraft+","+CategoryID+","+UserID+",@Title,@Intro,@Content,'"+IsComment_t+"','"+IsTop_t+"','"+IsElite_t+"','"+ViewCount+"','"+CommentCount+"',@Keywords,@Description,@AddIP,'"+DateTime.Now+"','"+DateTime.Now+"',"+IsPic+",@PicPath,@VisitFile,@VisitUrl)";
            SqlParameter[] parms = new SqlParameter[]
            {
                new SqlParameter("@Title", Title_t),
                new SqlParameter("@Intro", Intro_t),
                new SqlParameter("@Content", Content_t),
                new SqlParameter("@Keywords", Keywords_t),
                new SqlParameter("@Description", Description_t),
                new SqlParameter("@AddIP", Ralnelia_Function.GetClientIP()),
                new SqlParameter("@PicPath", PicPath),
                new SqlParameter("@VisitFile", VisitFile),
                new SqlParameter("@VisitUrl", VisitUrl)
            };
            //写入数据库
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, sql, parms);



            //分类文章数加1
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Categorys] set [PostCount]=[PostCount]+1 where [CategoryID]=" + CategoryID + "", null);
            //用户文章数加1
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "update [Ralnelia_Users] set [PostCount]=[PostCount]+1 where [UserID]=" + UserID + "", null);
            //更新附件里的日志编号
            Ralnelia_Blog.AttUpdate();


            Ralnelia_Html.HtmlPost(0);

            // The success message and the move to PostShow.aspx happen in the browser through the
            // written script, not through a server redirect.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"日志添加\"操作成功！\\n');window.location.href='PostShow.aspx';</script>");

        }
    }
}
