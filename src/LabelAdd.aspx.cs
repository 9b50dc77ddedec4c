/*
 * Creates a new label row in Ralnelia_Labels from a title, name and content form. The name is
 * lower-cased after InputText, and the next OrderID is one more than the highest existing OrderID.
 * A name that already exists is rejected with a message in Label1 before any insert. On success
 * the handler writes a script that alerts and moves the browser to LabelShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Ralnelia.Blog
{
    public class admin_System_LabelAdd : System.Web.UI.Page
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
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // New labels are always inserted with IsSystem 0. OrderID starts at 1 as the fallback
            // when the lookup below yields nothing usable.
            int Ralnelia_IsSystem = 0;
            int Ralnelia_OrderID = 1;
            string Ralnelia_LabelTitle = Ralnelia_Function.InputText(LabelTitle.Text.ToString());
            string Ralnelia_LabelName = Ralnelia_Function.InputText(LabelName.Text.ToString());
            string Ralnelia_LabelContent = Ralnelia_Function.InputText(LabelContent.Text.ToString());

            // Lower-casing here makes the duplicate check and the stored value use the same form,
            // so a name typed as 'Nav' is checked and stored as 'nav'.
            Ralnelia_LabelName = Ralnelia_LabelName.ToLower();
            try
            {
                // The query sorts OrderID descending, so its first value is the largest OrderID:
                // with rows at 3 and 7, the new label gets 8. A null scalar converts to 0, giving
                // 1, and any exception is swallowed and leaves the default 1.
                Ralnelia_OrderID = Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Ralnelia_Labels]  order by [OrderID] DESC,[LabelID] DESC")) + 1;
            }
            catch
            {
            }
            if (Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_Labels] where [LabelName]=@LabelName", new SqlParameter("@LabelName", Ralnelia_LabelName))) > 0)
            {
                Label1.Text = "模块重复，请重新输入模块名称";
                return;
            }
            // Only the two integer values are concatenated into the SQL text; the three form
            // strings go in as parameters.
            string Ralnelia_CommandText = "insert into [Ralnelia_Labels]([IsSystem],[OrderID],[LabelTitle],[LabelName],[LabelContent]) values(" + Ralnelia_IsSystem + "," + Ralnelia_OrderID + ",@LabelTitle,@LabelName,@LabelContent)";
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, Ralnelia_CommandText, new SqlParameter("@LabelTitle", Ralnelia_LabelTitle), new SqlParameter("@LabelName", Ralnelia_LabelName), new SqlParameter("@LabelContent", Ralnelia_LabelContent));
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"饰件添加\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }
    }
}
