using System.Web;

namespace ObteVel.Common
{
    /// <summary>
    /// URL 操作
    /// </summary>
    public class UrlOper
    {
        /// <summary>
        /// 取查询参数，不存在时为空串
        /// </summary>
        public static string GetQueryString(string name)
        {
            return HttpContext.Current.Request.QueryString[name] ?? string.Empty;
        }
    }
}
