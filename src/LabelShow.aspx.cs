/*
 * Lists labels and deletes those named in the delID request value. The list HTML from
 * Ralnelia_Blog.LabelList is assigned first. If delID is present, its comma-separated entries are
 * parsed and removed. The page then redirects to itself, so the list is rebuilt without the delID
 * parameter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

namespace Ralnelia.Blog
{
    public class admin_System_LabelShow : System.Web.UI.Page
    {
        protected HtmlTableCell fshow;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            Ralnelia_Version.Copyright();
            fshow.InnerHtml = Ralnelia_Blog.LabelList();
            if (Request["delID"] != null)
            {
                string Ralnelia_DelIDs = "";
                // Each entry is trimmed and kept only if it parses as an int: delID '3, x,12'
                // becomes '3,12'. If nothing parses, no delete runs, but the redirect still
                // happens.
                foreach (string Ralnelia_Item in Request["delID"].ToString().Split(','))
                {
                    int Ralnelia_ID;
                    if (int.TryParse(Ralnelia_Item.Trim(), out Ralnelia_ID))
                    {
                        Ralnelia_DelIDs += (Ralnelia_DelIDs.Length > 0 ? "," : "") + Ralnelia_ID;
                    }
                }
                if (Ralnelia_DelIDs.Length > 0)
                {
                    string Ralnelia_CommandText = "delete from [Ralnelia_Labels] where [LabelID]" + "  in (" + Ralnelia_DelIDs + ")" + "";
                    Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, Ralnelia_CommandText);
                }
                Response.Redirect("LabelShow.aspx");
            }
        }
    }
}
