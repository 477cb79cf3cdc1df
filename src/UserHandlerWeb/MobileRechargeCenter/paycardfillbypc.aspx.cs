/*
 * Processes a posted card top-up form when the page is first requested. Page_Load reads cached
 * system settings and the logger into static fields, then calls paySubmit, which relies on them.
 * paySubmit checks the account, card serial and code, redeems the card through the online order
 * layer, and then sends the returned score for that user to a game service over a socket. Every
 * outcome ends with a message box that redirects to a return address taken from the query string,
 * which is kept only when IsLocalUrl accepts it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using log4net;
using System.Data;
using System.Net;
namespace UserHandlerWeb.MobileRechargeCenter
{
    /// <summary>
    /// 完成卡牌充值
    /// </summary>
    public partial class PayCardFillByPC : System.Web.UI.Page
    {
         /// <summary>
         /// Provides the cached system settings that Page_Load reads.
         /// </summary>
         ObteVel.BLL.QPOtherBaseBll bll = new ObteVel.BLL.QPOtherBaseBll();
        /// <summary>
        /// Assigned in Page_Load before paySubmit runs, so the catch block in paySubmit can log
        /// through it.
        /// </summary>
        static ILog log4Net;

        ObteVel.BLL.OnLinePayOrder ObteVelOnLinePayOrder = new ObteVel.BLL.OnLinePayOrder();

        #region 页面参数
        /// <summary>
        /// These static settings are shared by every request to this page. Each first load
        /// overwrites them from the settings cache.
        /// </summary>
        private static string md5key = string.Empty;
        private static string md5key1 = string.Empty;
        protected static string ip = string.Empty;
        protected static int port = 0;
        #endregion

        #region 页面加载函数
        protected void Page_Load(object sender, EventArgs e)
        {
            // The work runs only on the initial request, not on postbacks.
            if (!IsPostBack)
            {
                md5key1 = bll.GetSystemSetValueForCache("MD5Key1");
                md5key = bll.GetSystemSetValueForCache("fileKey");
                // Convert.ToInt32 throws if the setting is not numeric. That exception is raised
                // here, outside the try block in paySubmit.
                port = Convert.ToInt32(bll.GetSystemSetValueForCache("AppServicePort"));
                ip = bll.GetSystemSetValueForCache("AppServiceIP");
                log4Net = LogManager.GetLogger(typeof(PayCardFillByPC));
                paySubmit();
            }
        }
        #endregion

        #region 支付提交

        /// <summary>
        /// 支付提交
        /// </summary>
        protected void paySubmit()
        {
            //返回地址
            string backUrl = Request.QueryString["__EVENTTARGET"] ?? string.Empty;

            if (backUrl != null && backUrl != string.Empty)
            {
                // The query value is Base64-decoded first. If the decoded address fails
                // IsLocalUrl, it becomes empty, and that empty string is what gets passed to the
                // redirects.
                backUrl = ObteVel.Common.DEncrypt.TextEncrypt.Base64Decode(backUrl);
                if (!IsLocalUrl(backUrl))
                {
                    backUrl = string.Empty;
                }
            }

            // Any exception below is logged and shown as the generic server error.
            try
            {
                //用户账号
                string userAccount = Request.Form["1549gf"];

                //卡号
                string serialNo = Request.Form["task3__1301"];

                //验证码
                string proofcode = Request.Form["task3__T1299"].Trim();

                if (string.IsNullOrWhiteSpace(userAccount))
                {
                    ObteVel.Common.MessageBox.ShowAndRedirect(this, "暂时无法查询您的信息，请登陆后再操作！", backUrl);
                }

                ObteVel.Model.TUsers userModel = new ObteVel.BLL.Members().GetGameUserInfo(userAccount);

                if (userModel == null || userModel.UserID == 0)
                {
                    ObteVel.Common.MessageBox.ShowAndRedirect(this, "用户账号不存在，请登陆后再操作！", backUrl);
                }

                if (string.IsNullOrWhiteSpace(serialNo))
                {
                    ObteVel.Common.MessageBox.ShowAndRedirect(this, "请填写正确的游戏ID！", backUrl);
                }

                if (string.IsNullOrWhiteSpace(proofcode))
                {
                    ObteVel.Common.MessageBox.ShowAndRedirect(this, "请填写验证码！", backUrl);
                }

                //记录金币流水
                ObteVel.Model.Treasure.ShareDetailInfo shareDetail = new ObteVel.Model.Treasure.ShareDetailInfo();
                shareDetail.SerialID = serialNo;

                shareDetail.OperUserID = 0;
                shareDetail.Accounts = userAccount;
                shareDetail.ShareID = 1;
                shareDetail.IPAddress = ObteVel.Common.GameRequest.GetUserIP();

                // The code is hashed with MD5EncryptPassword(…, 16) before it is sent. The
                // operator ID is 0.
                DataSet dsResultData = ObteVelOnLinePayOrder.FilledLivcard(shareDetail.OperUserID, serialNo, ObteVel.Common.DEncrypt.TextEncrypt.MD5EncryptPassword(proofcode, 16), userAccount, shareDetail.IPAddress);

                if (dsResultData.Tables[0] == null)
                {
                    ObteVel.Common.MessageBox.ShowAndRedirect(this, "服务器出错，请稍后再试。", backUrl);
                }
                else
                {
                    // The key is the MD5 hash of md5key followed directly by md5key1.
                    var CenterKey = ObteVel.Common.DEncrypt.TextEncrypt.MD5EncryptPassword(md5key + md5key1);
                    var socketApi = new QPServiceAPI.SocketAPI(ip, port);
                    // Takes UserID and Score from the first row of the first table. If there is no
                    // row, the exception is handled by the catch block.
                    socketApi.SocketUserUpDownScore("", "", Convert.ToInt32(dsResultData.Tables[0].Rows[0]["UserID"]),Convert.ToInt32(dsResultData.Tables[0].Rows[0]["Score"]),CenterKey, 2);
                    ObteVel.Common.MessageBox.ShowAndRedirect(this, "卡牌提交成功！面额可能由于不同游戏特点分批到帐，请以分批到帐的面额为准！", backUrl);
                }
            }
            catch (Exception ex)
            {
                log4Net.Error(ex);
                ObteVel.Common.MessageBox.ShowAndRedirect(this, "服务器出错，请稍后再试。", backUrl);
            }
        }
        
        #endregion

        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || url.IndexOf('\\') >= 0)
            {
                return false;
            }
            foreach (char c in url)
            {
                if (char.IsControl(c) || char.IsWhiteSpace(c))
                {
                    return false;
                }
            }
            Uri target;
            if (!Uri.TryCreate(Request.Url, url, out target))
            {
                return false;
            }
            return (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 渲染错误信息
        /// </summary>
        /// <param name="isError"></param>
        /// <param name="alertText"></param>
        /// <param name="step"></param>
        public virtual void RenderAlertInfo(bool isError, string alertText, int step)
        {
            // The text is always set. The waiting table is hidden only when step is 2.
            this.lit99Bill.Text = alertText;

            if (step == 2)
            {
                this.wartingTable.Style["DISPLAY"] = "none";
            }
        }
    }
}
