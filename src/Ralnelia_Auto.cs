/*
 * Builds a comma-separated keyword string for a post by matching stored tags against the post's
 * text with markup stripped. All tag texts are loaded from the database first, then tried longest
 * first with a case-insensitive search. Each match is appended until the next one would push the
 * result past 100 characters. On any exception it writes an error code and the message to the
 * response and ends it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 自动处理
    /// </summary>
    public class Ralnelia_Auto
    {
        #region 自动获取关键字：正文中出现的标签，长的在前，不超过100字符
        public static string GetWords(string mContent)
        {
            string strRetuen = "";
            try
            {
                string text = Ralnelia_Function.HTMLRemove(mContent ?? "");
                List<string> tags = new List<string>();
                SqlDataReader sr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select [TagText] from [Ralnelia_Tags] order by [TagID]");
                while (sr.Read())
                {
                    tags.Add(sr["TagText"].ToString());
                }
                sr.Close();
                foreach (string t in tags.OrderByDescending(x => x.Length))
                {
                    if (t.Length == 0 || text.IndexOf(t, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    string s = strRetuen.Length > 0 ? strRetuen + "," + t : t;
                    // The loop stops at the first match that would overflow, so shorter matching
                    // tags after it are not tried. Example: at length 98, adding a 3-character tag
                    // gives 98 + 1 + 3 = 102, which ends the loop.
                    if (s.Length > 100) break;
                    strRetuen = s;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }
        #endregion
    }
}
