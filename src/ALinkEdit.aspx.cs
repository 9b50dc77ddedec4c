/*
 * Edits one external link, chosen by the LinkID query value. On first load it reads that row from
 * Ralnelia_ALinks into the three text boxes. On submit Button1_Click reads LinkID again and
 * processes and cuts the fields. It refuses a name used by any other link, then updates the row,
 * calls creat_alinks and returns to ALinkShow.aspx.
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
    public class admin_Post_ALinkEdit : System.Web.UI.Page
    {
        protected TextBox LinkName;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label1;
        protected TextBox LinkDes;
        protected TextBox LinkUrl;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();   //后台验证

            Ralnelia_Version.Copyright();      //软件版本验证（此处不能更改，改变程序运行）


            // Loading only when the request is not a postback keeps the stored values from
            // overwriting the user's edits when the form is submitted.
            if (!(IsPostBack))
            {

                int LinkID = Ralnelia_Function.RequestIsNumber("LinkID");

                //绑定数据
                System.Data.SqlClient.SqlDataReader _dr;
                // LinkID comes from RequestIsNumber as an int and is appended to the query text.
                // If no row matches, the boxes stay empty.
                _dr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_ALinks] where [LinkID]=" + LinkID, null);
                if (_dr.Read())
                {
                    LinkName.Text = Ralnelia_Function.OutputText(_dr["LinkName"].ToString());
                    LinkDes.Text = Ralnelia_Function.OutputText(_dr["LinkDes"].ToString());
                    LinkUrl.Text = Ralnelia_Function.OutputText(_dr["LinkUrl"].ToString());
                }
                _dr.Close();
                _dr.Dispose();

            }


        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            // LinkID is read from the request again on postback, because the page holds no field
            // or control that keeps it from the first load.
            int LinkID = Ralnelia_Function.RequestIsNumber("LinkID");

            string _LinkName = Ralnelia_Function.InputText(LinkName.Text.ToString());
            string _LinkDes = Ralnelia_Function.InputText(LinkDes.Text.ToString());
            string _LinkUrl = Ralnelia_Function.InputText(LinkUrl.Text.ToString());


            //截断
            _LinkName = Ralnelia_Function.stringCut(_LinkName, 80);
            _LinkDes = Ralnelia_Function.stringCut(_LinkDes, 200);
            _LinkUrl = Ralnelia_Function.stringCut(_LinkUrl, 120);


            //***是否存在
            if ((int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_ALinks] where [LinkID]<>" + LinkID + " and [LinkName]=@LinkName", new SqlParameter[] { new SqlParameter("@LinkName", _LinkName ?? "") }) > 0)
            {
                // [LinkID]<>LinkID leaves out the row being edited. Keeping the link's own name
                // passes. Taking a name held by another link (say, editing link 3 to link 5's
                // name) shows this message and stops before the update.
                Label1.Text = "名称已经存在！";
                return;
            }



            string _SqlQuery = "update [Ralnelia_ALinks] set [LinkName]=@LinkName,[LinkDes]=@LinkDes,[LinkUrl]=@LinkUrl where [LinkID]=" + LinkID;

            SqlParameter[] _Params = new SqlParameter[] {
                new SqlParameter("@LinkName", _LinkName ?? ""),
                new SqlParameter("@LinkDes", _LinkDes ?? ""),
                new SqlParameter("@LinkUrl", _LinkUrl ?? "")
            };

            // The update runs before creat_alinks, so the regeneration happens with the edited
            // values already saved.
            Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, _SqlQuery, _Params);

            //生成静态文件
            Ralnelia_Html.creat_alinks();
            
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"外链编辑\"操作成功！\\n');window.location.href='ALinkShow.aspx';</script>");
        }

    }
}
