/*
 * Adds a category from the form. Button1_Click cleans and cuts the inputs, picks the next OrderID,
 * and stops with a message in Label1 or Label2 when the name or directory alias is taken.
 * Otherwise it inserts the row and writes a script that alerts and navigates to CategoryShow.aspx.
 * The two private helpers each run one parameterized command on a connection that is opened and
 * disposed within the call.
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
    public class admin_Post_CategoryAdd : System.Web.UI.Page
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
        }

        // 分类添加
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Fixed starting values for the new row: not on top, no posts or comments, and an
            // empty VisitUrl; orderID is replaced below when the table has rows.
            int isOnTop = 0;
            int orderID = 1;
            string categoryName = Ralnelia_Function.InputText(CategoryName.Text.ToString());
            string categoryDir = Ralnelia_Function.FileNameFilter(CategoryDir.Text.ToString().Trim());
            string categoryIntro = Ralnelia_Function.InputText(CategoryIntro.Text.ToString());
            int postCount = 0;
            int commentCount = 0;
            string keywords = Ralnelia_Function.InputText(Keywords.Text.ToString());
            string description = Ralnelia_Function.InputText(Description.Text.ToString());
            string visitUrl = "";

            try
            {
                // Takes the OrderID of the first row in descending order and adds one, so a
                // highest value of 7 gives 8. On an empty table ExecuteScalar returns null and the
                // cast throws; a DBNull value also makes the cast throw. The catch swallows either
                // error and orderID stays 1.
                orderID = (int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Ralnelia_Categorys]  order by [OrderID] DESC,[CategoryID] DESC") + 1;
            }
            catch { }
            // Full-width commas and enumeration commas become ASCII commas, so "a，b、c" is stored
            // as "a,b,c".
            keywords = keywords.Replace("，", ",").Replace("、", ",");

            categoryIntro = Ralnelia_Function.stringCut(categoryIntro, 200);
            keywords = Ralnelia_Function.stringCut(keywords, 100);
            description = Ralnelia_Function.stringCut(description, 200);

            // The name uses the column's default comparison. The alias check below forces
            // Chinese_PRC_CI_AI, which ignores case and accents, so "News" collides with "news".
            // Either hit returns before the insert.
            if ((int)ExecuteScalar("select count(*) from [Ralnelia_Categorys] where [CategoryName]=@CategoryName", new SqlParameter("@CategoryName", categoryName)) > 0)
            {
                Label1.Text = "名称已经存在";
                return;
            }

            if ((int)ExecuteScalar("select count(*) from [Ralnelia_Categorys] where [CategoryDir]=@CategoryDir collate Chinese_PRC_CI_AI", new SqlParameter("@CategoryDir", categoryDir)) > 0)
            {
                Label2.Text = "别名已经存在";
                return;
            }

            // Only the integer flags and counters are concatenated; every text value is passed
            // through the parameters listed with the call.
            string sql = "insert into [Ralnelia_Categorys]([IsOnTop],[OrderID],[CategoryName],[CategoryDir],[CategoryIntro],[PostCount],[CommentCount],[Keywords],[Description],[VisitUrl]) values(" + isOnTop + "," + orderID + ",@CategoryName,@CategoryDir,@CategoryIntro," + postCount + "," + commentCount + ",@Keywords,@Description,@VisitUrl)";
            ExecuteNonQuery(sql,
                new SqlParameter("@CategoryName", categoryName),
                new SqlParameter("@CategoryDir", categoryDir),
                new SqlParameter("@CategoryIntro", categoryIntro),
                new SqlParameter("@Keywords", keywords),
                new SqlParameter("@Description", description),
                new SqlParameter("@VisitUrl", visitUrl));

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"分类添加\"操作成功！\\n');window.location.href='CategoryShow.aspx';</script>");
        }

        /// <summary>
        /// Adds the parameters, opens a fresh connection and returns the first column of the first
        /// row, or null when there is no row. The callers cast straight to int because count(*)
        /// always yields one int row.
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
        /// Same pattern for statements; it returns the affected row count, which Button1_Click
        /// ignores.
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
