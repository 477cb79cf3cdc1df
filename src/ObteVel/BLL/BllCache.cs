using System;
using System.Web;
using System.Web.Caching;

namespace ObteVel.BLL
{
    /// <summary>
    /// 业务数据缓存
    /// </summary>
    internal static class BllCache
    {
        /// <summary>
        /// 取缓存值；没有时由 load 取出并缓存一分钟（null 不缓存）
        /// </summary>
        public static T Get<T>(string key, Func<T> load) where T : class
        {
            T value = HttpRuntime.Cache[key] as T;
            if (value == null)
            {
                value = load();
                if (value != null)
                {
                    HttpRuntime.Cache.Insert(key, value, null, DateTime.Now.AddMinutes(1), Cache.NoSlidingExpiration);
                }
            }
            return value;
        }
    }
}
