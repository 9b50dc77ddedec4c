/*
 * Edits one category chosen by the CategoryID request value. On the first request Page_Load fills
 * the form from the stored row. On postback Button1_Click reads the ID again and applies the same
 * cleaning and cuts as on input. It refuses a name or alias used by another category, then updates
 * the five text columns and alerts before going to CategoryShow.aspx. OrderID, IsOnTop, the
 * counters and VisitUrl are left untouched.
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
    public class admin_Post_CategoryEdit : System.Web.UI.Page
    {
        protected TextBox CategoryName;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label1;
        protected TextBox CategoryDir;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label2;
        protected TextBox CategoryIntro;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();

            // Loading only when not a postback keeps the user's edits; reloading on postback would
            // overwrite the text boxes before Button1_Click reads them.
            if (!IsPostBack)
            {
                int categoryID = Ralnelia_Function.RequestIsNumber("CategoryID");
                SqlDataReader sqlDataReader = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Categorys] where [CategoryID]=" + categoryID);
                // With no matching row the boxes stay empty, and the form still posts back with
                // the same ID.
                if (sqlDataReader.Read())
                {
                    CategoryName.Text = Ralnelia_Function.OutputText(sqlDataReader["CategoryName"].ToString());
                    // The alias is shown as stored, without the OutputText pass the other fields
                    // get.
                    CategoryDir.Text = sqlDataReader["CategoryDir"].ToString();
                    CategoryIntro.Text = Ralnelia_Function.OutputText(sqlDataReader["CategoryIntro"].ToString());
                    Keywords.Text = Ralnelia_Function.OutputText(sqlDataReader["Keywords"].ToString());
                    Description.Text = Ralnelia_Function.OutputText(sqlDataReader["Description"].ToString());
                }
                sqlDataReader.Close();
                sqlDataReader.Dispose();
            }
        }


        // 分类编辑
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The ID is read from the request again because the postback keeps the original query
            // string; it reaches the SQL only as an int.
            int categoryID = Ralnelia_Function.RequestIsNumber("CategoryID");
            string categoryName = Ralnelia_Function.InputText(CategoryName.Text.ToString());
            string categoryDir = Ralnelia_Function.FileNameFilter(CategoryDir.Text.ToString().Trim());
            string categoryIntro = Ralnelia_Function.InputText(CategoryIntro.Text.ToString());
            string keywords = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string description = Ralnelia_Function.InputText(Description.Text.ToString());
            keywords = keywords.Replace("，", ",").Replace("、", ",");

            categoryIntro = Ralnelia_Function.stringCut(categoryIntro, 200);
            keywords = Ralnelia_Function.stringCut(keywords, 100);
            description = Ralnelia_Function.stringCut(description, 200);

            // Excluding the row's own CategoryID lets a category be saved with its unchanged name;
            // only a different row with the same name counts as a clash.
            if ((int)ExecuteScalar("select count(*) from [Ralnelia_Categorys] where [CategoryName]=@CategoryName and [CategoryID]<>" + categoryID, new SqlParameter("@CategoryName", categoryName)) > 0)
            {
                Label1.Text = "名称已经存在";
                return;
            }

            // Same exclusion for the alias, compared ignoring case and accents. Changing "News" to
            // "news" on the same row passes, but matching another row's "NEWS" is refused.
            if ((int)ExecuteScalar("select count(*) from [Ralnelia_Categorys] where [CategoryDir]=@CategoryDir collate Chinese_PRC_CI_AI  and [CategoryID]<>" + categoryID, new SqlParameter("@CategoryDir", categoryDir)) > 0)
            {
                Label2.Text = "别名已经存在";
                return;
            }

            // An ID that matches no row updates nothing, and the success script below is still
            // written.
            string sql = "update [Ralnelia_Categorys] set [CategoryName]=@CategoryName,[CategoryDir]=@CategoryDir,[CategoryIntro]=@CategoryIntro,[Keywords]=@Keywords,[Description]=@Description where [CategoryID]=" + categoryID;
            ExecuteNonQuery(sql,
                new SqlParameter("@CategoryName", categoryName),
                new SqlParameter("@CategoryDir", categoryDir),
                new SqlParameter("@CategoryIntro", categoryIntro),
                new SqlParameter("@Keywords", keywords),
                new SqlParameter("@Description", description));

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"分类编辑\"操作成功！\\n');window.location.href='CategoryShow.aspx';</script>");
        }

        /// <summary>
        /// Adds the parameters, opens a connection that is disposed when the call returns, and
        /// returns the first column of the first row, or null when there is none.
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
        /// the caller does not check.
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
