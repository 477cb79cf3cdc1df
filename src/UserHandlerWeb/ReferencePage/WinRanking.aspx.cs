/*
 * Renders a winnings leaderboard for the user named in the query string. Page_Load reads UserId
 * and Token and copies them into hidden fields. It checks the connection against the caller's IP
 * and redirects unauthorized visitors. Otherwise BindData binds the full ranking to the repeater,
 * then finds the caller's position and fills the rank, nickname, score and signature spans. Any
 * failure inside BindData is logged and leaves those spans unset.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ObteVel.Common;
using System.Data;
using ObteVel.BLL;
using log4net;

namespace UserHandlerWeb.ReferencePage
{
    /// <summary>
    ///  描 述：游戏排行榜（无网站banner，可分享到QQ、微信、朋友圈）
    /// </summary>
    public class WinRanking : System.Web.UI.Page
    {
        #region 变量定义..
        Members bllMem = new Members();
        ProxyInfo bllProxyInfo = new ProxyInfo();
        protected Repeater reptDataPager;
        protected HtmlGenericControl spUserRanking;
        protected HtmlGenericControl spNickName;
        protected HtmlGenericControl spScore;
        protected HtmlGenericControl spUnderWrite;
        protected HtmlInputHidden UserIdHidden;
        protected HtmlInputHidden TokenHidden;
        /// <summary>
        /// Logger named after the declaring type; it only receives the exceptions caught in
        /// BindData.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);//定义LOG变量
        #endregion

        #region 接收变量(url穿过来的参数)..
        private string _userId;
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        private string _token;
        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }
        private string _platform;
        public string Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }
        #endregion
        #region 页面加载..
        protected void Page_Load(object sender, EventArgs e)
        {
            string userIP = ObteVel.Common.GameRequest.GetUserIP();
            UserId = Request.QueryString["UserId"];
            // UserId comes straight from Request.QueryString, while Token goes through the UrlOper
            // helper.
            Token = ObteVel.Common.UrlOper.GetQueryString("Token");
            // The hidden fields are filled before the access check, so they carry the raw values
            // even on a redirected request.
            UserIdHidden.Value = UserId;
            TokenHidden.Value = Token;
            //无信任访问下跳转
            if (!UserHandlerWeb.App_Class.WebAppCommon.IsSafeConnected(UserId, userIP, Token))
            {
                // The same three values plus the resolved IP are passed on so the unauthorized
                // page can show or check them.
                string qsData = Server.UrlPathEncode(string.Format("UserId={0}&UserIP={1}&Token={2}", UserId, userIP, Token));
                //没权限访问
                Response.Redirect("/ReferencePage/Unauthorized.aspx?" + qsData, true);
                return;
            }
            //绑定排行信息
            BindData();
        }
        #endregion

        #region 绑定数据..
        /// <summary>
        /// An absent UserId returns quietly with nothing filled. An unparseable or non-positive
        /// UserId, or one with no user record, throws into the catch below, where it is only
        /// logged.
        /// </summary>
        protected void BindData()
        {
            try
            {
                if (string.IsNullOrEmpty(UserId))
                {
                    return;
                }
                int _UserId = 0;
                // TryParse leaves _UserId at 0 on failure, so text such as "abc" falls into the <=
                // 0 check.
                int.TryParse(UserId, out _UserId);
                if (_UserId <= 0)
                {
                    throw new Exception("无效的UserId");
                }
                ObteVel.Model.TUsers user = bllMem.GetGameUserInfo(_UserId);
                if (user == null)
                {
                    throw new Exception(string.Format("接收参数UserId={0}的用户不存在", UserId));
                }
                // An argument of 0 fetches the whole leaderboard, which feeds both the repeater
                // and the position scan.
                DataSet ds = bllMem.GetWinRanking(0);
                reptDataPager.DataSource = ds;
                reptDataPager.DataBind();
                DataRow selfUser = null;
                int userRanking = 0;
                // The rank is the 1-based row index of the first match. If the caller is the third
                // row, userRanking is 3 when the loop breaks.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    userRanking++;
                    if (Convert.ToInt32(row["UserId"]) == _UserId)
                    {
                        selfUser = row;
                        break;
                    }
                }
                //未上榜
                if (selfUser == null)
                {
                    // Without the reset, userRanking would hold the full row count after an
                    // unmatched scan and would be shown as a rank.
                    userRanking = 0;
                    // Passing the user's own id fetches that user's row so their name and score
                    // still appear. Row 0 is read directly, so an empty result throws and is
                    // logged.
                    selfUser = bllMem.GetWinRanking(_UserId).Tables[0].Rows[0];
                }
                if (userRanking > 0)
                {
                    spUserRanking.InnerText = "您的排名：第" + userRanking + "名";
                }
                else
                {
                    spUserRanking.InnerText = "暂未上榜";
                }
                spNickName.InnerText = selfUser["NickName"].ToString();
                // WinScore is passed through FormatMoney as text before display.
                spScore.InnerText = UserHandlerWeb.App_Class.WebAppCommon.FormatMoney(selfUser["WinScore"].ToString());
                spUnderWrite.InnerText = selfUser["UnderWrite"].ToString();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
        #endregion
    }
}
