/*
 * Lists the newest announcements in a repeater on the page's first load. The platform and the
 * number of rows come from the query string, and defaults apply when they are missing.
 * DisplayMsgList fetches a DataSet of news for the fixed info type and binds it to the repeater.
 */
using System;
using ObteVel.BLL;
using System.Data.SqlClient;

namespace UserHandlerWeb.ReferencePage
{
    /// <summary>
    /// 系统公告和最新公告
    /// </summary>
    public class Notice : System.Web.UI.Page
    {
        /// <summary>
        /// Head元素
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        /// <summary>
        /// 单页ASP:.net中控制ViewState和Post事件的Form元素。
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// 新闻列表
        /// </summary>
        protected System.Web.UI.WebControls.Repeater reptNews;

        #region 页面载入
        /// <summary>
        /// 页面加载:展示最新消息
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                return;
            }

            // Defaults of platform 0 and 5 rows, used when the query values are absent or empty.
            int Platform = 0, Top = 5/*显示最新C条记录*/;
            //整理参数
            string PlatformText = Request.QueryString[StringLookup.StringLookup.ER0r4tL4sa(5076)];
            //最新公告?
            string Lately = Request.QueryString[StringLookup.StringLookup.ER0r4tL4sa(5096)];
            if (!string.IsNullOrEmpty(PlatformText))
            {
                int.TryParse(PlatformText, out Platform);
            }
            if (!string.IsNullOrEmpty(Lately))
            {
                // A non-numeric value such as "abc" makes TryParse set Top to 0, not leave it at
                // 5.
                int.TryParse(Lately, out Top);
            }

            DisplayMsgList(Platform, Top);
        }
        #endregion

        #region 数据库绑定显示
        /// <summary>
        /// 数据库绑定显示
        /// </summary>
        /// <param name="Top">topN记录</param>
        /// <param name="Platform">平台类型</param>
        protected void DisplayMsgList(int Platform = 0, int Top = 5)
        {
            // In the default unchecked context, values outside the short range wrap, so 70000
            // becomes 4464.
            short platformType= (short)Platform;

            int infoType = 2;

            QPOtherBaseBll otherBaseBll = new QPOtherBaseBll();
            System.Data.DataSet newsList = otherBaseBll.GetNewsList(1, Top, infoType, platformType);
            // Binding a DataSet with no DataMember set makes the repeater use its first table.
            reptNews.DataSource = newsList;
            reptNews.DataBind();
        }
        #endregion
    }
}
