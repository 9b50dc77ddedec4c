/*
 * Edits one Ralnelia_Posts row chosen by the PostID request value. The first load fills the form.
 * Button1_Click cleans and cuts the fields and fills an empty keyword or description from the
 * content. It refuses an alias already used by another row whose CategoryID is 0. It then updates
 * the row with the current time and calls Ralnelia_Blog.AttUpdate and Ralnelia_Html.HtmlPost for
 * this ID before alerting and going to PageShow.aspx.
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
    public class admin_Post_PageEdit : System.Web.UI.Page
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
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();

            // Filled only on the first request, so the values the user types reach Button1_Click
            // unchanged on postback.
            if (!IsPostBack)
            {
                int postID = Ralnelia_Function.RequestIsNumber("PostID");
                SqlDataReader sqlDataReader = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Posts] where [PostID]=" + postID);
                if (sqlDataReader.Read())
                {
                    VisitFile.Text = sqlDataReader["VisitFile"].ToString();
                    // Only a stored 0 unchecks the box; any other value leaves it in the state the
                    // markup declares.
                    if (Convert.ToInt32(sqlDataReader["IsComment"].ToString()) == 0)
                    {
                        IsComment.Checked = false;
                    }
                    Title.Text = Ralnelia_Function.OutputText(sqlDataReader["Title"].ToString());
                    Content.Text = Ralnelia_Function.OutputText(sqlDataReader["Content"].ToString());
                    Keywords.Text = Ralnelia_Function.OutputText(sqlDataReader["Keywords"].ToString());
                    Description.Text = Ralnelia_Function.OutputText(sqlDataReader["Description"].ToString());
                }
                sqlDataReader.Close();
                sqlDataReader.Dispose();
            }
        }

        // 编辑页面
        protected void Button1_Click(object sender, EventArgs e)
        {
            int postID = Ralnelia_Function.RequestIsNumber("PostID");
            string title = Ralnelia_Function.InputText(Title.Text.ToString());
            string content = Ralnelia_Function.InputText(Content.Text.ToString());
            // The checkbox is stored as 1 when checked and 0 otherwise.
            int isComment = 0;
            if (IsComment.Checked)
            {
                isComment = 1;
            }
            string keywords = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string description = Ralnelia_Function.InputText(Description.Text.ToString());
            string visitFile = Ralnelia_Function.FileNameFilter(VisitFile.Text.ToString().Trim());
            keywords = keywords.Replace("，", ",").Replace("、", ",");

            // The cuts run before the automatic fill below. Generated keywords therefore skip the
            // 100 limit and the comma normalization, and a generated description gets its own cut
            // at 139.
            title = Ralnelia_Function.stringCut(title, 80);
            keywords = Ralnelia_Function.stringCut(keywords, 100);
            description = Ralnelia_Function.stringCut(description, 200);

            // 如果关键字内容为空，则自动提取关键字
            if (string.Compare(keywords, "") == 0)
            {
                keywords = Ralnelia_Auto.GetWords(content);
            }
            // 如果简介内容为空，则自动提取简介
            if (string.Compare(description, "") == 0)
            {
                // Built from the content with HTML removed, then cut at 139.
                description = Ralnelia_Function.stringCut(Ralnelia_Function.HTMLRemove(content), 139);
            }

            // The alias must be unique only among rows with CategoryID 0, compared ignoring case
            // and accents. The row being edited is excluded so it can keep its own alias.
            if ((int)ExecuteScalar("select count(*) from [Ralnelia_Posts] where [PostID]<>" + postID + " and [CategoryID]=0 and [VisitFile]=@VisitFile collate Chinese_PRC_CI_AI", new SqlParameter("@VisitFile", visitFile)) > 0)
            {
                Label1.Text = "别名重复，请重新输入别名";
                return;
            }

            // UpdateTime is DateTime.Now written as text in the server's current culture format,
            // which SQL Server must be able to parse; postID and isComment are plain ints.
            string sql = "update [Ralnelia_Posts] set [Title]=@Title,[Content]=@Content,[IsComment]=" + isComment + ",[Keywords]=@Keywords,[Description]=@Description,[UpdateTime]='" + System.DateTime.Now + "',[VisitFile]=@VisitFile where [PostID]=" + postID;
            ExecuteNonQuery(sql,
                new SqlParameter("@Title", title),
                new SqlParameter("@Content", content),
                new SqlParameter("@Keywords", keywords),
                new SqlParameter("@Description", description),
                new SqlParameter("@VisitFile", visitFile));

            // These run only after the update, so they work from the saved row.
            Ralnelia_Blog.AttUpdate();
            Ralnelia_Html.HtmlPost(postID);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"页面编辑\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");
        }

        /// <summary>
        /// Adds the parameters, opens a connection that is disposed on return and returns the first
        /// column of the first row; the caller's count(*) always gives one int.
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
        /// Runs a parameterized statement on its own connection and returns the affected row count,
        /// which the caller ignores.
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
