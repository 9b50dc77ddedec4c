/*
 * Edits one post, chosen by the PostID query value. First load fills the form from Ralnelia_Posts:
 * the category dropdown, the flag boxes and a link to the current picture. It also builds a back
 * link to PostShow.aspx or to pSearch.aspx, depending on skey. Button1_Click rebuilds every field,
 * can save a new picture and fills an empty intro, keywords or description from the content. It
 * then checks the alias and updates the row, removes a replaced picture, and calls AttUpdate and
 * HtmlPost before redirecting back the same way.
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
using System.Drawing.Imaging;
using System.Data.SqlClient;


namespace Ralnelia.Blog
{
    public class admin_Post_PostEdit : System.Web.UI.Page
    {
        protected HtmlTableCell ftitle;
        protected HtmlTableCell sCategoryID;
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox VisitFile;
        protected Label Label2;
        protected TextBox Content;
        protected TextBox Keywords;
        protected FileUpload FileUpload1;
        protected HtmlGenericControl xispic;
        /// <summary>
        /// OldPicPath carries the stored picture path from the first load to the postback. The save
        /// reuses it when no file is uploaded and deletes that file when a new one replaces it.
        /// </summary>
        protected Label OldPicPath;
        protected TextBox Intro;
        protected TextBox Description;
        protected CheckBox IsTop;
        protected CheckBox IsElite;
        protected CheckBox IsComment;
        protected Button Button1;
        protected HtmlForm form1;
        
        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();   //后台验证

            Ralnelia_Version.Copyright();      //软件版本验证（此处不能更改，改变程序运行）


            if (!(IsPostBack))
            {

                int PostID = Ralnelia_Function.RequestIsNumber("PostID");

                //绑定数据
                System.Data.SqlClient.SqlDataReader _dr;
                
                _dr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Posts] where [PostID]=" + PostID, null);
                if (_dr.Read())
                {
                    // The dropdown is raw HTML placed in sCategoryID. Button1_Click therefore
                    // reads the chosen category from Request["CategoryID"] rather than from a
                    // server control.
                    sCategoryID.InnerHtml = Ralnelia_Blog.CategoryDrop(Convert.ToInt32(_dr["CategoryID"].ToString()));                    
                    Title.Text = Ralnelia_Function.OutputText(_dr["Title"].ToString());
                    // VisitFile is shown as stored, without the OutputText step used for the other
                    // text fields.
                    VisitFile.Text = _dr["VisitFile"].ToString();
                    Intro.Text = Ralnelia_Function.OutputText(_dr["Intro"].ToString());
                    Content.Text = Ralnelia_Function.OutputText(_dr["Content"].ToString());
                    Keywords.Text = Ralnelia_Function.OutputText(_dr["Keywords"].ToString());
                    Description.Text = Ralnelia_Function.OutputText(_dr["Description"].ToString());
                    
                    // IsComment is only ever set to off here, and IsTop and IsElite are only ever
                    // set to on. In the other cases the check boxes keep their initial states.
                    if (Convert.ToInt32(_dr["IsComment"].ToString()) == 0)
                    {
                        IsComment.Checked = false;
                    }

                    if (Convert.ToInt32(_dr["IsTop"].ToString()) == 1)
                    {
                        IsTop.Checked = true;
                    }

                    if (Convert.ToInt32(_dr["IsElite"].ToString()) == 1)
                    {
                        IsElite.Checked = true;
                    }

                    OldPicPath.Text = _dr["PicPath"].ToString();
                    // The picture link appears only when IsPic is 1, while OldPicPath is filled in
                    // either case.
                    if (Convert.ToInt32(_dr["IsPic"].ToString()) == 1)
                    {
                        xispic.InnerHtml = "<a href=\"" + _dr["PicPath"].ToString() + "\" target=\"_blank\">图</a>";
                    }                   
                }
                _dr.Close();
                _dr.Dispose();


                int Page = 1;
                if (Request["Page"] != null)
                {
                    Page = Convert.ToInt32(Request["Page"].ToString());
                }

                string skey = "";
                if (Request["skey"] != null)
                {
                    skey = Request["skey"].ToString();
                }

                // A non-empty skey sends the back link to pSearch.aspx with the search term and
                // page. The term is URL-encoded and its single quotes become %27, so it cannot
                // close the quoted iurl argument.
                if (string.Compare(skey, "") == 0)
                {
                    ftitle.InnerHtml = "编辑日志&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('PostShow.aspx?Page=" + Page + "');\" >返回管理</a>";
                }
                else
                {
                    ftitle.InnerHtml = "编辑日志&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('pSearch.aspx?skey=" + HttpUtility.UrlEncode(skey).Replace("'", "%27") + "&Page=" + Page + "');\" >返回管理</a>";

                }



            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int PostID = Ralnelia_Function.RequestIsNumber("PostID");

            // CategoryID defaults to 1 when the request has no CategoryID value. A value that is
            // not numeric makes Convert.ToInt32 throw.
            int CategoryID = 1;
            if (Request["CategoryID"] != null)
            {
                CategoryID = Convert.ToInt32(Request["CategoryID"].ToString());
            }

            string _Title = Ralnelia_Function.InputText(Title.Text.ToString());
            string _Intro = Ralnelia_Function.InputText(Intro.Text.ToString());
            string _Content = Ralnelia_Function.InputText(Content.Text.ToString());

            int _IsComment = 0;
            if (IsComment.Checked)
            {
                _IsComment = 1;
            }
            int _IsTop = 0;
            if (IsTop.Checked)
            {
                _IsTop = 1;
            }
            int _IsElite = 0;
            if (IsElite.Checked)
            {
                _IsElite = 1;
            }

            string _Keywords = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string _Description = Ralnelia_Function.InputText(Description.Text.ToString());

            // _IsPic starts at 1. It drops to 0 only when no file is uploaded and the old path is
            // empty.
            int _IsPic = 1;
            string _PicPath = "";
            string _OldPicPath = OldPicPath.Text.ToString();


            string _VisitFile = Ralnelia_Function.FileNameFilter(VisitFile.Text.ToString().Trim());
            

            //截断
            _Title = Ralnelia_Function.stringCut(_Title, 80);
            _Intro = Ralnelia_Function.stringCut(_Intro, 800);
            _Keywords = Ralnelia_Function.stringCut(_Keywords, 100);
            _Description = Ralnelia_Function.stringCut(_Description, 200);


            //编辑时，连文件都可以不上传
            if (FileUpload1.HasFile)
            {

                try
                {
                    // A new picture goes under /upfile/syspic/ in a folder named after the current
                    // year and month (yyyyMM), with the file name from GetFileName. The folder is
                    // created before SaveAs writes to the mapped path.
                    _PicPath = "/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/" + Ralnelia_Function.GetFileName(FileUpload1.FileName);
                    Ralnelia_Function.FolderCreat("/upfile/syspic/" + DateTime.Now.ToString("yyyyMM") + "/");
                    FileUpload1.SaveAs(Server.MapPath(_PicPath));
                    FileUpload1.Dispose();                    
                }
                catch
                {
                    // A failure in building the path, creating the folder or saving the file stops
                    // here, so the row is not updated.
                    Label1.Text = "图片上传失败";
                    return;
                }
            }
            else
            {
                // With no upload the old path is kept. The comparison after the update then sees
                // no change and deletes nothing.
                _PicPath = _OldPicPath;

                //如果原文件为空
                if (string.Compare(_OldPicPath, "")==0)
                {
                    _IsPic = 0;
                }
           }



            if (string.Compare(_Intro, "") == 0)
            {
                // An empty intro, empty keywords and an empty description are rebuilt from the
                // content after the cuts above. GetDiaryIntro is given its own limit of 800, and
                // the description fallback is cut at 193.
                _Intro = Ralnelia_Function.GetDiaryIntro(_Content, 800);
            }

            if (string.Compare(_Keywords, "") == 0)
            {
                _Keywords = Ralnelia_Auto.GetWords(_Content);
            }

            if (string.Compare(_Description, "") == 0)
            {
                _Description = Ralnelia_Function.stringCut(Ralnelia_Function.HTMLRemove(_Content), 193);
            }


            // The commas are converted after the GetWords fallback, so generated keywords are
            // converted too before TagsAdd receives them.
            _Keywords = _Keywords.Replace("，", ",").Replace("、", ",");


            //更新数据表
            Ralnelia_Blog.TagsAdd(_Keywords);


            // An empty VisitFile skips the alias check. Otherwise the check counts rows with a
            // nonzero CategoryID other than this post, under the Chinese_PRC_CI_AI collation.
            // TagsAdd has already run even when this check refuses the save.
            if (string.Compare(_VisitFile, "") != 0)
            {
                //***是否存在
                if ((int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Posts] where [CategoryID]<>0 and [PostID]<>" + PostID + " and [VisitFile]=@VisitFile collate Chinese_PRC_CI_AI", new SqlParameter[] { new SqlParameter("@VisitFile", _VisitFile) }) > 0)
                {
                    Label2.Text = "别名重复，请重新输入别名";
                    return;
                }
            }




            // CategoryID, the flags, IsPic and PostID are ints joined into the text, and
            // UpdateTime uses DateTime.Now's default string form. The strings go in as parameters.
            // AddTime, the counters and the draft flag are not touched.
            string _SqlQuery = "update [Ralnelia_Posts] set [CategoryID]=" + CategoryID + ",[Title]=@Title,[Intro]=@Intro,[Content]=@Content,[IsComment]=" + _IsComment + ",[IsTop]=" + _IsTop + ",[IsElite]=" + _IsElite + ",[Keywords]=@Keywords,[Description]=@Description,[UpdateTime]='" + System.DateTime.Now + "',[IsPic]=" + _IsPic + ",[PicPath]=@PicPath,[VisitFile]=@VisitFile where [PostID]=" + PostID;

            SqlParameter[] _Params = new SqlParameter[] {
                new SqlParameter("@Title", _Title ?? ""),
                new SqlParameter("@Intro", _Intro ?? ""),
                new SqlParameter("@Content", _Content ?? ""),
                new SqlParameter("@Keywords", _Keywords ?? ""),
                new SqlParameter("@Description", _Description ?? ""),
                new SqlParameter("@PicPath", _PicPath ?? ""),
                new SqlParameter("@VisitFile", _VisitFile ?? "")
            };

            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, _SqlQuery, _Params);

            //新图片已保存，删除原文件
            if (string.Compare(_PicPath, _OldPicPath) != 0)
            {
                // The old file is removed only after the update has run, and only when a new
                // upload changed the path.
                Ralnelia_Function.FileDelete(_OldPicPath);
            }


            Ralnelia_Blog.AttUpdate();   //附件应用检测

            // HtmlPost receives this post's id, after the row and the attachments are updated.
            Ralnelia_Html.HtmlPost(PostID);   //生成静态

            
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            // The redirect matches the back link built on first load. Page and skey are read from
            // the request again, and skey is encoded the same way.
            string skey = "";
            if (Request["skey"] != null)
            {
                skey = Request["skey"].ToString();
            }


            if (string.Compare(skey, "") == 0)
            {
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"日志编辑\"操作成功！\\n');window.location.href='PostShow.aspx?Page=" + Page + "';</script>");
            }
            else
            {

                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"日志编辑\"操作成功！\\n');window.location.href='pSearch.aspx?skey=" + HttpUtility.UrlEncode(skey).Replace("'", "%27") + "&Page=" + Page + "';</script>");
            }



        }
    }
}
