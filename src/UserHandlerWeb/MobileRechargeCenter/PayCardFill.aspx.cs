/*
 * Code-behind for a web page that redeems a card token against a user account. On the first
 * request Page_Load caches server settings in static fields, then DecryptCardToken decodes the
 * "tk" query value and shows the card price. The token is kept in a hidden field, so on postback
 * btnPay_Click decodes it again and calls FilledLivcard. It then sends the returned score to the
 * game server over SocketAPI. RenderAlertInfo reports every outcome by swapping the form table for
 * the waiting table.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ObteVel.Common;
using QPServiceAPI;
using ObteVel.Model.Treasure;
using ObteVel.BLL;
using System.Data;
using ObteVel.Common.DEncrypt;
using log4net;
using System.Reflection;
using ThoughtWorks.QRCode.Codec;
namespace UserHandlerWeb.MobileRechargeCenter
{
    /// <summary>
    /// 点卡填充页面
    /// </summary>
    public class PayCardFill : System.Web.UI.Page
    {
        #region 类变量

        /// <summary>
        /// Static like the settings below, so one instance is shared by all requests; it is
        /// assigned only in Page_Load's first-request branch.
        /// </summary>
        private static ILog logger;
        /// <summary>
        /// 客户端校验码
        /// </summary>
        private static string validateCode = string.Empty;

        /// <summary>
        /// 加解密用的密钥
        /// </summary>
        private static string secretKey = string.Empty;

        /// <summary>
        /// 游戏服务端ip
        /// </summary>
        protected static string ServerIp = string.Empty;

        /// <summary>
        /// 游戏服务端端口号
        /// </summary>
        protected static int port = 0;
        private OnLinePayOrder bllOnLinePayOrder = new OnLinePayOrder();

        private QPOtherBaseBll baseBll = new QPOtherBaseBll();

        /// <summary>
        /// Combined with userPassword in btnPay_Click to build the MD5 password sent with the score
        /// change.
        /// </summary>
        private static string escrowAccounts = "";

        private static string userPassword = "";
        #endregion 类变量

        #region 页面控件

        protected HtmlForm form1;
        protected HtmlTable dataTable;
        protected HtmlGenericControl txtCardPrice;
        protected HtmlInputText txtAccounts;
        protected Button btnPay;
        protected HtmlInputHidden tokenHidden;
        protected HtmlTable wartingTable;
        protected Literal lit99Bill;

        #endregion 页面控件

        #region 页面事件

        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Settings load only on a non-postback request, and btnPay_Click on postback reads
            // these static values, so it relies on an earlier first load in the same application.
            if (!IsPostBack)
            {
                dataTable.Style["display"] = "block";
                wartingTable.Style["display"] = "none";
                ServerIp = baseBll.GetSystemSetValueForCache("HandlerServerIP");
                // Convert.ToInt32 throws on a non-numeric setting, and nothing here catches it.
                port = System.Convert.ToInt32(baseBll.GetSystemSetValueForCache("HandlerServerPort"));
                escrowAccounts = baseBll.GetSystemSetValueForCache("EscrowAccounts");
                userPassword = baseBll.GetSystemSetValueForCache("WalletPassword");
                validateCode = baseBll.GetSystemSetValueForCache("CardFillCopyCode");
                secretKey = baseBll.GetSystemSetValueForCache("QQYouXiCenterKey");
                // The logger must be set before DecryptCardToken, because that method logs before
                // its try block.
                logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                DecryptCardToken();
            }
        }


        /// <summary>
        /// 解密卡片token
        /// </summary>
        public void DecryptCardToken()
        {
            string postData = null;
            string realData = null;
            string md5Code = null;
            string serialNo = null;
            string cardPrice = null;
            postData = Request.QueryString["tk"];
            // Stores the raw token so the postback can decode it again, since the query string is
            // not read in btnPay_Click.
            tokenHidden.Value = postData;
            logger.Info("接收到的卡密Token为：*** 从这一刻开始加密数据");
            try
            {
                // A missing or blank token leaves the price empty and logs nothing further.
                if (!string.IsNullOrWhiteSpace(postData))
                {
                    string allRealData = TextEncrypt.Decrypt(postData, secretKey);
                    // Substring(0, 32) throws on plaintext shorter than 32 characters, and the
                    // catch below only logs it.
                    string unionMD5Code = allRealData.Substring(0, 32);
                    logger.Info("md5 code is :*** 从这一刻开始加密数据");
                    if (!unionMD5Code.Equals(validateCode))
                    {
                        throw new Exception("数据来自非法页面，出于安全原因我们不准你使用这个非法方式送货!");
                    }
                    string _realData = allRealData.Substring(32);
                    // The part after the 32-character check code is a second ciphertext, decrypted
                    // with the same key.
                    realData = TextEncrypt.Decrypt(_realData, secretKey);
                    serialNo = realData.Substring(0, 15);
                    md5Code = realData.Substring(15, 16);
                    // For a 34-character inner string, characters 0–14 are the serial and 15–30
                    // are the code. Removing both and trimming leaves the last 3 characters as the
                    // price, for example "100".
                    cardPrice = realData.Replace(serialNo, "").Replace(md5Code, "").Trim();
                    txtCardPrice.InnerText = cardPrice;
                    logger.Info("serialNo:" + serialNo + " md5Code:***" + " cardPrice:" + cardPrice);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the form still appears with no price.
                logger.Error(ex);
            }
        }


        #endregion

        #region 页面控件事件
        /// <summary>
        /// 支付按钮动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnPay_Click(object sender, EventArgs e)
        {
            try
            {
                //得到参数

                string accounts = this.txtAccounts.Value.Trim();
                string orderNumber = string.Empty;
                string md5Code = string.Empty;
                //判断是否正确

                if (accounts == "")
                {
                    RenderAlertInfo(true, "请先登录后再填入卡密进行充值", 2);
                    return;
                }

                string token = tokenHidden.Value;
                string realData = null;

                // This exception and the ones below reach the catch, which shows their message to
                // the user.
                if (string.IsNullOrWhiteSpace(token))
                {
                    throw new Exception("数据来自非法页面，出于安全原因我们不准你使用这个非法方式送货!");
                }

                string allRealData = TextEncrypt.Decrypt(token, secretKey);
                string unionMD5Code = allRealData.Substring(0, 32);
                if (!unionMD5Code.Equals(validateCode))
                {
                    throw new Exception("数据来自非法页面，出于安全原因我们不准你使用这个非法方式送货!");
                }
                string _realData = allRealData.Substring(32);
                realData = TextEncrypt.Decrypt(_realData, secretKey);
                // Uses the same layout as DecryptCardToken, with the first 15 characters taken as
                // the order number.
                orderNumber = realData.Substring(0, 15);
                md5Code = realData.Substring(15, 16);

                //密保验证和卡密操作的事务
                ShareDetailInfo Details = new ShareDetailInfo();
                Details.SerialID = orderNumber;
                Details.OperUserID = 0;
                Details.Accounts = accounts;
                Details.ShareID = 1;
                Details.IPAddress = GameRequest.GetUserIP();
                // OperUserID is passed as 0. A matching card must come back as a first row holding
                // UserID and Score columns.
                DataSet ds = bllOnLinePayOrder.FilledLivcard(Details.OperUserID, Details.SerialID, md5Code,
                    accounts, Details.IPAddress);
                // An empty first table means no card matched, so the user sees an error and no
                // score is sent.
                if (ds.Tables[0].Rows.Count <= 0)
                {
                    RenderAlertInfo(true, "您充值的卡号或密保卡不正确", 2);
                    return;
                }

                // The order matters: the wallet password comes first, followed by the escrow
                // accounts setting, before hashing.
                string mdUserPassword = TextEncrypt.MD5EncryptPassword(userPassword + escrowAccounts);
                SocketAPI socketApi = new SocketAPI(ServerIp, port);
                // Only the first result row is used, and both column values must convert to Int32.
                socketApi.SocketUserUpDownScore(string.Empty, string.Empty, Convert.ToInt32(ds.Tables[0].Rows[0]["UserID"]), Convert.ToInt32(ds.Tables[0].Rows[0]["Score"]), mdUserPassword, 2);
                RenderAlertInfo(false, "充值充值已成功提交,请稍等后查看您的充值结果", 2);
            }
            catch (Exception ex)
            {
                // Decryption, substring, database and socket failures all end here with the raw
                // exception message.
                RenderAlertInfo(true, ex.Message, 2);
            }
        }

        /// <summary>
        /// 显示等待信息
        /// </summary>
        /// <param name="isError">是否发生错误</param>
        /// <param name="alertText">警告信息</param>
        /// <param name="step">做的是第几步操作</param>
        public virtual void RenderAlertInfo(bool isError, string alertText, int step)
        {
            lit99Bill.Text = alertText;
            // alertText is always written, but only step 2 hides the form and shows the waiting
            // table.
            if (step == 2)
            {
                dataTable.Style["display"] = "none";
                wartingTable.Style["display"] = "block";
            }
        }
        #endregion


    }
}
