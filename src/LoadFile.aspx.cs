/*
 * Streams a file under /temp/ to the client as a download and supports HTTP byte-range requests.
 * The requested virtual path is mapped to a physical path, then checked against a fixed extension
 * list and the temp folder before anything is sent. The response carries Content-Range,
 * Content-Length, cache headers taken from the file and an attachment filename. The body is copied
 * in 10,000-byte chunks until the range is sent or the client disconnects.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
namespace Ralnelia.Blog
{
    public class common_LoadFile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Ralnelia_System.security_ifrm();
            string[] ralnelia_doc = { ".rar", ".doc", ".docx", ".zip",".gif",".png",".jpg",".bak",".ralnelia" };
            string filePath = Server.MapPath(Request["filePath"].ToString());
            // The extension runs from the last dot to the end, dot included: "x/file.zip" gives
            // ".zip". A path with no dot makes LastIndexOf return -1, and Substring then throws.
            string strFileExt = filePath.Substring(filePath.LastIndexOf("."), (filePath.Length - filePath.LastIndexOf(".")));
            // Both tests must pass. Array.IndexOf matches exactly, so ".ZIP" is not in the list.
            if (Array.IndexOf<string>(ralnelia_doc, strFileExt) < 0 || !Ralnelia_System.IsInFolder(filePath, Server.MapPath("/temp/")))
            {
                HttpContext.Current.Response.Write("security error");
                // Response.End stops the request here, so a rejected path never reaches the
                // streaming code.
                HttpContext.Current.Response.End();
            }
            // The very large timeout lets slow downloads of big files finish without the request
            // being cut off.
            Server.ScriptTimeout = 30000000;
            Stream iStream = null;
            // 缓冲区为 10k 
            byte[] buffer = new Byte[10000];
            FileInfo theFile = new FileInfo(filePath);
            try
            {

                Response.ClearContent();
                Response.ClearHeaders();
                //支持断点续传
                long iStart = 0;
                // By default the whole file is sent. For an empty file iEnd is -1, iToRead is 0
                // and the loop never runs.
                long iEnd = theFile.Length - 1;
                if (Request.Headers["Range"] != null)
                {
                    // 206 is set only when a Range header arrives; otherwise the default status is
                    // kept, though Content-Range is still sent.
                    Response.StatusCode = 206;
                    // "bytes=500-999" gives 500..999, and "bytes=500-" keeps iEnd at the last
                    // byte. "bytes=-500" keeps iStart at 0 and sets iEnd to min(500, length-1).
                    // Only one range is parsed; input that long.Parse rejects throws into the
                    // catch below.
                    string iRange = Request.Headers["Range"].Replace("bytes=", "");
                    if (!iRange.StartsWith("-"))
                        iStart = long.Parse(iRange.Substring(0, iRange.IndexOf('-')));
                    if (!iRange.EndsWith("-"))
                        iEnd = Math.Min(long.Parse(iRange.Substring(iRange.IndexOf('-') + 1)), theFile.Length - 1);
                }

                Response.AppendHeader("Content-Range", "bytes " + iStart.ToString() + "-" + iEnd.ToString() + "/" + theFile.Length.ToString());
                Response.AppendHeader("Content-Length", (iEnd - iStart + 1).ToString());
                // The file dependency lets the ETag and Last-Modified calls below derive their
                // values from this file.
                Response.AddFileDependency(filePath);
                Response.Cache.SetCacheability(HttpCacheability.Public);
                Response.Cache.SetETagFromFileDependencies();
                Response.Cache.SetLastModifiedFromFileDependencies();
                Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(theFile.Name)));
                iStream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
                // Seeking to iStart makes the loop send exactly the requested slice.
                iStream.Position = iStart;
                // 需要读取的长度，如果是续传则是等于文件大小 
                long iToRead = iEnd - iStart + 1;
                // 如果没有完成，而且客户端也没暂停就一直送 
                while (iToRead > 0)
                {
                    // 如果客户端暂停或者超时则停止该循环 
                    if (Response.IsClientConnected)
                    {
                        int iLength;
                        if (iToRead > 10000)
                        {
                            iLength = 10000;
                        }
                        else
                        {
                            // The cast cannot overflow because iToRead is at most 10,000 in this
                            // branch.
                            iLength = (int)iToRead;
                        }
                        // 从文件中读取内容 
                        iLength = iStream.Read(buffer, 0, iLength);
                        // 向客户端发送内容 
                        Response.OutputStream.Write(buffer, 0, iLength);
                        // Each chunk is flushed at once, so the whole file is never held in the
                        // response buffer.
                        Response.Flush();
                        // 清空输出缓冲区 
                        buffer = new byte[10000];
                        // 减少需要读取的长度 
                        iToRead = iToRead - iLength;
                    }
                    else
                    {
                        // A negative value ends the loop as soon as the client has gone.
                        iToRead = -1;
                    }
                }
            } 
            catch (Exception ex)
            {
                // The message is appended to whatever headers and bytes were already sent.
                Response.Write("Error : " + ex.Message);
            } 
            finally
            {
                // 关闭文件流 
                if (iStream != null)
                {
                    // Closing in finally releases the file handle after success, disconnect or
                    // error alike.
                    iStream.Close();
                }
            }
        }
    }
}
