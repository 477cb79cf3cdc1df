/*
 * Serves the mobile recharge page on its first load. It checks the sid, Token and client IP
 * through WebAppCommon.IsSafeConnected, and on failure redirects to a login return page. Otherwise
 * it reads the configured payment type and builds a comma-joined list of enabled tab indexes from
 * a database setting matched against an XML file. It then fills the minimum-amount spans, the coin
 * ratio and the user name. The payment type must be read before BindData, which uses it to
 * preselect a radio button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.HtmlControls;
using ObteVel.Common;
using ObteVel.BLL;
using ObteVel.Model;
using log4net;
using System.Xml.Linq;
using UserHandlerWeb.MobileRechargeCenter.Entity;
using UserHandlerWeb.App_Class;

namespace UserHandlerWeb.MobileRechargeCenter
{
    public class _Default : System.Web.UI.Page
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Set in BindData from the cached "MinPayAccountme" setting's StatusValue.
        /// </summary>
        public long RevenueRateTransfer { get; set; }
        public string Token { get; set; }
        public string Platform { get; set; }
        /// <summary>
        /// Static, so one value is shared by every request to this page class; each first load
        /// overwrites it before BindData reads it.
        /// </summary>
        public static string rechageType = string.Empty;

        private static ILog _logger;
        private Members bll = new Members();
        private QPOtherBaseBll bllOther = new QPOtherBaseBll();

        /// <summary>
        /// Names the system setting whose value is a comma-separated list of enabled tab indexes,
        /// read by GetEnabledRechargeCenterTabsIdFromDatabase.
        /// </summary>
        protected static string SetKey = "RechargeCenterEnabledTabs";
        /// <summary>
        /// Mapped to a physical path in GetNavTabs; the XML needs a NavTabGroup root whose NavTab
        /// children carry Index, IsEnabled, Title and Url attributes.
        /// </summary>
        protected static string TabConfigPath = "~/App_Code/rechargeableTabs.xml";

        /// <summary>
        /// Rebuilt on every first load, one list per request.
        /// </summary>
        public string Tabs = "";

        protected HtmlHead Head1;
        protected HtmlGenericControl minAmountSpan1;
        protected HtmlGenericControl minAmountSpan;
        protected HtmlInputRadioButton upop;
        protected HtmlInputRadioButton alipay;
        protected HtmlInputRadioButton shengpay;
        protected HtmlInputRadioButton YBPay;
        protected HtmlGenericControl minAmountSpan2;
        protected HtmlGenericControl minAmountSpan3;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks return at once, so validation, logger setup and binding run only on the
            // initial request and the public properties keep their defaults on postback.
            if (Page.IsPostBack)
            {
                return;
            }

            _logger = LogManager.GetLogger("obtevel");
            string ipAddress = GameRequest.GetUserIP();
            UserId = Request.QueryString["sid"];
            Token = Request.QueryString["Token"];
            Platform = Request.QueryString["Platform"];
            _logger.Debug("userId=" + UserId + "&ipAddress=" + ipAddress + "&returnUrl=" + Request.Url.AbsoluteUri);

            #region UserHandlerWeb
            // Redirect with endResponse true ends the request, so the else branch runs only when
            // the check passes.
            if (!UserHandlerWeb.App_Class.WebAppCommon.IsSafeConnected(UserId, ipAddress, Token))
            {
                string backUrl = Server.UrlPathEncode(string.Format("/NoIndex/ReturnLogin.aspx?userId={0}&ipAddress={1}&Token={2}", UserId, ipAddress, Token));
                Response.Redirect("http://mob.example" + backUrl, true);
            }
            else
            {
                rechageType = bllOther.GetSystemSetValueForCache(ConstantModel.SysIYPay);
                GetIsEnabledTabs();
                BindData();
            }
            #endregion
        }

        #region BindData 初始化
        /// <summary>
        /// 绑定基础设置
        /// </summary>
        protected void BindData()
        {
            // Substring tests run in this order and the first match wins, so a value containing
            // several constants checks only the earliest one; if none match, no radio button is
            // preselected.
            if (rechageType.Contains(ConstantModel.SysIYPay))
            {
                upop.Checked = true;
            }
            else if (rechageType.Contains(ConstantModel.ThirdTypezhifubaoapp))
            {
                alipay.Checked = true;
            }
            else if (rechageType.Contains(ConstantModel.ThirdTypeShengpay))
            {
                shengpay.Checked = true;
            }
            else if (rechageType.Contains(ConstantModel.SysNotPayApp))
            {
                YBPay.Checked = true;
            }

            var userIdStr = Request.QueryString["sid"];
            _logger.Info("收到的中转参数为：" + userIdStr + "是否包含：：");
            var userName = string.Empty;

            //最低金额
            var amount = new Game().GetModelByCache("MinPayAccount").StatusValue;
            minAmountSpan.InnerText = amount.ToString();
            minAmountSpan1.InnerText = amount.ToString();

            var amount2 = new Game().GetModelByCache("MinPayAccountme").StatusValue;
            minAmountSpan2.InnerText = amount2.ToString();

            var goldlot = new Game().GetModelByCache("MinPayAccountme");
            // Shows the minimum amount times the coin ratio; for example, a minimum of 10 with a
            // ratio of 100 shows 1000.
            minAmountSpan3.InnerText = (amount * goldlot.StatusValue).ToString();

            //每元比例--提供给js换算可得游戏币
            var coinRatio = new Game().GetModelByCache("MinPayAccountme");
            RevenueRateTransfer = coinRatio.StatusValue;

            #region code
            try
            {
                // A missing or empty sid skips the lookups and leaves UserName empty.
                if (!string.IsNullOrEmpty(userIdStr))
                {
                    int userId;
                    // TryParse yields 0 for non-numeric or overflowing input, which the check
                    // below turns into an exception.
                    int.TryParse(userIdStr, out userId);
                    if (userId <= 0)
                    {
                        throw new Exception("传过来的code无法解密。");
                    }

                    var userInfo = bll.GetGameUserInfo(userId);
                    if (userInfo == null)
                    {
                        throw new Exception(string.Format("获取游戏账号token信息失败,code:{0}。", userIdStr));
                    }

                    var gameUserScoreInfo = bll.GetGameUserScore(userInfo.UserID);
                    if (gameUserScoreInfo == null)
                    {
                        throw new Exception(string.Format("1查询玩家money:玩家信息,code:{0}。", userIdStr));
                    }

                    if (goldlot == null)
                    {
                        throw new Exception("获取金币比例配置失败");
                    }

                    userName = userInfo.UserName;

                    _logger.Info("游戏账号:" + userInfo.UserName + "取到解密数据data: " + userInfo.UserID + "");
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup chain is logged at Debug level and leaves UserName
                // empty, so the page still renders.
                userName = string.Empty;
                _logger.Debug(ex.Message);
            }

            UserName = userName;
            #endregion
        }

        /// <summary>
        /// 获取启用的Tab
        /// </summary>
        protected void GetIsEnabledTabs()
        {
            // Cleared first so a repeated call does not append to an earlier list.
            Tabs = string.Empty;
            var enabledTabs = GetEnabledRechargeCenterTabsIdFromDatabase();
            // Indexes are compared as exact strings in XML order; for example, setting "1,3" with
            // tabs 1, 2 and 3 gives Tabs "1,3". A value such as " 3" with a space would not match.
            // The IsEnabled attribute plays no part in this filter.
            var navTabsEnable = GetNavTabs().Where(tab => enabledTabs.Contains(tab.Index.ToString()));
            if (navTabsEnable.Count() > 0)
            {
                foreach (var tab in navTabsEnable)
                {
                    Tabs += tab.Index + ",";
                }
                // Drops the trailing comma; this runs only when at least one tab matched, so no
                // match leaves Tabs as "".
                Tabs = Tabs.Remove(Tabs.Length - 1);
            }
        }

        /// <summary>
        /// 获取数据库系统配置信息
        /// </summary>
        /// <returns></returns>
        public string[] GetEnabledRechargeCenterTabsIdFromDatabase()
        {
            QPOtherBaseBll bll = new QPOtherBaseBll();
            // A value without commas yields a one-element array, and an empty value yields a
            // single empty string, which matches no index.
            string[] enabledTabs = bll.GetSystemSetValueByName(SetKey).Split(',');
            return enabledTabs;
        }

        /// <summary>
        /// 转换可继续使用的标签
        /// </summary>
        /// <returns></returns>
        public List<NavTab> GetNavTabs()
        {
            string path = Server.MapPath(TabConfigPath);
            XDocument xmlDoc = XDocument.Load(path);

            // A missing root element or attribute, or an Index or IsEnabled value that cannot be
            // parsed, throws here; nothing in this class catches it, so it escapes Page_Load.
            IEnumerable<XElement> tabsElements = xmlDoc.Element("NavTabGroup").Elements("NavTab");
            List<NavTab> navTabs = new List<NavTab>();

            foreach (var element in tabsElements)
            {
                navTabs.Add(new NavTab()
                {
                    Index = int.Parse(element.Attribute("Index").Value),
                    IsEnabled = bool.Parse(element.Attribute("IsEnabled").Value),
                    Title = element.Attribute("Title").Value,
                    Url = element.Attribute("Url").Value
                });
            }

            return navTabs;
        }
        #endregion
    }
}
