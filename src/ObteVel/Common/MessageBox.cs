using System.Web;
using System.Web.UI;

namespace ObteVel.Common
{
    /// <summary>
    /// 提示框
    /// </summary>
    public class MessageBox
    {
        /// <summary>
        /// 提示 msg 后转到 url（为空则返回上一页），并结束当前请求：调用之后的代码不再执行，
        /// 同一请求中只显示第一条提示。
        /// </summary>
        public static void ShowAndRedirect(Page page, string msg, string url)
        {
            if (!page.Items.Contains(typeof(MessageBox)))
            {
                page.Items[typeof(MessageBox)] = msg;
                string go = string.IsNullOrEmpty(url)
                    ? "history.back();"
                    : "location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';";
                page.Response.Write("<script type=\"text/javascript\">alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');" + go + "</script>");
            }
            page.Response.End();
        }
    }
}
