/*
 * Handles login bookkeeping, per-request checks and theme and template file management for a web
 * admin area, with every method static and working on HttpContext.Current. On login, LoginFailNum
 * reads or creates the failure row for the user name and client IP, and LoginFailAdd writes a new
 * count. LoginSuccess then sets cookies, records the login, and replaces the user's online row
 * with the current session ID, which security_ifrm checks later. LoginSecurityID issues a random
 * 32-character token in a cookie, and security_main compares it with the incoming id parameter.
 * The theme code lists themes and template files as HTML strings, and it packs a theme folder into
 * a Base64 XML package (ThemeCreate) or unpacks one (ThemeRelease), with IsInFolder keeping
 * written files under the theme directory.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security; 
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
namespace Ralnelia.Blog
{
	/// <summary>
	/// Every member except the empty constructor is static, so no instance state is kept between
	/// calls. Shared state lives in the database tables, cookies, session and files under the site
	/// root.
	/// </summary>
	public class Ralnelia_System
	{
        public Ralnelia_System()
        {
        }

        #region 创建SQL参数
        /// <summary>
        /// 创建SQL参数，空值按空字符串处理
        /// </summary>
        private static SqlParameter SqlParam(string mName, object mValue)
        {
            // A null value is sent as an empty string. For example, SqlParam("@UserName", null)
            // makes the query compare against '' instead of getting a parameter with no value.
            return new SqlParameter(mName, mValue ?? "");
        }
        #endregion

        #region 系统 - 用户登录
        #region 判断登录错误次数，返回错误次数
        /// <summary>
        /// 判断登录错误次数，返回错误次数
        /// </summary>
        /// <returns></returns>
        public static int LoginFailNum(string mUserName)
        {
            // Stays 0 when no row exists, when the row is stale, or when the row is new.
            int mLoginFailNum = 0; 
            try
            {
                SqlDataReader sr;
                // Failure rows are keyed by both user name and client IP, so the same name from
                // another IP keeps a separate count. Only the first matching row is read.
                sr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select * from [Ralnelia_UFails] where [UserName]=@UserName and [LoginIP]=@LoginIP", new SqlParameter[] { SqlParam("@UserName", mUserName), SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()) });
                if(sr.Read())
                {
                    // The difference returned here is tested against 6900, the window given in the
                    // comment below.
                    int iTimeDiffer = Ralnelia_Function.TimeDiffer(System.DateTime.Now, Convert.ToDateTime(sr["LoginTime"])); //相差秒数 
                    // For a stale row, LoginTime is restamped to now and 0 is returned, but the
                    // FailNum column is left unchanged. The caller's next LoginFailAdd with that 0
                    // writes 1, so the count restarts. Example: FailNum 4 and LoginTime two hours
                    // old (7200 > 6900) returns 0.
                    if ( iTimeDiffer > 6900 ) //1小时55分
                    {
                      string strSql = "update [Ralnelia_UFails] set [LoginTime]=@LoginTime where [UserName]=@UserName and [LoginIP]=@LoginIP";
                      Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString , CommandType.Text, strSql, new SqlParameter[] { SqlParam("@LoginTime", System.DateTime.Now), SqlParam("@UserName", mUserName), SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()) });
                    }else
                    {
                      // Inside the window the stored count is returned. For example, a LoginTime
                      // 10 minutes old (600 ≤ 6900) with FailNum 3 returns 3.
                      mLoginFailNum=Convert.ToInt32(sr["FailNum"].ToString() );
                    }
                }
                else
                {
                    // The first attempt from a name and IP pair creates the row with FailNum 0, so
                    // that LoginFailAdd and the reset in LoginSuccess have a row to update.
                    string strSql = "insert into [Ralnelia_UFails]([UserName],[LoginIP],[LoginTime],[FailNum])  values(@UserName,@LoginIP,@LoginTime,0)";
                    Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString , CommandType.Text, strSql, new SqlParameter[] { SqlParam("@UserName", mUserName), SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()), SqlParam("@LoginTime", System.DateTime.Now) });
                }
                sr.Close();
                sr.Dispose();
            }
            catch (Exception ex)
            {
                // Response.End aborts the request, so the return below is not reached after an
                // error.
                HttpContext.Current.Response.Write("Sys_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mLoginFailNum;
        }
        #endregion
       
        #region 用户登录失败增加登录失败次数
        /// <summary>
        /// 用户登录失败增加登录失败次数
        /// </summary>
        public static void LoginFailAdd(string mUserName, int mFailNum)
        {
            try
            {
                // The stored count is the passed value plus one, not an increment done in SQL, so
                // callers pass the number LoginFailNum just returned. For example, mFailNum 2
                // stores 3. If no row exists for the name and IP, nothing changes.
                string strSql = "update [Ralnelia_UFails] set [FailNum]=" + (mFailNum + 1) + " where [UserName]=@UserName and [LoginIP]=@LoginIP";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString , CommandType.Text, strSql, new SqlParameter[] { SqlParam("@UserName", mUserName), SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()) });
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 用户登录成功
        /// <summary>
        /// 用户登录成功
        /// </summary>
        /// <param name="mUserID">mUserID</param>
        public static void LoginSuccess(int mUserID,string mUserName,bool isRem )
        {
            //Step 1 创建cookies
            try
            {
                // The tUser cookie carries the user ID, user name and session ID as subkeys and
                // lasts one day. security_ifrm requires this cookie and reads tUserName from it.
                HttpCookie cookieLogin = new HttpCookie("tUser");
                cookieLogin["tUserID"] = Ralnelia_Function.OutputText(mUserID.ToString());
                cookieLogin["tUserName"] = Ralnelia_Function.OutputText(mUserName);
                cookieLogin["tSessionID"] = HttpContext.Current.Session.SessionID.ToString();
                cookieLogin.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(cookieLogin);
            }
            catch (Exception ex)
            {
                // Each of the four steps has its own try and all of them report Sys_A03. Because
                // Response.End aborts the request, a failure in one step stops every later step.
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            //Stpe 2 处理是否记住密码
            try
            {
                // When remember is chosen, only the user name is kept, for 365 days, in a cookie
                // separate from tUser.
                if( isRem )
                {
                    HttpCookie cookieRem = new HttpCookie("remUserName");
                    cookieRem.Value = Ralnelia_Function.OutputText( mUserName );
                    cookieRem.Expires = DateTime.Now.AddDays(365);
                    HttpContext.Current.Response.Cookies.Add(cookieRem);
                }else
                {
                    // Setting Expires to now asks the browser to drop any stored remUserName.
                    // Indexing Response.Cookies adds the entry if it is not already there.
                    HttpContext.Current.Response.Cookies["remUserName"].Expires = DateTime.Now.AddDays(0);
                }
            }catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }

            //Step 3 更新登录信息
            try
            {
                // The Users row is matched by name. mUserID only goes into the cookie.
                string strSql = "update [Ralnelia_Users] set [LoginIP]=@LoginIP,[LoginTime]=@LoginTime where [UserName]=@UserName";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, strSql, new SqlParameter[] { SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()), SqlParam("@LoginTime", System.DateTime.Now), SqlParam("@UserName", mUserName) });
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            //Stpe 3 删除在线表记录，重新加入 新的记录
            try
            {
                // Deleting and then inserting keeps one online row per user name, tied to the
                // current session. A login from another browser replaces that row, so
                // security_ifrm then rejects the older session.
                string strSql1 = "delete from [Ralnelia_UOnlines] where [UserName]=@UserName";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, strSql1, new SqlParameter[] { SqlParam("@UserName", mUserName) });
                string strSql2 = "insert into [Ralnelia_UOnlines]([UserName],[OSessionID],[LoginIP],[LoginTime],[UpdateTime])  values(@UserName,@OSessionID,@LoginIP,@LoginTime,@UpdateTime)";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, strSql2, new SqlParameter[] { SqlParam("@UserName", mUserName), SqlParam("@OSessionID", HttpContext.Current.Session.SessionID.ToString()), SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()), SqlParam("@LoginTime", System.DateTime.Now), SqlParam("@UpdateTime", System.DateTime.Now) });
                // Resets the failure count only for this name and IP. Rows for other IPs keep
                // their counts.
                string strSql3 = "update [Ralnelia_UFails] set [FailNum]=0  where [UserName]=@UserName and [LoginIP]=@LoginIP";
                Ralnelia_SqlHelper.ExecuteNonQuery(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, strSql3, new SqlParameter[] { SqlParam("@UserName", mUserName), SqlParam("@LoginIP", Ralnelia_Function.GetClientIP()) });
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 返回随机安全ID，防止103攻击(CC,SCL 注入，篡改url)
        /// <summary>
        /// 返回随机安全ID，防止103攻击(CC,SCL 注入，篡改url)
        /// </summary>
        public static string LoginSecurityID()
        {
            string mString = "";
            try
            {
                // 16 random bytes become 32 hex characters below.
                byte[] bytes = new byte[16];
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    rng.GetBytes(bytes);
                }
                // BitConverter gives text such as "0A-1F-…", 47 characters for 16 bytes. Removing
                // the dashes leaves 32 characters, and lower-casing makes the value match what
                // security_main compares and length-checks.
                mString = BitConverter.ToString(bytes).Replace("-", "");
                mString = mString.ToLower();
                // The token is stored in a one-day cookie and also returned. security_main expects
                // the same value back in the request's id parameter.
                HttpCookie cookieLogin = new HttpCookie("SecurityID");
                cookieLogin.Value = mString;
                cookieLogin.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(cookieLogin);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("Sys_A04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mString;
        }
        #endregion


        #endregion

        #region 获取传入的安全码，对比cookies中的安全码，作为防止URL安全处理，防止恶意插入SQL注入
        /// <summary>
        /// 获取传入的安全码，对比cookies中的安全码，作为防止URL安全处理，防止恶意插入SQL注入
        /// </summary>
        public static void security_main()
        {
            //主页面  判断链接地址，传入的参数不一致，则包含恶意插入SQL注入
            try
            {
                // Request["id"] searches the query string, form, cookies and server variables in
                // turn. A missing id ends the request with the alert and redirect.
                if (HttpContext.Current.Request["id"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                    // Response.End throws ThreadAbortException, and the when-filter on the catch
                    // lets it pass. Each failed check therefore ends the request at once instead
                    // of running the checks that follow.
                    HttpContext.Current.Response.End();
                }
                else
                {
                    // Only the presence of tUser is checked here. Its contents are not compared.
                    if (HttpContext.Current.Request.Cookies["tUser"] == null)
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }
                    if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }

                    //对比
                    string strGetID = HttpContext.Current.Request["id"].ToString();
                    // string.Compare with no options is case-sensitive, so an uppercase copy of
                    // the lowercase token issued by LoginSecurityID fails.
                    if (string.Compare(strGetID, HttpContext.Current.Request.Cookies["SecurityID"].Value.ToString()) != 0)
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }

                    // Runs after the equality test, so it rejects an id and cookie that match but
                    // are not 32 characters, for example both empty.
                    if (strGetID.Length != 32)
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                        HttpContext.Current.Response.End();
                    }
                }
            }catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                // Any other exception gets the same alert and redirect, so the client sees one
                // form of response for every failure.
                HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"security error\");window.location.href=\"Default.aspx\";</script>");
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 获取登录后的cookies，作为权限控制
        /// <summary>
        /// 获取登录后的cookies，作为权限控制
        /// </summary>
        public static void security_ifrm()
        {
            //框架里面
            try
            {
                // Redirects use ../Default.aspx because these checks serve framed pages one
                // directory below the main page.
                if (HttpContext.Current.Request.Cookies["tUser"] == null)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");
                    HttpContext.Current.Response.End();
                }
                if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");
                    HttpContext.Current.Response.End();
                } 
                //cookies中的用户须在本会话登录，与在线表一致
                if ((int)Ralnelia_SqlHelper.ExecuteScalar(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, "select count(*) from [Ralnelia_UOnlines] where [UserName]=@UserName and [OSessionID]=@OSessionID", new SqlParameter[] { SqlParam("@UserName", Ralnelia_Function.InputText(HttpContext.Current.Request.Cookies["tUser"]["tUserName"])), SqlParam("@OSessionID", HttpContext.Current.Session.SessionID) }) == 0)
                {
                    // Reached when the online table has no row pairing the cookie's user name with
                    // this session ID. LoginSuccess writes that row, so a tUser cookie from
                    // another or earlier session fails even though it is present. count(*) comes
                    // back as an int, which the cast relies on.
                    HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");
                    HttpContext.Current.Response.End();
                }
            }catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                // Errors such as a tUser cookie without a tUserName subkey end here with the same
                // redirect.
                HttpContext.Current.Response.Write("<script language='javascript'>alert(\"security error\");window.location.href='../Default.aspx';</script>");
                HttpContext.Current.Response.End();
            }
        }
        #endregion


        #region 用户管理 - 列出所有用户
        /// <summary>
        /// 用户管理 - 列出所有用户
        /// </summary>
        /// <returns></returns>
        public static string UserList()
        {
            String strRetuen = "";
            SqlDataReader sr = null;
            try
            {
                //表头
                strRetuen = strRetuen + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\"  style=\"width:100%;\">\r\n";
                strRetuen = strRetuen + "<tr>";
                strRetuen = strRetuen + "<td class=\"stitle\">邮箱</td>";
                strRetuen = strRetuen + "<td class=\"stitle\">昵称</td>";
                strRetuen = strRetuen + "<td class=\"stitle\">登录IP</td>";
                strRetuen = strRetuen + "<td class=\"stitle\">登录时间</td>";
                strRetuen = strRetuen + "<td class=\"stitle\">操作</td>";
                strRetuen = strRetuen + "</tr>\r\n";
                //循环读取生成记录

                string sqlstr = "select * from [Ralnelia_Users]  order by  [UserID]";
                // Users are listed in UserID order. The null argument means the query takes no
                // parameters.
                sr = Ralnelia_SqlHelper.ExecuteReader(Ralnelia_SqlHelper.DbConnectionString, CommandType.Text, sqlstr, null);

                while (sr.Read() == true)
                {
                    strRetuen = strRetuen + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                    strRetuen = strRetuen + "<td class=\"srow\" >" + sr["UserName"] + "</td>";
                    strRetuen = strRetuen + "<td class=\"srow\" >" + sr["NickName"] + "</td>";
                    strRetuen = strRetuen + "<td class=\"srow\" >" + sr["LoginIP"] + "</td>";
                    // LoginTime is converted through its string form and shown as, for example,
                    // 2020-01-05 08:03:09 style 24-hour text.
                    strRetuen = strRetuen + "<td class=\"srow\" >" + Convert.ToDateTime(sr["LoginTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "</td>";
                    strRetuen = strRetuen + "<td class=\"srow\" >";
                    // Accounts with UserType 9 get greyed text without links, so they cannot be
                    // reset or deleted from this list.
                    if (Convert.ToInt32(sr["UserType"].ToString()) == 9)
                    {
                        strRetuen = strRetuen + "<font  color=\"#999999\">初始密码</font>";
                        strRetuen = strRetuen + "<font  color=\"#999999\">删除</font>";
                    }
                    else
                    {
                        // itip receives the confirmation text and a query string such as ?PwdID=7.
                        // The reset and delete themselves are handled by whatever page reads PwdID
                        // and delID.
                        strRetuen = strRetuen + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要把该帐号的密码初始化为 t123456 吗？','?PwdID=" + sr["UserID"] + "');return false;\" >初始密码</a>";
                        strRetuen = strRetuen + "<a href=\"javascript:igoto();\" onClick=\"javascript:itip('确定要删除该用户吗？','?delID=" + sr["UserID"] + "');return false;\" >删除</a>";
                    }
                    strRetuen = strRetuen + "</td>";
                    strRetuen = strRetuen + "</tr>\r\n";
                }
                sr.Close();
                sr.Dispose();
                strRetuen = strRetuen + "</table>\r\n";
            }
            catch (Exception ex)
            {
                // The reader is closed before the error code is written and the response ends.
                if (sr != null) sr.Close();
                HttpContext.Current.Response.Write("D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }
        #endregion

        #region 主题管理 - 模板列表
        #region 模板列表
        /// <summary>
        /// 模板列表
        /// </summary>
        /// <returns></returns>
        public static string ThemeList()
        {

            String strRetuen = "";
            try
            {
                // The configured value is compared exactly with "/theme/<folder>/" below, so it
                // must be stored in that form, with both slashes.
                string strCurTheme = Ralnelia_Function.XMLRead("/xml/webconfig.config", "configuration.ThemePath");         //当前模板
                string strFilePath = "/theme/";
                //显示theme文件夹下面的文件目录
                //theme.xml
                DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath(strFilePath));
                // Every subdirectory of /theme/ is treated as a theme and must contain theme.xml.
                // Otherwise Load throws and the whole list ends with T01.
                DirectoryInfo[] dis = di.GetDirectories();
                foreach (DirectoryInfo info in dis)
                {
                    string strCurPath = strFilePath + info.Name.ToString() + "/";
                    //循环的模板信息
                    XmlDocument oXml = new XmlDocument();
                    // With no resolver, external resources referenced by theme.xml are not
                    // fetched.
                    oXml.XmlResolver = null;
                    oXml.Load(HttpContext.Current.Server.MapPath(strCurPath + "theme.xml"));
                    // The root element must be qtheme with name, website and author children. A
                    // missing child gives a null reference and the T01 path.
                    XmlNodeList oNode = oXml.SelectNodes("/qtheme");
                    XmlNode iNode = oNode[0];
                    // Only the theme whose path equals the configured one gets the enabled mark
                    // and the export and edit links.
                    if (string.Compare(strCurPath, strCurTheme) == 0)
                    {
                        strRetuen = strRetuen + "<div class=\"themeb\">\r\n";
                        strRetuen = strRetuen + "<img src=\"" + strCurPath + "screenshot.png\"  />\r\n";
                        strRetuen = strRetuen + "<h3>" + HttpUtility.HtmlEncode(iNode["name"].InnerText.ToString()) + "</h3>\r\n";
                        strRetuen = strRetuen + "<div class=\"author\">作者：<a href=\"" + HttpUtility.HtmlAttributeEncode(Regex.IsMatch(iNode["website"].InnerText, "^https?://", RegexOptions.IgnoreCase) ? iNode["website"].InnerText : "") + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(iNode["author"].InnerText.ToString()) + "</a></div>\r\n";
                        strRetuen = strRetuen + "<div class=\"links\">\r\n";
                        strRetuen = strRetuen + "<ul>\r\n";
                        strRetuen = strRetuen + "<li><span>&radic;已启用</span></li>\r\n";
                        // The export link carries no path. The page receiving ?export=true has to
                        // work out which theme is meant.
                        strRetuen = strRetuen + "<li><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?export=true');return false;\" >导出主题</a></li>\r\n";
                        strRetuen = strRetuen + "<li><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('ThemeInfo.aspx?tPath=" + strCurPath + "');return false;\" >编辑信息</a></li>\r\n";
                        strRetuen = strRetuen + "<li class=\"lastli\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateShow.aspx?tPath=" + strCurPath + "');return false;\" >编辑模板</a></li>\r\n";
                        strRetuen = strRetuen + "</ul>\r\n";
                        strRetuen = strRetuen + "</div>\r\n";
                        strRetuen = strRetuen + "</div>\r\n";
                    }
                    else
                    {
                        strRetuen = strRetuen + "<div class=\"themeb\">\r\n";
                        strRetuen = strRetuen + "<img src=\"" + strCurPath + "screenshot.png\"  />\r\n";
                        strRetuen = strRetuen + "<h3>" + HttpUtility.HtmlEncode(iNode["name"].InnerText.ToString()) + "</h3>\r\n";
                        strRetuen = strRetuen + "<div class=\"author\">作者：<a href=\"" + HttpUtility.HtmlAttributeEncode(Regex.IsMatch(iNode["website"].InnerText, "^https?://", RegexOptions.IgnoreCase) ? iNode["website"].InnerText : "") + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(iNode["author"].InnerText.ToString()) + "</a></div>\r\n";
                        strRetuen = strRetuen + "<div class=\"links\">\r\n";
                        strRetuen = strRetuen + "<ul>\r\n";
                        // Themes that are not current get delete and enable links, each carrying
                        // the theme's own /theme/<folder>/ path.
                        strRetuen = strRetuen + "<li><a  href=\"javascript:igoto();\" onclick=\"javascript:itip( '确认删除吗','?delThemePath=" + strCurPath + "');return false;\" class=\"del\">删除</a></li>\r\n";
                        strRetuen = strRetuen + "<li class=\"lastli\"><a href=\"javascript:igoto();\" onClick=\"javascript:iurl('?qThemePath=" + strCurPath + "');return false;\">启用</a></li>\r\n";
                        strRetuen = strRetuen + "</ul>\r\n";
                        strRetuen = strRetuen + "</div>\r\n";
                        strRetuen = strRetuen + "</div>\r\n";
                    }
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }
        #endregion

        #region 模板管理 - 列出当前文件夹下面所有HTML
        /// <summary>
        /// 模板管理 - 列出当前文件夹下面所有HTML
        /// </summary>
        /// <returns></returns>
        public static string TemplateList(string myDir)
        {
            String strRetuen = "";
            try
            {
                //***文件处理
                DirectoryInfo di = new DirectoryInfo(HttpContext.Current.Server.MapPath(myDir));
                // Only .html files in the top folder are listed here. CSS files come from GetCss,
                // which walks every subfolder.
                FileInfo[] fi = di.GetFiles("*.html");
                //表头
                strRetuen = strRetuen + "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" style=\"width:100%;\">\r\n";
                strRetuen = strRetuen + "<tr>";
                strRetuen = strRetuen + "<td class=\"stitle\" >文件名称</td>";
                strRetuen = strRetuen + "<td class=\"stitle\" >文件大小</td>";
                strRetuen = strRetuen + "<td class=\"stitle\" >修改时间</td>";
                strRetuen = strRetuen + "<td class=\"stitle\" >操作</td>";
                strRetuen = strRetuen + "</tr>\r\n";
                //循环读取生成记录
                foreach (FileInfo info in fi)
                {
                    strRetuen = strRetuen + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    // myDir is used both as the link prefix and in the TemplateEdit query, so it
                    // must end with "/", for example "/theme/blue/" + "index.html".
                    strRetuen = strRetuen + "<td class=\"srow\"><img src=\"../skin/html.gif\" width=\"16\" height=\"16\" align=\"absmiddle\" />&nbsp;<a href=\"" + myDir + info.Name.ToString() + "\" target=\"_blank\">" + myDir + info.Name.ToString() + "</a></td>\n";
                    // The byte length is passed to FeileSizeFormat for display.
                    strRetuen = strRetuen + "<td class=\"srow\">" + Ralnelia_Function.FeileSizeFormat( Convert.ToDouble(info.Length.ToString())) + "</td>\n";
                    strRetuen = strRetuen + "<td class=\"srow\">" + info.LastWriteTime.ToString() + "</td>\n";
                    strRetuen = strRetuen + "<td class=\"srow\" >";
                    strRetuen = strRetuen + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateEdit.aspx?tPath=" + myDir + info.Name.ToString() + "');return false;\" >编辑</a>";
                    strRetuen = strRetuen + "</td>";
                    strRetuen = strRetuen + "</tr>\r\n";
                }
                //***目录处理
                strRetuen = strRetuen + GetCss("", di, myDir);

                strRetuen = strRetuen + "</table>\r\n"; 
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;

        }
        #endregion

        #region 获取所有css模板
        /// <summary>
        /// 获取所有css模板
        /// </summary>
        /// <param name="returnStr">已生成的内容</param>
        /// <param name="mFolder">当前目录</param>
        /// <param name="mDir">模板根目录</param>
        /// <returns></returns>
        private static string GetCss(string returnStr, System.IO.DirectoryInfo mFolder, string mDir)
        { 
            //子目录处理
            foreach (System.IO.DirectoryInfo subFolder in mFolder.GetDirectories())
            {
                    // Subfolders are visited before the current folder's own CSS files, so nested
                    // rows come first. Each recursive call starts from "", and its result is
                    // appended to returnStr.
                    returnStr = returnStr + GetCss("", subFolder, mDir);
            }
            //css文件处理
            FileInfo[] fi2 = mFolder.GetFiles("*.css");
            //循环读取生成记录
            foreach (FileInfo info in fi2)
            {
                // The physical folder path is turned into URL form by switching backslashes to
                // slashes.
                string tDir = mFolder.FullName.ToString().Replace("\\", "/");
                // Cuts from the first occurrence of mDir to the end and adds "/". For example,
                // mDir "/theme/blue/" and folder D:\site\theme\blue\css become
                // "D:/site/theme/blue/css". "/theme/blue/" is found at index 7, giving
                // "/theme/blue/css/".
                tDir = tDir.Substring(tDir.IndexOf(mDir), tDir.Length - tDir.IndexOf(mDir)) + "/";

                returnStr = returnStr + "<tr onmouseover=\"bgColor='#f5f5f5';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                returnStr = returnStr + "<td class=\"srow\"><img src=\"../skin/css.gif\" width=\"16\" height=\"16\" align=\"absmiddle\" />&nbsp;<a href=\"" + tDir + info.Name.ToString() + "\" target=\"_blank\">" + tDir + info.Name.ToString() + "</a></td>\n";
                returnStr = returnStr + "<td class=\"srow\">" + Ralnelia_Function.FeileSizeFormat( Convert.ToDouble(info.Length.ToString())) + "</td>\n";
                returnStr = returnStr + "<td class=\"srow\">" + info.LastWriteTime.ToString() + "</td>\n";
                returnStr = returnStr + "<td class=\"srow\" >";
                returnStr = returnStr + "<a href=\"javascript:igoto();\" onClick=\"javascript:iurl('TemplateEdit.aspx?tPath=" + tDir + info.Name.ToString() + "');return false;\" >编辑</a>";
                returnStr = returnStr + "</td>";
                returnStr = returnStr + "</tr>\r\n";
            }

            // Returns the accumulated rows, including those of every subfolder.
            return returnStr;
        }
        #endregion

        #endregion

        #region 模板管理 - 读取模板信息
        /// <summary>
        /// 模板管理 - 读取模板信息
        /// </summary>
        /// <returns></returns>
        public static string TemplateRead(string TemplatePath)
        {
            //读取模板信息
            String strRetuen = "";
            try
            {
                StreamReader sr = null;
                // The virtual path is mapped to disk and the whole file is read as UTF-8 text.
                sr = new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath), System.Text.Encoding.GetEncoding("utf-8"));
                strRetuen = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;
        }
        #endregion

        #region 文件创建
        /// <summary>
        /// 文件创建
        /// </summary>
        public static void FileCreate(string mFileContent,string mFilePath)
        {
            //目录不存在，建立目录
            string tDir=mFilePath.Substring(0,mFilePath.LastIndexOf("/"));
            // tDir is the text before the last "/", for example "/temp/x.ralnelia" gives "/temp",
            // so mFilePath must contain "/". The folder is created outside the try, so an error
            // here reaches the caller instead of the T04 message.
            if (!Directory.Exists(HttpContext.Current.Server.MapPath(tDir)))
            {
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(tDir));
            }
            try
            {
                StreamWriter sw = null;
                // Passing false for append overwrites any existing file at the path.
                sw = new StreamWriter(HttpContext.Current.Server.MapPath(mFilePath), false, System.Text.Encoding.GetEncoding("utf-8"));
                sw.Write(mFileContent);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        #endregion

        #region 主题管理 - 导出主题
        /// <summary>
        /// 主题管理 - 导出主题
        /// </summary>
        /// <returns></returns>
        public static string ThemeCreate(string mThemePath)
        {
            string strRetuen = "";
            try
            {
                //获取theme.xml中的ID
                string strThemeID = Ralnelia_Function.XMLRead(mThemePath + "theme.xml", "qtheme.id");

                //创建XML文件
                string xmlstr = "";
                // The list holds .txt files first, then all other files, searched recursively.
                FileInfo[] FilePath = GetFilelist(HttpContext.Current.Server.MapPath(mThemePath));
                xmlstr += "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                xmlstr += "<themefile>\r\n";
                // The id element tells ThemeRelease which /theme/<id>/ folder to write into.
                xmlstr = xmlstr + "<id>" + strThemeID + "</id>\r\n";
                foreach (FileInfo info in FilePath)
                {
                    string tLink= info.FullName.ToString();
                    tLink = tLink.Replace("\\", "/");
                    // Skips past "/<id>/" by adding 2 slashes plus the id length. For example, id
                    // "blue" and "D:/site/theme/blue/css/a.css": "/blue/" is at 13, so the start
                    // is 13 + 2 + 4 = 19 and the result is "css/a.css".
                    tLink = tLink.Substring(tLink.LastIndexOf("/" + strThemeID + "/") + 2 + strThemeID.Length, tLink.Length - tLink.LastIndexOf("/" + strThemeID + "/") - 2 - strThemeID.Length);

                    xmlstr += "<tfile>\r\n";
                    xmlstr = xmlstr + "<tpath>" + tLink + "</tpath>\r\n";
                    // The relative path is joined back onto the virtual theme path and mapped
                    // again. The file bytes are stored as Base64 text.
                    xmlstr = xmlstr + "<tcontent>" + FileToBinary(HttpContext.Current.Server.MapPath(mThemePath + tLink)) + "</tcontent>\r\n";
                    xmlstr += "</tfile>\r\n";
                }
                xmlstr += "</themefile>\r\n";
                //temp目录中保留临时文件，发布结束可以删除
                string StrFilePath = "/temp/";
                Guid guid = Guid.NewGuid();
                // A GUID name gives each export its own file under /temp/.
                string FileName = StrFilePath + guid.ToString()+".ralnelia";
                // FolderDelete is called on /temp/ before the package is written. FileCreate
                // recreates the folder if it is missing.
                Ralnelia_Function.FolderDelete("/temp/");
                FileCreate(xmlstr, FileName);
                // The caller receives a virtual path such as /temp/<guid>.ralnelia.
                strRetuen = FileName;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strRetuen;

        }

        #endregion

        #region 主题管理 - 导入主题
        /// <summary>
        /// 主题管理 - 导入主题
        /// </summary>
        /// <returns></returns>
        public static bool ThemeRelease(string mPackPath)
        {
            bool result = false;
            try
            {
                //读取模板XML
                XmlDocument oXml = new XmlDocument();
                oXml.XmlResolver = null;
                // The package is loaded here for its tfile nodes, while XMLRead reads the id
                // separately from the same path.
                oXml.Load(HttpContext.Current.Server.MapPath(mPackPath));
                string fileID = Ralnelia_Function.XMLRead(mPackPath, "themefile.id");
                string tThemeRoot = HttpContext.Current.Server.MapPath("/theme/");
                // The target folder comes from the id inside the package, not from the package's
                // file name.
                string tThemeDir = HttpContext.Current.Server.MapPath("/theme/" + fileID + "/");
                //获取子节点
                XmlNodeList oNode = oXml.SelectNodes("/themefile/tfile");
                foreach (XmlNode iNode in oNode)
                {
                    string tFilePath = "/theme/" + fileID + "/" + iNode["tpath"].InnerText;
                    //文件必须位于主题目录之内
                    if (!IsInFolder(tThemeDir, tThemeRoot) || !IsInFolder(HttpContext.Current.Server.MapPath(tFilePath), tThemeDir))
                    {
                        // Skipped entries produce no message.
                        continue;
                    }
                    //创建文件
                    BinaryToFile(tFilePath, iNode["tcontent"].InnerText.ToString());
                }
                // Set once the loop finishes, even if every entry was skipped.
                result = true;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("T06<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return result;
        }
        #endregion

        #region 判断路径是否位于指定目录之内
        public static bool IsInFolder(string mPath, string mFolder)
        {
            // Adding a trailing separator keeps "theme" from matching a sibling such as "themes"
            // in the prefix test below.
            string tFolder = Path.GetFullPath(mFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string tPath = Path.GetFullPath(mPath);
            // The folder itself counts as inside. For example, mPath D:\site\theme with mFolder
            // D:\site\theme\ returns true.
            if (!tPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && string.Compare(tPath + Path.DirectorySeparatorChar, tFolder, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            // GetFullPath has already resolved "." and ".." segments, so this case-insensitive
            // prefix test is made on the final location.
            return tPath.StartsWith(tFolder, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region 枚举文件
        public static FileInfo[] GetFilelist(string filePath)
        {
            DirectoryInfo di = new DirectoryInfo(filePath);
            // .txt files come first in the result. For example, readme.txt is listed before
            // index.html.
            FileInfo[] A = di.GetFiles("*.txt", SearchOption.AllDirectories);
            // The predicate keeps .txt files out of the second list so they are not added twice.
            AddNewArray<FileInfo>(ref A, Array.FindAll(di.GetFiles("*.*", SearchOption.AllDirectories), f => f.Extension != ".txt"));
            return A;
        }


        private static void AddNewArray<T>(ref T[] A, T[] B)
        {
            // A copy of the old contents is made before A is replaced by an array sized for both.
            // For example, A with 2 items and B with 3 gives 5, with B placed at positions 2–4.
            T[] C = (T[])A.Clone();
            A = new T[C.GetLength(0) + B.GetLength(0)];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                A[i] = C[i];
            }
            for (int i = 0; i < B.GetLength(0); i++)
            {
                A[i + C.GetLength(0)] = B[i];
            }
        }
        #endregion

        #region 文件转化为二进制
        public static string FileToBinary(string FilePath)
        {
            FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            // The whole file is read into one buffer. Convert.ToInt32 throws OverflowException for
            // files larger than int.MaxValue bytes.
            int fileLength = Convert.ToInt32(fs.Length);
            byte[] buffer = new byte[fileLength];
            BinaryReader br = new BinaryReader(fs);
            int i;
            for (i = 0; i < fileLength; i++)
            {
                br.Read(buffer, 0, fileLength);
            }
            br.Close();
            fs.Close();
            // Base64 turns arbitrary bytes into plain ASCII text for the tcontent element.
            string strbyte = Convert.ToBase64String(buffer);
            return strbyte;
        }
        #endregion

        #region 二进制转化为文件
        public static void BinaryToFile(string path, string Binary)
        {

            // The folder is the text before the last "/", so path must be a virtual path
            // containing "/".
            string tDir = path.Substring(0, path.LastIndexOf("/"));
            if (!Directory.Exists(HttpContext.Current.Server.MapPath(tDir)))
            {
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(tDir));
            } 
            path = HttpContext.Current.Server.MapPath(path);
            // FileMode.Create replaces any existing file with the decoded bytes.
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs);
            // FromBase64String throws FormatException on malformed text. In ThemeRelease that ends
            // the import through its T06 catch.
            bw.Write(Convert.FromBase64String(Binary));
            bw.Close();
            fs.Close();
        }
        #endregion
           
    }
}
