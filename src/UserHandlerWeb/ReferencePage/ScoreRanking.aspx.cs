/*
 * Shows the score ranking to a user who arrives with a userid and token in the query string.
 * Page_Load copies both into hidden fields and sends the browser to the login page when
 * WebAppCommon.IsSafeConnected rejects the user, IP and token. Otherwise BindData binds the full
 * ranking to the repeater and fills the summary spans with the user's rank, name, score and
 * signature. BindData depends on UserId, which Page_Load sets first.
 */
using System;
using System.Data;

using System.Web;

namespace UserHandlerWeb.ReferencePage
{
    public partial class ScoreRanking : System.Web.UI.Page
    {
              ObteVel.BLL.Members m_MembersManage;
              ObteVel.BLL.ProxyInfo m_ProxyInfoBLL;
              private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ScoreRanking));

              public string UserId
              {
                  get;
                  set;
              }

              public string Token
              {
                  get;
                  set;
              }

              public string Platform
              {
                  get;
                  set;
              }

        protected void Page_Load(object sender, EventArgs e)
        {
            string ClientIP = ObteVel.Common.GameRequest.GetUserIP();
            UserId = Request.QueryString["userid"];
            Token = ObteVel.Common.UrlOper.GetQueryString("token");

            UserIdHidden.Value = UserId;
            TokenHidden.Value = Token;

            //未通过验证时转到登录页
            if (!UserHandlerWeb.App_Class.WebAppCommon.IsSafeConnected(UserId, ClientIP, Token))
            {
                string url = "wxbuildAndlogin.aspx?userId=" + UserId + "&ip=" + ClientIP + "&token=" + Token;
                // Passing true ends the response, so BindData never runs for a connection that
                // fails the check.
                Response.Redirect(Server.UrlPathEncode(url), true);
            }

            BindData();
        }

        protected void BindData()
        {
            // Any failure, including a bad id or a missing user, is logged, and the page renders
            // with its fields left empty instead of showing an error.
            try
            {
                m_MembersManage = new ObteVel.BLL.Members();
                if (!string.IsNullOrEmpty(UserId))
                {
                    int UserId_int;
                    // If parsing fails, UserId_int stays 0, so input such as "abc" is rejected by
                    // the check below just like a non-positive id.
                    int.TryParse(UserId, out UserId_int);
                    if (UserId_int <= 0)
                    {
                        //请先登录游戏账号
                        throw new Exception("userid格式错误");
                    }
                    ObteVel.Model.TUsers TUserInfo = m_MembersManage.GetGameUserInfo(UserId_int);
                    if (TUserInfo == null)
                    {
                        //UserId不存在
                        throw new Exception(string.Format("user:{0}信息不存在",UserId));
                    }
                    // An argument of 0 is used here to get the full ranking list. A nonzero user
                    // id is passed further down to get a single user's row.
                    DataSet dsDataResult = m_MembersManage.GetScoreRanking(0);
                    reptDataPager.DataSource = dsDataResult;
                    reptDataPager.DataBind();

                    DataRow currentUserInfo = null;
                    int UserRank = 0;
                    // The rank is the 1-based position of the user's row in the order the rows
                    // come back. For example, a match in the third row gives rank 3.
                    foreach (DataRow dr in dsDataResult.Tables[0].Rows)
                    {
                        UserRank++;
                        if (Convert.ToInt32(dr["TID"]) == UserId_int)
                        {
                            currentUserInfo = dr;
                            break;
                        }
                    }
                    // If no row matched, the loop has left UserRank equal to the row count, so it
                    // is reset to 0 to mean "not ranked".
                    if (currentUserInfo == null)
                    {
                        //不在总排名之内，比如说输赢20局，但金钱为0的用户
                        UserRank = 0;
                        // If this lookup returns no rows, indexing Rows[0] throws. The catch below
                        // logs that exception, and the spans stay empty.
                        currentUserInfo = m_MembersManage.GetScoreRanking(UserId_int).Tables[0].Rows[0];
                    }
                    if (UserRank > 0)
                    {
                        spUserRanking.InnerText = "第"+UserRank+"名";
                    }
                    else
                    {
                        spUserRanking.InnerText = "未入围";
                    }
                    spNickName.InnerText = currentUserInfo["TName"].ToString();
                    spScore.InnerText = UserHandlerWeb.App_Class.WebAppCommon.FormatMoney(currentUserInfo["TAmplitudeMoney"].ToString());
                    spUnderWrite.InnerText = currentUserInfo["TWords"].ToString();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
