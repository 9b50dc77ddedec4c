/*
 * Edits one row of Ralnelia_Labels, chosen by the LabelID request value. On the first GET,
 * Page_Load loads that row's title, name and content into the text boxes through OutputText.
 * Button1_Click reads LabelID again and lower-cases the name. It rejects the name if a row with a
 * different LabelID already uses it; otherwise it updates all three columns and sends the browser
 * back to LabelShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_LabelEdit : System.Web.UI.Page
    {
        protected TextBox LabelTitle;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox LabelName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox LabelContent;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            // Loading only when the request is not a postback matters: on the Save click,
            // refilling the boxes here would overwrite the posted edits before Button1_Click reads
            // them.
            if (!IsPostBack)
            {
                // RequestIsNumber yields an int that is concatenated into the SQL. If no row has
                // that ID, Read returns false and the boxes stay empty.
                int Ralnelia_LabelID = Ralnelia_Function.RequestIsNumber("LabelID");
                SqlDataReader dr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Labels] where [LabelID]=" + Ralnelia_LabelID + "");
                if (dr.Read())
                {
                    LabelTitle.Text = Ralnelia_Function.OutputText(dr["LabelTitle"].ToString());
                    LabelName.Text = Ralnelia_Function.OutputText(dr["LabelName"].ToString());
                    LabelContent.Text = Ralnelia_Function.OutputText(dr["LabelContent"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The ID is taken from the request again, not from page state, so saving depends on
            // the posted-back URL still carrying LabelID.
            int Ralnelia_LabelID = Ralnelia_Function.RequestIsNumber("LabelID");
            string Ralnelia_LabelTitle = Ralnelia_Function.InputText(LabelTitle.Text.ToString());
            string Ralnelia_LabelName = Ralnelia_Function.InputText(LabelName.Text.ToString());
            string Ralnelia_LabelContent = Ralnelia_Function.InputText(LabelContent.Text.ToString());

            Ralnelia_LabelName = Ralnelia_LabelName.ToLower();

            // Excluding the row's own LabelID lets a label be saved under its unchanged name; only
            // a clash with another row counts. For example, editing ID 5 named 'nav' passes unless
            // some other ID also has 'nav'.
            if (Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Labels] where [LabelID]<>" + Ralnelia_LabelID + " and [LabelName]=@LabelName", new SqlParameter("@LabelName", Ralnelia_LabelName))) > 0)
            {
                Label1.Text = "模块重复，请重新输入模块名称";
                return;
            }
            string Ralnelia_CommandText = "update [Ralnelia_Labels] set [LabelTitle]=@LabelTitle,[LabelName]=@LabelName,[LabelContent]=@LabelContent where [LabelID]=" + Ralnelia_LabelID + "";
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, Ralnelia_CommandText, new SqlParameter("@LabelTitle", Ralnelia_LabelTitle), new SqlParameter("@LabelName", Ralnelia_LabelName), new SqlParameter("@LabelContent", Ralnelia_LabelContent));
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"编辑饰件\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }
    }
}
