/*
 * Adds a tag from the form. Button1_Click reads the tag text and two counters and accepts the tag
 * only when its cleaned text has at least two characters and no row has the same text. It then
 * inserts the tag as not elite with the current time and writes a script that alerts and navigates
 * to TagShow.aspx. Rejections are shown in Label1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Ralnelia.Blog
{
    public class admin_Post_TagAdd : System.Web.UI.Page
    {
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
        }

        // 添加标签
        protected void Button1_Click(object sender, EventArgs e)
        {
            int tagLen = 0;
            string tagText = Ralnelia_Function.InputText(TagText.Text.ToString());
            // Both counters must be integer text; Convert.ToInt32 throws on empty or non-numeric
            // input, and this happens before the length check.
            int hitCount = Convert.ToInt32(HitCount.Text.ToString());
            int citeCount = Convert.ToInt32(CiteCount.Text.ToString());

            int isElite = 0;
            // The length is taken after InputText, so TagLen stores the cleaned length; "ab" gives
            // 2 and passes, while "a" gives 1 and is rejected.
            tagLen = tagText.Length;
            string keywords = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string description = Ralnelia_Function.InputText(Description.Text.ToString());
            keywords = Ralnelia_Function.stringCut(keywords, 100);
            description = Ralnelia_Function.stringCut(description, 200);
            // Here the commas are normalized after the cut; each replacement swaps one character
            // for one, so the length is unchanged.
            keywords = keywords.Replace("，", ",").Replace("、", ",");
            if (tagLen > 1)
            {
                // Plain equality under the column's default collation; no collation is forced for
                // tag text.
                if ((int)ExecuteScalar("select count(*) from [Ralnelia_Tags] where [TagText]=@TagText", new SqlParameter("@TagText", tagText)) > 0)
                {
                    Label1.Text = "名称已经存在！";
                    return;
                }

                // UpdateTime is DateTime.Now as text in the current culture format, which SQL
                // Server must be able to parse; the numbers are ints, and the text values go
                // through parameters.
                string sql = "insert into [Ralnelia_Tags]([TagLen],[TagText],[HitCount],[CiteCount],[Keywords],[Description],[IsElite],[UpdateTime]) values(" + tagLen + ",@TagText," + hitCount + "," + citeCount + ",@Keywords,@Description," + isElite + ",'" + System.DateTime.Now + "')";
                ExecuteNonQuery(sql,
                    new SqlParameter("@TagText", tagText),
                    new SqlParameter("@Keywords", keywords),
                    new SqlParameter("@Description", description));

                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"标签词添加\"操作成功！\\n');window.location.href='TagShow.aspx';</script>");
            }
            else
            {
                Label1.Text = "标签词不复合要求！";
            }
        }

        /// <summary>
        /// Adds the parameters, opens a connection that is disposed on return and returns the first
        /// column of the first row, or null when there is none.
        /// </summary>
        private static object ExecuteScalar(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(Ralnelia_SqlHelper.DbConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs a parameterized statement the same way and returns the affected row count, which
        /// the caller ignores.
        /// </summary>
        private static int ExecuteNonQuery(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(Ralnelia_SqlHelper.DbConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }
    }
}
