/*
 * Handles the recharge confirmation request. On a first, non-postback load it reads the payment
 * gateway settings, registers them with BeeCloud and then runs paySubmit. paySubmit checks the
 * channel code, the integer amount against the configured minimum, and the user id, then asks
 * OnLinePayOrder to record an order under a fresh UUID. If that request succeeds, WebPayToChanel
 * calls the BeeCloud channel that matches the code and writes the gateway's HTML, a QR-code image
 * page or a redirect to the response. Validation failures and exceptions go through
 * MessageBox.ShowAndRedirect to the decoded back URL, which ToLocalUrl limits to this host.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ObteVel.Common.DEncrypt;
using BeeCloud.Model;
using BeeCloud;
using System.Drawing;
using ThoughtWorks.QRCode.Codec;
using System.IO;
using System.Web.UI.HtmlControls;
using ObteVel.Common;
using ObteVel.Model;
using ObteVel.Model.Treasure;
using ObteVel.BLL;
using log4net;

namespace UserHandlerWeb.MobileRechargeCenter
{
    /// <summary>
    /// 充值支付确认页
    /// </summary>
    public class PayConfirm : System.Web.UI.Page
    {
        /// <summary>
        /// The gateway settings are static, so every PayConfirm instance shares them. Page_Load
        /// overwrites them from the system settings on each non-postback request, before paySubmit
        /// reads them.
        /// </summary>
        private static string _notifyUrl;
        /// <summary>
        /// 支付中心AppID
        /// </summary>
        private static string _appID;
        private static string _appSecret;
        private QPOtherBaseBll otherBaseBll = new QPOtherBaseBll();
        private OnLinePayOrder bllOnLinePayOrder = new OnLinePayOrder();
        /// <summary>
        /// The logger is assigned in Page_Load rather than in the static constructor, so paySubmit
        /// and WebPayToChanel depend on Page_Load having run first.
        /// </summary>
        private static ILog log;
        protected HtmlForm form1;
        /// <summary>
        /// Starts the three settings as empty strings so they are non-null before the first
        /// Page_Load fills them.
        /// </summary>
        static PayConfirm()
        {                
            _notifyUrl = string.Empty;
            _appID = string.Empty;
            _appSecret = string.Empty;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A payment starts only on the first load; a postback of this page does nothing here.
            if (!IsPostBack)
            {
                _notifyUrl = otherBaseBll.GetSystemSetValueByName("BccNotifyUrl");
                _appID = otherBaseBll.GetSystemSetValueByName("BccAppID");
                _appSecret = otherBaseBll.GetSystemSetValueByName("BccAppSecret");
                log = log4net.LogManager.GetLogger("PayConfirm");
                // Registration must come before paySubmit, because the BCPay calls in
                // WebPayToChanel use the app credentials set here.
                BeeCloud.BeeCloud.registerApp(_appID, _appSecret);
                paySubmit();
            }
        }

        /// <summary>
        /// Each failed check shows a message and returns. The checks run in a fixed order (channel
        /// code, amount format, minimum amount, user id, user lookup), so the first one that fails
        /// decides the message.
        /// </summary>
        protected void paySubmit()
        {
            //返回地址
            string backUrl = Request.QueryString["__board"];
            if (backUrl == null) backUrl = string.Empty;
            // The query value is Base64-decoded and kept only if ToLocalUrl accepts it. A missing
            // or rejected value leaves backUrl empty, and that empty value is what ShowAndRedirect
            // receives.
            if (backUrl != string.Empty) backUrl = ToLocalUrl(TextEncrypt.Base64Decode(backUrl));
            //银行代码
            string code = (Request.Form["__board"] ?? string.Empty).ToUpper();
            if (string.IsNullOrWhiteSpace(code))
            {
                MessageBox.ShowAndRedirect(this, "未选择支付方式", backUrl);
                return;
            }
            try
            {
                string _UserMasterID = Request["__uid"];
                string _Amount = Request["__txtAmounts"];
                int money;
                // int.TryParse rejects decimals, blanks and values outside Int32. For example,
                // "50.5" fails here while "50" passes.
                if (!int.TryParse(_Amount, out money))
                {
                    MessageBox.ShowAndRedirect(this, "请输入整数充值金额", backUrl);
                    return;
                }
                //获取配置充值额
                SystemStatusInfo rechargeMin = new ObteVel.BLL.Game().GetModelByCache("RechargeMin");
                int rechargeMinValue = rechargeMin.StatusValue;
                // Example: with a configured minimum of 10, an amount of 5 stops here and an
                // amount of 10 continues.
                if (money < rechargeMinValue)
                {
                    MessageBox.ShowAndRedirect(this, "充值金额不得小于系统设置最小值" + rechargeMinValue, backUrl);
                    return;
                }
                if (string.IsNullOrWhiteSpace(_UserMasterID))
                {
                    MessageBox.ShowAndRedirect(this, "当前帐号不存在！", backUrl);
                    return;
                }
                TUsers users = new Members().GetGameUserInfo(_UserMasterID);         
                // A record whose UserID is 0 is treated the same as no record.
                if (users == null || users.UserID == 0)
                {
                    MessageBox.ShowAndRedirect(this, "未能查到用户信息！请联系客服！", backUrl);
                    return;
                }
                //生成定单
                string tradeNo = BCUtil.GetUUID();
                int cardTypeId = 1;

                OnlineOrder orderInfo = new OnlineOrder();
                orderInfo.OrderID = tradeNo;
                orderInfo.Accounts = users.UserName;
                // The order stores the numeric channel id from ToInt. For example, "WEIXIN"
                // becomes 103 and any unknown code becomes 999.
                orderInfo.ShareID = ToInt(code);
                orderInfo.CardTotal = 1;
                orderInfo.CardTypeID = cardTypeId;
                orderInfo.OrderAmount = money;
                orderInfo.OperUserID = 0;
                orderInfo.IPAddress = Request.UserHostAddress;
                log.Info(string.Format("玩家:{0},向用户中心请求订单号{1},充值金额{2},充值方式{3}", users.UserName, tradeNo, money, code));
                string requestResult = bllOnLinePayOrder.RequestOrder(orderInfo);
                // An empty reply, or one containing an ORDERDATA element, counts as success. Any
                // other text is embedded in the RESULT message built below and shown to the user.
                if (requestResult == string.Empty || requestResult.IndexOf("<ORDERDATA") > -1)
                {
                    // The gateway fee is the amount times 100, so an entered 50 is sent as 5000.
                    WebPayToChanel(code, tradeNo, money * 100, users.UserName);
                    return;
                }
                string res = string.Format("<RESULT ErrorCode=\"ErrorCode\" ErrorDesc=\"玩家{0}请求订单完成,向BC请求下单失败，订单号:{1},充值额:{2},充值方式:{3},请求订单结果:{4}\"></RESULT>", users.UserName, tradeNo, money.ToString(), code, requestResult);
                log.Info(res);   
                MessageBox.ShowAndRedirect(this, res, backUrl);           
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, the order request or the gateway call ends here
                // with a generic message.
                log.Error(ex);
                MessageBox.ShowAndRedirect(this, "数据转换异常", backUrl);
            }
        }

        private void WebPayToChanel(string bkChanelCode, string tradeNo, int fee, string playName)
        {
            // The title starts with the request's host-and-port authority after an opening
            // bracket; each channel appends its own label.
            string _title = "充值卡充值(" + HttpContext.Current.Request.Url.Authority + "/";
            BCPayResult res;
            BCWxNativePayResult wxNP;

            // Only four codes make a gateway call. Other codes accepted by paySubmit fall to the
            // default and write nothing, even though their order was already requested.
            switch (bkChanelCode)
            {
                case "ALIPAY":
                    res = BeeCloud.BCPay.BCPayByChannel(BCPay.PayChannel.BC_ALI_WEB.ToString(), fee, tradeNo, _notifyUrl, null, 
                        _title + "支付宝支付", null, null, null);
                    log.Info(string.Format("支付宝下单：订单号：{0}，金额：{1},返回结果：{2},返回原因{3}", tradeNo, fee, res.resultCode, res.resultMsg));
                    // A resultCode of 0 means success, and only then is the result cast to the
                    // channel-specific type that carries html and url. Otherwise the code, message
                    // and detail are written as they are.
                    if (res.resultCode == 0)
                    {
                        BCAliWebPayResult val = (BCAliWebPayResult)res;
                        Response.Write("<html>" + val.html + "</html>");
                        Response.Write("<html>" + val.url + "</html>");
                    }
                    else
                    {
                        Response.Write("<html>" + res.resultCode + "</html>");
                        Response.Write("<html>" + res.resultMsg + "</html>");
                        Response.Write("<html>" + res.errDetail + "</html>");
                    }
                    break;
                case "WEIXIN":
                    //微信支付，生成二维码方式
                    res = BeeCloud.BCPay.BCPayByChannel(BCPay.PayChannel.BC_WX_NATIVE.ToString(), fee, tradeNo, _notifyUrl, null, null, null, null, BCPay.BC_BANK_TYPE.BC_UN_WEB_ICBC_PHONE);
                    log.Info(string.Format("微信二维码下单：订单号：{0}，金额：{1},返回结果：{2},返回原因{3}", 
                        tradeNo,fee,res.resultCode,res.resultMsg));
                    // When this channel fails, nothing is written to the response, unlike the
                    // other channels.
                    if (res.resultCode == 0)
                    {
                        wxNP = (BCWxNativePayResult)res;
                        //生成二维码图片
                        string code_url = wxNP.codeURL;
                        //用第三方控件，生成二维码，内容为微信下单信息
                        QRCodeEncoder qRCodeEncoder = new QRCodeEncoder();
                        //设置条码的编码方式
                        qRCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                        //使用的默认的事件纠错级别（级别越高容错性越好，同样也会导致容量变低）
                        qRCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                        //设置码的尺寸,版本号代表码的尺寸（版本号从1-40，数字设置越大尺寸越大）
                        qRCodeEncoder.QRCodeVersion = 0;
                        qRCodeEncoder.QRCodeScale = 4;
                        string dir = Server.MapPath("~/images/");                        
                        // The QR content is encoded with the system default encoding, and the
                        // bitmap is disposed once it has been saved.
                        Bitmap bm = qRCodeEncoder.Encode(code_url, System.Text.Encoding.Default);
                        ObteVel.Common.QRCodeHelper.DeleteDir(dir);
                        // Images go into a per-day folder named yyyyMMdd. The same format builds
                        // the img src below, so the written URL points at the saved file.
                        dir = dir + "/" + DateTime.Now.ToString("yyyyMMdd") + "/"; //存放路径
                        if (!Directory.Exists(dir))
                        {
                        Directory.CreateDirectory(dir);
                        }
                        // Example: order id T, millisecond 37 and random digit 5 give T375.png.
                        // Random.Next(9) yields a digit from 0 to 8.
                        string saveImgName = tradeNo + DateTime.Now.Millisecond + new Random().Next(9) + ".png";  //原二维码不可用，需要重新生成新的并且保存 ,防止缓存
                        //新的有自己的名字根据订单号+时间戳做名称          
                        bm.Save(dir + saveImgName, System.Drawing.Imaging.ImageFormat.Png);
                        bm.Dispose();
                        Response.Write("<html>");
                        Response.Write(" <head>");
                        //10秒钟刷新一次
                        Response.Write(" <meta http-equiv=\"refresh\" content=\"10\">");
                        Response.Write(" </head>");
                        // ResolveUrl turns ~/images/ into an application-relative path, and the
                        // image is shown at 200 by 200 pixels.
                        Response.Write(string.Format("<img src=\"{0}\" style=\"height:200px;width:200px;\" />", ResolveUrl("~/images/") + DateTime.Now.ToString("yyyyMMdd") + "/" + saveImgName));
                        Response.Write("</html>");                        
                    }
                    break;
                case "ICBC_PHONE"://工行手机版支付
                    res = BeeCloud.BCPay.BCPayByChannel(BCPay.PayChannel.BC_UN_WEB.ToString(), fee, tradeNo, _notifyUrl, null, 
                        _title + "工行手机支付", null, null, BCPay.BC_BANK_TYPE.BC_UN_WEB_ICBC_PHONE);
                    log.Info(string.Format("订单下单：订单号：{0}，金额：{1},返回结果：{2},返回原因{3}", tradeNo, fee, res.resultCode, res.resultMsg));
                    if (res.resultCode == 0)
                    {
                        BCUnWebPayResult val = (BCUnWebPayResult)res;
                        Response.Write("<html>" + val.html + "</html>");
                    }
                    else
                    {
                        Response.Write("<html>" + res.resultCode + "</html>");
                        Response.Write("<html>" + res.resultMsg + "</html>");
                        Response.Write("<html>" + res.errDetail + "</html>");
                    }
                    break;
                case "YEE":
                    BCPayResult rey = BeeCloud.BCPay.BCPayByChannel(BCPay.PayChannel.BC_YEE_WEB.ToString(), fee, tradeNo, _notifyUrl, null, 
                        _title + "易宝支付", null, null, null);
                    if (rey.resultCode == 0)
                    {
                        BCYEEPayResult rs = rey as BCYEEPayResult;
                        // On success the browser is sent to the gateway URL instead of receiving
                        // HTML.
                        Response.Redirect(rs.url);
                    }
                    else
                    {
                        Response.Write("<html>" + rey.resultCode + "</html>");
                        Response.Write("<html>" + rey.resultMsg + "</html>");
                        Response.Write("<html>" + rey.errDetail + "</html>");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 返回地址只允许本站地址
        /// </summary>
        private string ToLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return string.Empty;
            Uri target;
            // Relative input is resolved against the current request URL, so "/pay/list.aspx"
            // passes on this host. An absolute or protocol-relative URL to another host, or a
            // non-HTTP scheme, returns empty.
            if (!Uri.TryCreate(Request.Url, url, out target)) return string.Empty;
            if ((target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
            {
                // The original string is returned, not the resolved Uri, so a relative path stays
                // relative.
                return url;
            }
            return string.Empty;
        }

        /// <summary>
        /// 将渠道的文字翻译为数字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private int ToInt(string text)
        {
            // 999 is returned for any text without a case here, including an empty string.
            int result = 999;
            switch (text)
            {
                case "ALIPAY":
                    result = 102;
                    break;
                case "ALIPAY_SDK":
                    result = 105;
                    break;
                case "WEIXIN":
                    result = 103;
                    break;
                case "WEIXIN_QRCODE":
                    result = 106;
                    break;
                case "WEIXIN_JSAPI":
                    result = 107;
                    break;
                case "WEIXIN_APP":
                    result = 108;
                    break;
                case "ICBC_APP":
                    result = 109;
                    break;
                case "ICBC_WAP":
                    result = 110;
                    break;
                case "ICBC_WEB":
                    result = 111;
                    break;
                case "ICBC_EBPAY":
                    result = 112;
                    break;
                case "ICBC_PHONE":
                    result = 104;
                    break;
                case "CBC":
                    result = 113;
                    break;
                case "ABC":
                    result = 114;
                    break;
                case "CCB":
                    result = 115;
                    break;
                case "BOCOM":
                    result = 116;
                    break;
                case "YEE":
                    result = 119;
                    break;
                case "PYPL":
                    result = 117;
                    break;
                case "CP":
                    result = 118;
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
