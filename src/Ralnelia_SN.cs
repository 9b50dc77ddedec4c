/*
 * Writes the given site serial number into the configuration.SN entry of /xml/webconfig.config,
 * replacing the stored value.
 */
using System;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 网站序列号
    /// </summary>
    public class Ralnelia_SN
    {
        #region 保存序列号
        /// <summary>
        /// 保存序列号到 /xml/webconfig.config
        /// </summary>
        public static void SNCreate(string mSN)
        {
            Ralnelia_Function.XMLUpdate("/xml/webconfig.config", "configuration.SN", mSN);
        }
        #endregion
    }
}
