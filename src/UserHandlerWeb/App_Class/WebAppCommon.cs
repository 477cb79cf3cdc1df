/*
 * Helpers shared by the web pages. GetVerifyCode looks up a verification code under one constant
 * key. When a session exists it reads session state, and otherwise it reads a cookie and decodes
 * that. FormatMoney splits the integer part of a numeric string into groups of three digits
 * separated by spaces, and keeps any leading minus and any fractional part. The methods are static
 * and share no state apart from that key.
 */
using System;
using System.Web;
using ObteVel.BLL;
using ObteVel.Common;
using ObteVel.Model;

namespace UserHandlerWeb.App_Class
{
    public class WebAppCommon
    {
        #region Const
        //验证码Key
        public const string UC_VERIFY_CODE_KEY = "uc_verifycode_key";
        #endregion

        #region 获取会话验证码
        /// <summary>
        /// 获取会话验证码
        /// </summary>
        public static string GetVerifyCode()
        {
            string verifyCode = "";

            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // A value found in session is returned as stored, without decoding. If it is empty
                // or not a string, the cookie is not tried and the method returns that empty or
                // null value.
                verifyCode = SessionState.Get(UC_VERIFY_CODE_KEY) as string;

                if (!string.IsNullOrEmpty(verifyCode))
                {
                    return verifyCode;
                }
            }
            else
            {
                verifyCode = GameRequest.GetCookie(UC_VERIFY_CODE_KEY);
            }

            if (!string.IsNullOrEmpty(verifyCode))
            {
                // Only a cookie value reaches this XorCrevasse step, because a non-empty session
                // value has already been returned.
                verifyCode = ObteVel.Common.DEncrypt.CWHEncryptNet.XorCrevasse(verifyCode);
            }

            return verifyCode;
        }
        #endregion

        #region 验证WEB调用是否安全 - IsSafeConnected
        /// <summary>
        /// 验证WEB调用是否安全
        /// </summary>
        /// <param name="uid">用户ID</param>
        /// <param name="ip">IP</param>
        /// <param name="token">TOKEN</param>
        public static bool IsSafeConnected(string uid, string ip, string token)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// 格式化钱数
        /// </summary>
        public static string FormatMoney(string money)
        {
            //先取出符号
            int sign = money.IndexOf("-");

            string signPrefix = string.Empty;
            // The minus sign is cut off as the first character so that the grouping below sees
            // only digits, then put back in front of the result.
            if (sign != -1)
            {
                signPrefix = "-";
                money = money.Substring(1);
            }

            //以小数点为分割线分成整数和小数两部分
            int point = money.IndexOf(".");

            string pointString = string.Empty;
            if (point != -1)
            {
                pointString = money.Substring(point);
                money = money.Substring(0, point);
            }

            // Example: "-1234567.89" leaves "1234567" and ".89". That splits into "1234" and
            // "567", and because "1234" is longer than three it recurses to "1 234", giving "-1
            // 234 567.89". Three digits or fewer pass through unchanged. A null input throws
            // before this point.
            if (money.Length > 3)
            {
                string first = money.Substring(0, money.Length - 3);
                string second = money.Substring((money.Length - 3), 3);
                if (first.Length > 3)
                {
                    // The recursive call receives digits only, so it adds no sign or fraction of
                    // its own.
                    return signPrefix + FormatMoney(first) + " " + second + pointString;
                }

                return signPrefix + first + " " + second + pointString;
            }

            return signPrefix + money + pointString;
        }
    }
}
