using System.Web;

namespace ObteVel.Common
{
    /// <summary>
    /// 会话与 Cookie
    /// </summary>
    public class SessionState
    {
        public static object Get(string key)
        {
            return HttpContext.Current.Session[key];
        }

        public static void Set(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        public static void SetCookie(string key, string value)
        {
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(key, value));
        }
    }
}
