/*
 * Admin page for editing one row of Ralnelia_Tags, selected by the TagID request value read
 * through RequestIsNumber. On the first request it fills the text boxes from that row and builds a
 * heading with a link back to TagShow.aspx at the current page. On submit it cleans and limits the
 * values and requires the tag text to be longer than one character and unused by any other tag. It
 * then updates the row and sends a script that alerts and returns to the same list page.
 */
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
    public class admin_Post_TagEdit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlTableCell ftitle;
        protected TextBox TagText;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label1;
        protected TextBox HitCount;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox CiteCount;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            if (!IsPostBack)
            {
                int id = Ralnelia_Function.RequestIsNumber("TagID");

                // If no row has this id, the reader returns nothing and the boxes stay empty.
                SqlDataReader sdr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Tags] where [TagID]=" + id + "", null);
                if (sdr.Read())
                {
                    // Text columns pass through OutputText before display, and on submit the typed
                    // values go back through InputText.
                    TagText.Text = Ralnelia_Function.OutputText(sdr["TagText"].ToString());
                    HitCount.Text = sdr["HitCount"].ToString();
                    CiteCount.Text = sdr["CiteCount"].ToString();
                    Keywords.Text = Ralnelia_Function.OutputText(sdr["Keywords"].ToString());
                    Description.Text = Ralnelia_Function.OutputText(sdr["Description"].ToString());
                }
                sdr.Close();
                sdr.Dispose();

                int page = 1;
                // The Page value defaults to 1 and is carried into the back link, so the list
                // reopens on the page the user came from.
                if (Request["Page"] != null)
                {
                    page = Convert.ToInt32(Request["Page"].ToString());
                }

                ftitle.InnerHtml = "编辑标签&nbsp;&nbsp;<a  href=\"javascript:igoto();\" onClick=\"javascript:iurl('TagShow.aspx?page=" + page + "');\" >返回管理</a>";

            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            int id = Ralnelia_Function.RequestIsNumber("TagID");
            int TagLen = 0;
            string  TagText_t = Ralnelia_Function.InputText(TagText.Text.ToString());
            // The hit and cite counters can be edited and are written back exactly as typed once
            // converted to integers.
            int HitCount_t = Convert.ToInt32(HitCount.Text.ToString());
            int CiteCount_t = Convert.ToInt32(CiteCount.Text.ToString());
            // The length is taken from the cleaned text, so the stored TagLen matches the stored
            // TagText rather than the raw input.
            TagLen = TagText_t.Length;
            string Keywords_t =Ralnelia_Function.InputText(Keywords.Text.ToString());
            string Description_t = Ralnelia_Function.InputText(Description.Text.ToString());

            Keywords_t = Ralnelia_Function.stringCut(Keywords_t, 100);
            Description_t = Ralnelia_Function.stringCut(Description_t, 200);
            // Full-width and enumeration commas become ASCII commas after the 100-character cut;
            // each replacement is one character for one, so the length stays the same.
            Keywords_t = Keywords_t.Replace("，", ",").Replace("、", ",");

            // A tag needs at least two characters after cleaning: a one-character or empty tag is
            // refused with a message and nothing is saved.
            if (TagLen > 1)
            {

                // The row being edited is excluded from the count, so saving a tag with its own
                // unchanged text passes the duplicate check.
                if ((int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Tags] where [TagID]<>" + id + " and [TagText]=@TagText", new SqlParameter[] { new SqlParameter("@TagText", TagText_t) }) > 0)
                {
                    Label1.Text = "名称已经存在！";
                    return;
                }


                // TagLen is recalculated on every save, so it follows any change to the tag text.
                string SqlStr="update [Ralnelia_Tags] set [TagLen]="+TagLen+",[TagText]=@TagText,[HitCount]="+HitCount_t+",[CiteCount]="+CiteCount_t+",[Keywords]=@Keywords,[Description]=@Description  where [TagID]="+id+"";
                SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@TagText", TagText_t),
                    new SqlParameter("@Keywords", Keywords_t),
                    new SqlParameter("@Description", Description_t)
                };
                //写入数据库
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, SqlStr, parms);



                // The Page value is read again on submit so the success script can return to the
                // same list page.
                int page = 1;
                if (Request["Page"] != null)
                {
                    page = Convert.ToInt32(Request["Page"].ToString());
                }
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"标签词语编辑\"操作成功！\\n');window.location.href='TagShow.aspx?page=" + page + "';</script>");

            }
            else
            {
                Label1.Text = "标签词不复合要求！";

            }

        }
    }
}
