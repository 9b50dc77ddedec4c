using System;
using System.Web;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 版本与授权
    /// </summary>
    public class Ralnelia_Version
    {
        #region 序列号是否合法（规则同 key.aspx）
        private static bool SNValid()
        {
            string sn = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SN");
            // The serial must be exactly 71 characters long and contain at least one hyphen;
            // nothing else about it is checked.
            return sn.Length == 71 && sn.IndexOf("-") > -1;
        }
        #endregion

        #region 软件授权验证
        /// <summary>
        /// 软件授权验证：序列号不合法时以提示结束页面
        /// </summary>
        public static void Copyright()
        {
            if (!SNValid())
            {
                // target="_top" makes the link replace the whole admin frame page, not only the
                // iframe.
                HttpContext.Current.Response.Write("<div style=\"padding:20px;color:#d00;\">本程序尚未注册，请先 <a href=\"/admin/key.aspx\" target=\"_top\">输入网站序列号</a>。</div>");
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 未注册提示
        /// <summary>
        /// 未注册提示，已保存序列号时为空
        /// </summary>
        public static string SNPrompt()
        {
            // Any non-empty value counts as registered here, even one that SNValid rejects.
            if (Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SN").Length > 0)
            {
                return "";
            }
            return "本程序尚未注册，<a href=\"key.aspx\">输入网站序列号</a>";
        }
        #endregion

        #region 版本号
        public const string Version = "Ralnelia Blog 1.0";
        #endregion

        #region 管理后台主页面
        /// <summary>
        /// 管理后台主页面：顶栏、菜单、框架与在线检查脚本
        /// </summary>
        public static string SysMain()
        {
            string strRetuen = "";
            try
            {
                HttpRequest req = HttpContext.Current.Request;
                // A missing id value or a missing tUser cookie makes these lookups throw, and the
                // catch reports that as V01.
                string sid = req["id"].ToString();
                string sUser = req.Cookies["tUser"]["tUserName"];
                string sTitle = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.SiteTitle");
                strRetuen = strRetuen + "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\" />\r\n<title>管理后台 - " + sTitle + "</title>\r\n";
                strRetuen = strRetuen + "<link href=\"skin/admin.css\" rel=\"stylesheet\" type=\"text/css\" />\r\n</head>\r\n<body>\r\n";
                //顶栏
                strRetuen = strRetuen + "<div id=\"top\"><b>" + sTitle + "</b> 管理后台　用户：" + HttpUtility.HtmlEncode(sUser) + "<a href=\"/\" target=\"_blank\">查看网站</a><a href=\"sysQuit.aspx\">退出</a></div>\r\n";
                //菜单
                strRetuen = strRetuen + "<div id=\"menu\">\r\n";
                // Each group string alternates address and caption, separated by "|".
                strRetuen = strRetuen + MenuGroup("系统", "System/EditPass.aspx|修改密码|System/UserAdd.aspx|添加用户|System/UserShow.aspx|用户管理|System/SysConfig.aspx|博客设置|System/LabelAdd.aspx|添加饰件|System/LabelShow.aspx|饰件管理|System/ThemeShow.aspx|主题管理");
                strRetuen = strRetuen + MenuGroup("内容", "Post/PostAdd.aspx|写文章|Post/PostShow.aspx|文章管理|Post/PageAdd.aspx|添加页面|Post/PageShow.aspx|页面管理|Post/CategoryAdd.aspx|添加分类|Post/CategoryShow.aspx|分类管理|Post/CommentShow.aspx|评论管理|Post/TagAdd.aspx|添加标签|Post/TagShow.aspx|标签管理|Post/ALinkAdd.aspx|添加链接|Post/ALinkShow.aspx|链接管理|Post/AttShow.aspx|附件管理");
                strRetuen = strRetuen + "<form action=\"Post/pSearch.aspx\" method=\"get\" target=\"ifrm\"><input type=\"text\" name=\"skey\" size=\"12\" /><input type=\"submit\" value=\"搜索\" /></form>\r\n";
                // Ampersands are written as &amp; because the text goes inside an href attribute.
                strRetuen = strRetuen + MenuGroup("生成", "Post/generate.aspx?create=all&amp;furl=../sysHome.aspx|全部重构|Post/generate.aspx?create=index&amp;furl=../sysHome.aspx|生成首页|Post/generate.aspx?create=category&amp;cid=0&amp;furl=../sysHome.aspx|生成分类");
                strRetuen = strRetuen + "</div>\r\n";
                //框架
                strRetuen = strRetuen + "<div id=\"main\"><iframe name=\"ifrm\" id=\"ifrm\" src=\"sysHome.aspx\" frameborder=\"0\"></iframe></div>\r\n";
                //在线检查：打开时检查地址，每分钟更新在线时间并检查在线状态
                strRetuen = strRetuen + "<script type=\"text/javascript\">\r\n";
                // The id is JavaScript-string-encoded so it can sit inside the quoted literal.
                strRetuen = strRetuen + "var sid=\"" + HttpUtility.JavaScriptStringEncode(sid) + "\";\r\n";
                strRetuen = strRetuen + "function sget(u,f){var x=new XMLHttpRequest();x.open(\"GET\",u,true);x.onreadystatechange=function(){if(x.readyState==4)f(x.responseText);};x.send(null);}\r\n";
                strRetuen = strRetuen + "function scheck(s){if(s!=\"succeed\")window.location.href=\"Default.aspx\";}\r\n";
                strRetuen = strRetuen + "window.onload=function(){sget(\"/common/sysUrl.aspx?id=\"+sid+\"&sUrl=\"+encodeURIComponent(location.href),scheck);";
                // Every 60000 ms the script calls sysUpdate and then sysOnlines; only the
                // sysOnlines reply is checked, and anything other than "succeed" sends the browser
                // away.
                strRetuen = strRetuen + "setInterval(function(){sget(\"/common/sysUpdate.aspx?id=\"+sid,function(){sget(\"/common/sysOnlines.aspx?id=\"+sid,scheck);});},60000);};\r\n";
                strRetuen = strRetuen + "</script>\r\n</body>\r\n</html>\r\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("V01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }

        //菜单组：地址|名称|地址|名称...
        private static string MenuGroup(string mTitle, string mLinks)
        {
            string strRetuen = "<h4>" + mTitle + "</h4>\r\n";
            string[] a = mLinks.Split('|');
            // Reads items in pairs; an unpaired trailing item is ignored, so "a|A|b" gives one
            // link.
            for (int i = 0; i + 1 < a.Length; i += 2)
            {
                strRetuen = strRetuen + "<a href=\"" + a[i] + "\" target=\"ifrm\">" + a[i + 1] + "</a>\r\n";
            }
            return strRetuen;
        }
        #endregion

        #region 管理后台欢迎页
        /// <summary>
        /// 管理后台欢迎页：统计、版本、授权状态
        /// </summary>
        public static string SysHome()
        {
            // Runs before the try, so anything it throws is not reported as V02.
            Ralnelia_System.security_ifrm();
            string strRetuen = "";
            try
            {
                strRetuen = strRetuen + "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\" />\r\n<title>欢迎</title>\r\n";
                strRetuen = strRetuen + "<link href=\"skin/admin.css\" rel=\"stylesheet\" type=\"text/css\" />\r\n</head>\r\n<body>\r\n";
                strRetuen = strRetuen + "<table class=\"ftable\" cellspacing=\"0\" cellpadding=\"0\">\r\n<tr><td class=\"ftitle\" colspan=\"2\">欢迎使用管理后台</td></tr>\r\n";
                // Posts and pages share one table and differ only by CategoryID 0.
                strRetuen = strRetuen + HomeRow("文章", "select count(*) from [Ralnelia_Posts] where [CategoryID]<>0");
                strRetuen = strRetuen + HomeRow("页面", "select count(*) from [Ralnelia_Posts] where [CategoryID]=0");
                strRetuen = strRetuen + HomeRow("分类", "select count(*) from [Ralnelia_Categorys]");
                strRetuen = strRetuen + HomeRow("评论", "select count(*) from [Ralnelia_Comments]");
                strRetuen = strRetuen + HomeRow("标签", "select count(*) from [Ralnelia_Tags]");
                strRetuen = strRetuen + HomeRow("用户", "select count(*) from [Ralnelia_Users]");
                strRetuen = strRetuen + "<tr><td class=\"fname\">版本</td><td class=\"finput\">" + Version + "</td></tr>\r\n";
                string sPrompt = SNPrompt();
                // An empty prompt means some serial is stored.
                strRetuen = strRetuen + "<tr><td class=\"fname\">授权</td><td class=\"finput\">" + (sPrompt.Length == 0 ? "已注册" : sPrompt) + "</td></tr>\r\n";
                strRetuen = strRetuen + "</table>\r\n</body>\r\n</html>\r\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("V02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }

        //统计行
        private static string HomeRow(string mName, string mSql)
        {
            // Each statistic opens its own connection, and the scalar count is converted to int.
            int n = Convert.ToInt32(Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, System.Data.CommandType.Text, mSql));
            return "<tr><td class=\"fname\">" + mName + "</td><td class=\"finput\">" + n + "</td></tr>\r\n";
        }
        #endregion
    }
}
