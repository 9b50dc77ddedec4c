/*
 * Draws a five-character captcha image and sends it as a GIF. The code itself is kept only in
 * Session["vCode"], in lower case, where commentsave compares it. GenCode picks characters from
 * lowercase letters and digits. CreateCheckCodeImage draws noise lines, dots and the characters on
 * a 110x30 white bitmap, and MakeTransparentGif re-encodes the GIF so white becomes the
 * transparent colour. The session value is written before drawing, so each request replaces the
 * previous code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
namespace Ralnelia.Blog
{
    public class common_scode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            //生成动态图片的方法。
            CreateCheckCodeImage(GenCode(5));
        }
        //产生的字符串的方法。
        private string GenCode(int num)
        {
            // 36 symbols; random.Next(0, 36) picks an index from 0 to 35.
            string allChar = "abcdefghijklmnopqrstuvwxyz0123456789";
            string randomCode = "";

            Random random = new Random();
            for (int i = 0; i < num; i++)
            {
                //从allChar中随机取出一个字符。
                randomCode = randomCode + allChar.Substring(random.Next(0, allChar.Length), 1);
            }
            return randomCode;
        }
        //生成图片的方法。
        private void CreateCheckCodeImage(string checkCode)
        {
            // A blank code returns before the session or response is touched.
            if (checkCode.Trim() == "" || checkCode == null)
            {
                return;
            }

            //验证码存于服务器端的Session，不发给客户端
            HttpContext.Current.Session["vCode"] = checkCode.ToLower();

            Random rnd = new Random();
            //背景噪音颜色。        
            Color[] c = { Color.Red, Color.Green, Color.Blue, Color.Black, Color.Orange };
            //字体 
            string[] font = { "Arial", "Helvetica", "Times New Roman", "Times", "Georgia" };
            int intImageWidth = 110;
            Bitmap image = new Bitmap(intImageWidth, 30);
            Graphics g = Graphics.FromImage(image);
            g.Clear(Color.White);

            //产生6条噪音线。
            for (int i = 0; i < 6; i++)
            {
                // Next(5) yields 0..4, covering all five colours in c.
                int iColor = rnd.Next(5);
                //位置
                int iX1 = rnd.Next(image.Width);
                int iX2 = rnd.Next(image.Width);
                int iY1 = rnd.Next(image.Height);
                int iY2 = rnd.Next(image.Height);
                using (Pen p = new Pen(c[iColor])) g.DrawLine(p, iX1, iY1, iX2, iY2);
            }

            //产生9个噪音点。
            for (int i = 0; i < 9; i++)
            {
                int x = rnd.Next(image.Width);
                int y = rnd.Next(image.Height);
                // A zero-width pen draws one-pixel outlines, so each dot is a tiny light-gray
                // square.
                using (Pen p = new Pen(Color.LightGray, 0)) g.DrawRectangle(p, x, y, 1, 1);
            }
            //验证码的长度
            for (int i = 0; i < checkCode.Length; i++)
            {
                //颜色 
                int cindex = rnd.Next(5);
                //字体 
                int findex = rnd.Next(4);
                Font f = new System.Drawing.Font(font[findex], 14, System.Drawing.FontStyle.Bold);
                Brush b = new System.Drawing.SolidBrush(c[cindex]);
                int y = 4;
                // Characters alternate baselines: i = 1 and 3 are drawn at y=2 and the rest at
                // y=4. x steps by 18 from 10, so five characters start at 10, 28, 46, 64 and 82
                // within the 110-pixel width.
                if ((i + 1) % 2 == 0)
                {
                    y = 2;
                }
                g.DrawString(checkCode.Substring(i, 1), f, b, 10 + (i * 18), y);
                f.Dispose();
                b.Dispose();
            }
            //画图片的边框线
            using (Pen p = new Pen(Color.White, 0)) g.DrawRectangle(p, 0, 0, image.Width - 1, image.Height - 1);

            //保存图片数据
            Bitmap src = image;
            // src keeps the drawn bitmap so it can still be disposed once the re-encoded one has
            // been saved.
            image = MakeTransparentGif(src, Color.White);
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Gif);

            //输出图片流
            System.Web.HttpContext.Current.Response.ClearContent();
            System.Web.HttpContext.Current.Response.ContentType = "image/gif";
            System.Web.HttpContext.Current.Response.BinaryWrite(stream.ToArray());
            g.Dispose();
            image.Dispose();
            src.Dispose();
        }
        /// <summary>
        /// 去背景色
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap MakeTransparentGif(System.Drawing.Bitmap bitmap, System.Drawing.Color color)
        {
            // Get color components.
            byte byRed = color.R;
            // Colour components to look for in the global colour table.
            byte byGreen = color.G;
            byte byBlue = color.B;

            // Save bitmap to stream.
            MemoryStream ms_src = new MemoryStream();
            bitmap.Save(ms_src, ImageFormat.Gif);
            // The source length is only the starting capacity; the stream grows if more is
            // written.
            MemoryStream ms_dest = new MemoryStream((int)ms_src.Length);

            int n = 0;
            byte[] buf = new byte[256];
            byte bTrans = 0;
            ms_src.Seek(0, SeekOrigin.Begin);
            // The first 13 bytes are the 6-byte GIF signature and version plus the 7-byte logical
            // screen descriptor; byte 10 is its packed flags field.
            n = ms_src.Read(buf, 0, 13);

            // Validate GIF87a or GIF89a header.
            if ((buf[0] != 'G') || (buf[1] != 'I') || (buf[2] != 'F'))
                return null;

            ms_dest.Write(buf, 0, 13);

            // Read global color map.
            int nSize = 0;
            // The high bit means a global colour table is present, and the low three bits n give
            // 2^(n+1) entries. For example, n=7 gives 256.
            if ((buf[10] & 0x80) > 0)
                nSize = 1 << ((buf[10] & 0x07) + 1);
            // Only a full 256-entry table is scanned. Any other size leaves nSize at 0, so no
            // transparent index is searched for.
            nSize = (nSize == 256) ? 256 : 0;


            // Read or copy global map.
            while (nSize != 0)
            {
                ms_src.Read(buf, 0, 3);
                if ((buf[0] == byRed) && (buf[1] == byGreen) && (buf[2] == byBlue))
                    bTrans = (byte)(256 - nSize);

                ms_dest.Write(buf, 0, 3);
                nSize--;
            }

            bool bExtended = false;

            // Scan source byte stream.
            while (true)
            {
                // Copy intro chunk to destination.
                ms_src.Read(buf, 0, 1);
                ms_dest.Write(buf, 0, 1);

                // Expected '!' = Extended Function Block.
                if (buf[0] != '!')
                    break;

                // Get label.
                ms_src.Read(buf, 0, 1);
                ms_dest.Write(buf, 0, 1);
                // Transparency Extension Block?
                bExtended = (buf[0] == 0xf9);

                // Read all data chunks.
                while (true)
                {
                    ms_src.Read(buf, 0, 1);
                    ms_dest.Write(buf, 0, 1);

                    // No more data?
                    if (buf[0] == 0)
                        break;

                    // Size or real data.
                    n = buf[0];

                    // Read a chunk amount of data.
                    if (ms_src.Read(buf, 0, n) != n)
                        return null;

                    // That extension's data block is 4 bytes: packed flags, a 2-byte delay and the
                    // transparent index. Setting bit 0 of the flags turns transparency on, and
                    // byte 3 receives the matched index.
                    if (bExtended && (n == 4))
                    {
                        buf[0] |= 0x01;
                        buf[3] = bTrans;
                    }

                    // Copy chunk.
                    ms_dest.Write(buf, 0, n);
                }
            }

            // Copy the rest of the source stream.
            while (n > 0)
            {
                // n still holds the last chunk size (>0) on entry; the rest is copied byte by byte
                // until Read returns 0.
                n = ms_src.Read(buf, 0, 1);
                ms_dest.Write(buf, 0, 1);
            }

            // Send Source Filtered Destination.
            ms_src.Close();
            ms_dest.Flush();
            // A Bitmap built from a stream reads from it for its whole lifetime, so ms_dest is
            // left open here.
            return new System.Drawing.Bitmap(ms_dest);
        }
  }
}
