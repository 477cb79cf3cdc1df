using System.Linq;
using System.Net.NetworkInformation;
using System.Web;

namespace ObteVel.Common
{
    /// <summary>
    /// 请求信息
    /// </summary>
    public class GameRequest
    {
        /// <summary>
        /// 客户端地址
        /// </summary>
        public static string GetUserIP()
        {
            return HttpContext.Current == null ? string.Empty : HttpContext.Current.Request.UserHostAddress;
        }

        /// <summary>
        /// 读取请求中的 Cookie 值
        /// </summary>
        public static string GetCookie(string name)
        {
            HttpCookie cookie = HttpContext.Current == null ? null : HttpContext.Current.Request.Cookies[name];
            return cookie == null ? string.Empty : cookie.Value;
        }

        /// <summary>
        /// 本机网卡 MAC 地址
        /// </summary>
        public static string GetNetworkMAC()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }
    }
}
