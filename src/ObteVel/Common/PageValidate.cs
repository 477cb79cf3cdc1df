using System;
using System.Text.RegularExpressions;

namespace ObteVel.Common
{
    /// <summary>
    /// 输入校验
    /// </summary>
    public class PageValidate
    {
        /// <summary>
        /// 是否只含数字
        /// </summary>
        public static bool IsNumber(string input)
        {
            return !string.IsNullOrEmpty(input) && Regex.IsMatch(input, "^[0-9]+$");
        }

        /// <summary>
        /// 是否日期时间
        /// </summary>
        public static bool IsDateTime(string input)
        {
            DateTime value;
            return DateTime.TryParse(input, out value);
        }
    }
}
