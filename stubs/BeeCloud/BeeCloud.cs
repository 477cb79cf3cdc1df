// STAND-IN for the BeeCloud payment service SDK, which is not served here. A billing stand-in:
// it checks the request, creates a bill and answers with the page or code the payer would follow,
// but the bill stays unpaid. Only a call to notify.aspx (a test's own) marks an order paid.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using BeeCloud.Model;

namespace BeeCloud
{
    /// <summary>
    /// 应用注册
    /// </summary>
    public static class BeeCloud
    {
        internal static string AppId = string.Empty;
        internal static string AppSecret = string.Empty;

        public static void registerApp(string appId, string appSecret)
        {
            AppId = appId ?? string.Empty;
            AppSecret = appSecret ?? string.Empty;
        }
    }

    /// <summary>
    /// 下单
    /// </summary>
    public static class BCPay
    {
        public enum PayChannel { BC_ALI_WEB, BC_WX_NATIVE, BC_UN_WEB, BC_YEE_WEB }

        public enum BC_BANK_TYPE { BC_UN_WEB_ICBC_PHONE }

        /// <summary>
        /// Creates an unpaid bill for the channel and answers what the payer is shown.
        /// </summary>
        public static BCPayResult BCPayByChannel(string channel, int totalFee, string billNo, string notifyUrl,
            object optional, string title, string showUrl, string openId, BC_BANK_TYPE? bankType)
        {
            string error = null;
            if (string.IsNullOrEmpty(BeeCloud.AppId) || string.IsNullOrEmpty(BeeCloud.AppSecret))
                error = "APP_INVALID";
            else if (totalFee <= 0)
                error = "PARAM_INVALID: total_fee";
            else if (string.IsNullOrEmpty(billNo))
                error = "PARAM_INVALID: bill_no";
            if (error != null)
                return new BCPayResult { resultCode = 1, resultMsg = error, errDetail = error + " (" + channel + ")" };

            string bill = string.Format("bill_no={0}&total_fee={1}&channel={2}",
                HttpUtility.UrlEncode(billNo), totalFee, channel);
            string html = string.Format("<div class=\"bill\">账单 {0}：{1} 分，{2}。状态：未支付</div>",
                HttpUtility.HtmlEncode(billNo), totalFee, HttpUtility.HtmlEncode(title));
            switch ((PayChannel)Enum.Parse(typeof(PayChannel), channel))
            {
                case PayChannel.BC_ALI_WEB:
                    return new BCAliWebPayResult { html = html, url = "https://pay.invalid/ali?" + bill };
                case PayChannel.BC_WX_NATIVE:
                    return new BCWxNativePayResult { codeURL = "weixin://wxpay/bizpayurl?" + bill };
                case PayChannel.BC_UN_WEB:
                    return new BCUnWebPayResult { html = html };
                default:
                    return new BCYEEPayResult { url = "https://pay.invalid/yee?" + bill };
            }
        }
    }

    /// <summary>
    /// 工具
    /// </summary>
    public static class BCUtil
    {
        public static string GetUUID()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Milliseconds since 1970 (UTC) as local time.
        /// </summary>
        public static DateTime GetDateTime(long timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp).ToLocalTime();
        }

        /// <summary>
        /// MD5 (lower-case hex) of the registered app id, app secret and the timestamp.
        /// </summary>
        public static string GetSign(string timestamp)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(BeeCloud.AppId + BeeCloud.AppSecret + timestamp));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
