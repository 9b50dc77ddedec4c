/*
 * Holds the shared helpers for text conversion, request values, XML settings and files used by the
 * blog classes. InputText and OutputText convert single and double quotes to and from HTML
 * entities. Stored text is passed through OutputText before display or matching. HTMLRemove and
 * stringCut combine into GetDiaryIntro for plain excerpts. Paths given to the XML and file helpers
 * are virtual paths resolved with Server.MapPath, so they need a current HttpContext.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 常用函数
    /// </summary>
    public class Ralnelia_Function
    {
        #region 文本输入输出
        /// <summary>
        /// 输入文本：去首尾空格，单双引号转为实体
        /// </summary>
        public static string InputText(string mText)
        {
            if (mText == null) return "";
            // Only the two quote characters are replaced; ampersands and angle brackets are kept.
            // Example: "it's" becomes "it&#39;s", and OutputText turns it back.
            return mText.Trim().Replace("'", "&#39;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// 输出文本：InputText 的逆转换
        /// </summary>
        public static string OutputText(string mText)
        {
            if (mText == null) return "";
            return mText.Replace("&#39;", "'").Replace("&quot;", "\"");
        }

        /// <summary>
        /// 去除HTML标记
        /// </summary>
        public static string HTMLRemove(string mText)
        {
            if (mText == null) return "";
            // Removes every span from "<" up to the next ">"; a "<" without a closing ">" stays in
            // the text.
            return Regex.Replace(mText, "<[^>]*>", "");
        }

        /// <summary>
        /// 截取前 n 个字符
        /// </summary>
        public static string stringCut(string mText, int n)
        {
            if (mText == null) return "";
            // Counts UTF-16 characters: with n = 60, a 100-character text keeps its first 60.
            return mText.Length > n ? mText.Substring(0, n) : mText;
        }

        /// <summary>
        /// 自动获取简介
        /// </summary>
        public static string GetDiaryIntro(string mText, int n)
        {
            return stringCut(HTMLRemove(mText), n);
        }

        /// <summary>
        /// MD5 加密，32位大写
        /// </summary>
        public static string MD5(string mText)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] b = md5.ComputeHash(Encoding.UTF8.GetBytes(mText ?? ""));
                // 16 hash bytes give 32 uppercase hex characters; a null input is hashed as the
                // empty string.
                return BitConverter.ToString(b).Replace("-", "").ToUpper();
            }
        }

        /// <summary>
        /// 文件名过滤
        /// </summary>
        public static string FileNameFilter(string mText)
        {
            if (mText == null) return "";
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                mText = mText.Replace(c.ToString(), "");
            }
            // Also strips the reserved Windows filename characters, even where the platform's
            // invalid list does not contain them.
            foreach (char c in "\\/:*?\"<>|")
            {
                mText = mText.Replace(c.ToString(), "");
            }
            return mText;
        }
        #endregion

        #region 请求参数
        /// <summary>
        /// 读取数字型请求参数，不合法返回 0
        /// </summary>
        public static int RequestIsNumber(string mName)
        {
            int i = 0;
            if (HttpContext.Current.Request[mName] != null)
            {
                // TryParse leaves 0 on failure, so "abc" or "12x" returns 0, as does a missing
                // parameter.
                int.TryParse(HttpContext.Current.Request[mName].ToString(), out i);
            }
            return i;
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public static string GetClientIP()
        {
            // Prefers the X-Forwarded-For value as sent, and falls back to the connection address
            // when it is absent or empty.
            string ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = HttpContext.Current.Request.UserHostAddress;
            }
            return ip ?? "";
        }

        /// <summary>
        /// 邮箱格式
        /// </summary>
        public static bool IsEmail(string mText)
        {
            // The text is decoded first, so an entity-encoded apostrophe counts as "'", which the
            // pattern accepts in the local part.
            return Regex.IsMatch(OutputText(mText), @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
        }

        /// <summary>
        /// 相差秒数：a - b
        /// </summary>
        public static int TimeDiffer(DateTime a, DateTime b)
        {
            // Truncates toward zero and is negative when a is earlier than b.
            return (int)(a - b).TotalSeconds;
        }
        #endregion

        #region XML配置
        /// <summary>
        /// 读取 XML 节点，mNode 形如 "configuration.SiteTitle"
        /// </summary>
        public static string XMLRead(string mPath, string mNode)
        {
            XmlDocument oXml = new XmlDocument();
            oXml.XmlResolver = null;
            oXml.Load(HttpContext.Current.Server.MapPath(mPath));
            // Dots become path steps: "configuration.SiteTitle" becomes
            // "/configuration/SiteTitle"; a missing node returns "".
            XmlNode iNode = oXml.SelectSingleNode("/" + mNode.Replace(".", "/"));
            return iNode == null ? "" : iNode.InnerText;
        }

        /// <summary>
        /// 更新 XML 节点
        /// </summary>
        public static void XMLUpdate(string mPath, string mNode, string mValue)
        {
            // The lock serialises load, change and save inside this process. The node must already
            // exist, because a missing one throws before anything is saved.
            lock (typeof(Ralnelia_Function))
            {
                XmlDocument oXml = new XmlDocument();
                oXml.XmlResolver = null;
                oXml.Load(HttpContext.Current.Server.MapPath(mPath));
                XmlNode iNode = oXml.SelectSingleNode("/" + mNode.Replace(".", "/"));
                iNode.InnerText = mValue ?? "";
                oXml.Save(HttpContext.Current.Server.MapPath(mPath));
            }
        }
        #endregion

        #region 文件与目录
        /// <summary>
        /// 新的唯一文件名，扩展名不变
        /// </summary>
        public static string GetFileName(string mName)
        {
            // Builds a 14-digit timestamp to the second, 8 hex characters of a new GUID, then the
            // lowercased extension, so "Photo.JPG" ends in ".jpg".
            return DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8) + Path.GetExtension(mName).ToLower();
        }

        public static void FolderCreat(string mPath)
        {
            Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mPath));
        }

        public static void FolderDelete(string mPath)
        {
            string p = HttpContext.Current.Server.MapPath(mPath);
            // Deletes recursively, with its contents, and does nothing when the folder is absent.
            if (Directory.Exists(p)) Directory.Delete(p, true);
        }

        public static void FileDelete(string mPath)
        {
            // A null or empty path returns before MapPath is called; a missing file is ignored.
            if (string.IsNullOrEmpty(mPath)) return;
            string p = HttpContext.Current.Server.MapPath(mPath);
            if (File.Exists(p)) File.Delete(p);
        }

        /// <summary>
        /// 文件大小格式化
        /// </summary>
        public static string FeileSizeFormat(double mSize)
        {
            // Examples: 500 gives "500 B", 1536 gives "1.50 KB" and 3145728 gives "3.00 MB".
            if (mSize < 1024) return mSize + " B";
            if (mSize < 1024 * 1024) return (mSize / 1024).ToString("0.00") + " KB";
            return (mSize / 1024 / 1024).ToString("0.00") + " MB";
        }
        #endregion
    }
}
