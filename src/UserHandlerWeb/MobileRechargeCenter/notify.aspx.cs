/*
 * Receives a BeeCloud payment notification and marks the matching recharge order as paid.
 * Page_Load first loads the app id and secret from cached system settings into static fields, then
 * calls WebHook, which depends on them. WebHook reads the raw POST body, URL-decodes it, and
 * parses it as JSON. It accepts the notice only if its timestamp is less than 300 seconds old and
 * its signature equals the one BCUtil computes. It then picks a channel-specific result field for
 * the log and passes transaction_id and the caller's IP to HandleRechargeSuccess.
 */
using BeeCloud;
using ObteVel.BLL;
using ObteVel.Common;
using ObteVel.Model;
using log4net;
using LitJson;
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace UserHandlerWeb.MobileRechargeCenter
{
    public class notify : Page
    {
        /// <summary>
        /// Instance fields, so each page request gets its own business-logic objects.
        /// </summary>
        private QPOtherBaseBll _qpOtherBaseBll = new QPOtherBaseBll();
        private OnLinePayOrder _onLinePayOrder = new OnLinePayOrder();

        /// <summary>
        /// BEECLOUD_APP_ID
        /// </summary>
        private static string beecloudAppId = string.Empty;

        /// <summary>
        /// 应用密钥
        /// </summary>
        private static string beecloudAppSecret = string.Empty;

        /// <summary>
        /// 日志记录器
        /// </summary>
        private static ILog logger;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // These settings are stored in static fields shared across requests, and each load
                // overwrites them before WebHook registers the app.
                beecloudAppId = _qpOtherBaseBll.GetSystemSetValueForCache("BeeCloudAppId");
                beecloudAppSecret = _qpOtherBaseBll.GetSystemSetValueForCache("BeeCloudAppSecret");

                logger = LogManager.GetLogger("HttpErrorHandlerPage");

                WebHook();
            }
        }

        protected void WebHook()
        {
            //注册应用
            BeeCloud.BeeCloud.registerApp(beecloudAppId, beecloudAppSecret);

            // The buffer is sized to the whole request body and filled in a single Read call.
            byte[] notifyPostData = new byte[Request.InputStream.Length];
            Request.InputStream.Read(notifyPostData, 0, notifyPostData.Length);

            // The bytes are decoded with the process's default encoding, and the whole body is
            // URL-decoded before JSON parsing.
            string notifyData = System.Text.Encoding.Default.GetString(notifyPostData);
            notifyData = Server.UrlDecode(notifyData);

            JsonData jd = LitJson.JsonMapper.ToObject(notifyData);
            string signature = jd["signature"].ToString();
            // A non-numeric timestamp throws here, outside the try block below, so the error is
            // not logged by this method.
            long timestamp = long.Parse(jd["timestamp"].ToString());
            string channelType = jd["channel_type"].ToString();
            string orderId = jd["transaction_id"].ToString();
            jd["uat"].ToString();

            // The age is measured against local time. For example, a notice stamped 200 seconds
            // ago gives 200, which passes, and a timestamp in the future gives a negative value,
            // which also passes.
            TimeSpan ts = DateTime.Now - BCUtil.GetDateTime(timestamp);
            string sign = BCUtil.GetSign(jd["timestamp"].ToString());

            // If either check fails, nothing is written to the response.
            if (ts.TotalSeconds < 300)
            {
                if (signature == sign)
                {
                    JsonData transObj = jd["transaction_fee"];

                    string resultCode = string.Empty;
                    // A channel that matches none of these names leaves resultCode empty. The
                    // value is used only in the log line below.
                    if (channelType == "WX")
                    {
                        string totalFee = transObj["total_fee"].ToString();
                        resultCode = transObj["result_code"].ToString();
                    }
                    else if (channelType == "ALI")
                    {
                        string totalFee = transObj["total_fee"].ToString();
                        resultCode = transObj["result_details"].ToString();
                    }
                    else if (channelType == "UN")
                    {
                        resultCode = transObj["result_code"].ToString();
                    }
                    else if (channelType == "BD")
                    {
                        resultCode = transObj["result_details"].ToString();
                    }
                    else if (channelType == "JD")
                    {
                        resultCode = transObj["trade_state"].ToString();
                    }
                    else if (channelType == "KUAIQIAN")
                    {
                        resultCode = transObj["result_code"].ToString();
                    }
                    else if (channelType == "OTHER1")
                    {
                        resultCode = transObj["trade_status"].ToString();
                    }
                    else if (channelType == "OTHER2")
                    {
                        resultCode = transObj["pay_result"].ToString();
                    }

                    logger.Info("支付回调信息：resultCode=" + resultCode + ";");
                    try
                    {
                        // "SUCCESS" is written only if HandleRechargeSuccess returns without
                        // throwing. On an exception it is only logged and the response stays
                        // empty.
                        _onLinePayOrder.HandleRechargeSuccess(orderId, GameRequest.GetUserIP());

                        this.Response.Write("SUCCESS");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                }
            }
        }
    }
}
