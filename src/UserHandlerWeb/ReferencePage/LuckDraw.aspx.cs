/*
 * Shows a player's lucky wheel page on first load: it reads the user id and token from the query
 * string and checks the login. If the login check passes, it loads the user-centre link and the
 * cost of one spin from cached system settings, then BindData fills in the score, the gold and the
 * cost. Both settings are kept in static fields, so every request and every instance of the page
 * shares them. Any failure while binding sends the browser to the same redirect prefix that a
 * failed login uses.
 */
using System;
using ObteVel.BLL;
using ObteVel.Common;
using System.Data;
using UserHandlerWeb.App_Class;

namespace UserHandlerWeb.ReferencePage
{
    /// <summary>
    /// 幸运大转盘
    /// </summary>
    public class LuckDraw : System.Web.UI.Page
    {
        /// <summary>
        /// 用户中心相关链接
        /// </summary>
        protected static string UserWebLinks;
        /// <summary>
        /// 幸运大转盘单次抽奖所需分数
        /// </summary>
        static string singleLuckDrawScore= string.Empty;

        
        #region 查询字段
        /// <summary>
        /// Business-layer object used for the cached system settings; BindData makes its own
        /// instance for the score query.
        /// </summary>
        QPOtherBaseBll _QPOtherBaseBll = new QPOtherBaseBll();
        #endregion

        #region HTML元素属性
        /// <summary>
        /// 玩家携带下来的分数
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText txtScore;
        /// <summary>
        /// 玩家携带下来的元宝
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText txtGold;
        /// <summary>
        /// 玩家携带下来的令牌
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden TokenHidden;
        /// <summary>
        /// 玩家携带下来的玩家编号
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden UserIdHidden;
        /// <summary>
        /// 玩家携带下来的单次抽奖所需分数
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenSingleLuckDrawScore;
        /// <summary>
        /// 幸运大转盘单次抽奖的实际价钱
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl consumeSpan;
        #endregion

        #region 用户中心字段常量
        /// <summary>
        /// 用户编号
        /// </summary>
        string _UserId;
        /// <summary>
        /// 令牌
        /// </summary>
        string _Token;
        /// <summary>
        /// 平台类型
        /// </summary>
        string _Platform;
        /// <summary>
        /// 玩家编号
        /// </summary>
        public string UserId { get { return _UserId; } set { _UserId = value; } }
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get { return _Token; } set { _Token = value; } }
        /// <summary>
        /// 平台类型
        /// </summary>
        public string Platform { get { return _Platform; } set { _Platform = value; } }
        #endregion

        /// <summary>
        /// 页面加载事件(用户中心访问此页面)
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Data is loaded only on the first request; postbacks return at once and do none of
            // the checks or binding below.
            if (IsPostBack)
            {
                return;
            }

            //获取玩家的IP地址
            string UserIp = GameRequest.GetUserIP();
            UserId = Request.QueryString[StringLookup.StringLookup.ER0r4tL4sa(4780)];
            Token = Request.QueryString[StringLookup.StringLookup.ER0r4tL4sa(4796)];
            // The id and token from the query string are written into hidden inputs so they are
            // rendered with the page.
            UserIdHidden.Value = UserId;
            TokenHidden.Value = Token;

            //先检查是否登录
            if (!WebAppCommon.IsSafeConnected(UserId, UserIp, Token))
            {
                //转向用户中心-登录页面
                string backUrl = Server.UrlPathEncode
                    (string.Format(StringLookup.StringLookup.ER0r4tL4sa(4810), UserId, UserIp, Token));
                // With endResponse set to true the response ends here, so BindData is not reached
                // for a user who is not logged in.
                Response.Redirect(StringLookup.StringLookup.ER0r4tL4sa(3870)+backUrl, true);
                return;
            }

            //用户中心地址链接
            UserWebLinks = _QPOtherBaseBll.GetSystemSetValueForCache(StringLookup.StringLookup.ER0r4tL4sa(4884)) + StringLookup.StringLookup.ER0r4tL4sa(4908);

            //幸运大转盘单次抽奖所需分数
            singleLuckDrawScore = _QPOtherBaseBll.GetSystemSetValueForCache(StringLookup.StringLookup.ER0r4tL4sa(4952));

            //初始化数据显示
            BindData();
        }

        /// <summary>
        /// 数据库绑定
        /// </summary>
        protected void BindData()
        {
            try
            {
                // An empty user id skips all binding without any error, leaving the fields at
                // their markup values.
                if (!string.IsNullOrEmpty(UserId))
                {
                    int intUserId = -1;
                    // A failed parse sets intUserId to 0, overwriting the -1, so "abc", "0" and
                    // "-3" all reach the throw below.
                    int.TryParse(UserId, out intUserId);
                    if (intUserId <= 0)
                    {
                        // This exception is caught below and turned into the error redirect.
                        throw new Exception(StringLookup.StringLookup.ER0r4tL4sa(4994));
                    }

                    //查询用户分数
                    QPOtherBaseBll otherBaseBll = new QPOtherBaseBll();
                    DataSet scoreInfo = otherBaseBll.GetAccountScoreInfo(string.Empty, intUserId);
                    //显示分数
                    if (scoreInfo.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read; if the query returns no rows, score and gold
                        // are left unchanged.
                        txtScore.Value = scoreInfo.Tables[0].Rows[0][StringLookup.StringLookup.ER0r4tL4sa(5010)].ToString();

                        //显示元宝
                        txtGold.Value = scoreInfo.Tables[0].Rows[0][StringLookup.StringLookup.ER0r4tL4sa(5036)].ToString();
                    }

                    //获取幸运大转盘抽奖的实际价钱
                    hiddenSingleLuckDrawScore.Value =singleLuckDrawScore;

                    // The same cost is put into both the hidden input and the visible span; if the
                    // setting was empty, both are empty.
                    consumeSpan.InnerText = singleLuckDrawScore;
                }
            }
            catch (Exception ex)
            {
                // The exception message is formatted into the back URL, which is path-encoded
                // before it is appended to the redirect prefix.
                string backUrl = Server.UrlPathEncode
                    (string.Format(StringLookup.StringLookup.ER0r4tL4sa(5048), ex.Message));
                Response.Redirect(StringLookup.StringLookup.ER0r4tL4sa(3870) + backUrl, true);
            }
        }
        /// <summary>
        /// Sets the shared static fields to empty before the page class is first used.
        /// </summary>
        static LuckDraw()
        {
            UserWebLinks = string.Empty;
            singleLuckDrawScore = string.Empty;
        }
    }
}
