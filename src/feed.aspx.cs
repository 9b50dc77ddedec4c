/*
 * Builds an RSS 2.0 document as one string and writes it out. Channel fields are read from
 * /xml/webconfig.config through XMLRead. One item is added for each post whose CategoryID is not
 * 0, newest PostID first, and each item runs its own scalar query for the category name. If
 * building an item throws, the string is cut back to its length before that item, so a bad row is
 * dropped without leaving a half-written element.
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
    public class feed : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string Content = "";
            Content = Content + "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            Content = Content + "<rss version=\"2.0\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:trackback=\"http://madskills.com/public/xml/rss/module/trackback/\" xmlns:wfw=\"http://wellformedweb.org/CommentAPI/\" xmlns:slash=\"http://purl.org/rss/1.0/modules/slash/\">\r\n";
            Content = Content + "<channel>\r\n";
            Content = Content + "<title><![CDATA[" + Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteTitle") + "]]></title>\r\n";
            Content = Content + "<link>" + Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteUrl") + "</link>\r\n";
            Content = Content + "<description><![CDATA[" + Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteDes") + "]]></description>\r\n";
            Content = Content + "<language>zh-CN</language>\r\n";
            // The 'r' pattern yields the RFC 1123 text form that RSS pubDate values use.
            Content = Content + "<pubDate>" + System.DateTime.Now.GetDateTimeFormats('r')[0].ToString() + "</pubDate>\r\n";
            Content = Content + "<generator>" + Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteUrl") + "/rss.aspx</generator>\r\n";
            SqlDataReader SDr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_Posts] where [CategoryID]<>0 order by [PostID] DESC");
            while (SDr.Read())
            {
                // Saved length of the finished part, used by the catch to roll back a partial
                // item.
                int iItemStart = Content.Length;
                try
                {
                    string sCategoryName = (string)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "SELECT [CategoryName] FROM [Ralnelia_Categorys] where [CategoryID]=" + Convert.ToInt32(SDr["CategoryID"].ToString()));
                    Content = Content + "<item>\r\n";
                    Content = Content + "<title><![CDATA[" + Ralnelia_Function.OutputText(SDr["Title"].ToString()) + "]]></title>\r\n";
                    Content = Content + "<link>" + Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteUrl") + Ralnelia_Function.OutputText(SDr["VisitUrl"].ToString()) + "</link>\r\n";
                    Content = Content + "<pubDate>" + Convert.ToDateTime(SDr["AddTime"].ToString()).GetDateTimeFormats('r')[0].ToString() + "</pubDate>\r\n";
                    // guid and link are built the same way, the site URL followed by the stored
                    // VisitUrl.
                    Content = Content + "<guid>" + Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteUrl") + Ralnelia_Function.OutputText(SDr["VisitUrl"].ToString()) + "</guid>\r\n";
                    Content = Content + "<description><![CDATA[" + Ralnelia_Function.HTMLRemove(Ralnelia_Function.OutputText(SDr["Intro"].ToString())) + "]]></description>\r\n";
                    Content = Content + "<category><![CDATA[" + Ralnelia_Function.OutputText(sCategoryName) + "]]></category>\r\n";
                    Content = Content + "</item>\r\n";
                }
                catch
                {
                    //丢弃未写完的条目
                    Content = Content.Substring(0, iItemStart);
                }
            }
            // The reader is closed only after every row is consumed, before the closing tags are
            // appended.
            SDr.Close();
            SDr.Dispose();
            Content = Content + "</channel>\r\n";
            Content = Content + "</rss>\r\n";
            Response.Write(Content);
        }
  }
}
