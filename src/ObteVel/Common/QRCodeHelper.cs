using System;
using System.Globalization;
using System.IO;

namespace ObteVel.Common
{
    /// <summary>
    /// 二维码图片目录
    /// </summary>
    public class QRCodeHelper
    {
        /// <summary>
        /// 删除 dir 下以往日期（yyyyMMdd）的目录
        /// </summary>
        public static void DeleteDir(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }
            string today = DateTime.Now.ToString("yyyyMMdd");
            foreach (string sub in Directory.GetDirectories(dir))
            {
                string name = Path.GetFileName(sub);
                DateTime day;
                if (name != today && DateTime.TryParseExact(name, "yyyyMMdd", null, DateTimeStyles.None, out day))
                {
                    Directory.Delete(sub, true);
                }
            }
        }
    }
}
