using System;
using System.Web;
using System.Web.Caching;
using ObteVel.DBUtility;
using ObteVel.Model;

namespace ObteVel.BLL
{
    /// <summary>
    /// 系统状态值
    /// </summary>
    public class Game
    {
        /// <summary>
        /// 按名称取状态值（缓存一分钟），不存在时为 null
        /// </summary>
        public SystemStatusInfo GetModelByCache(string statusName)
        {
            string key = "SystemStatusInfo_" + statusName;
            SystemStatusInfo model = HttpRuntime.Cache[key] as SystemStatusInfo;
            if (model == null)
            {
                object value = DbHelperSQLite.GetSingle("SELECT StatusValue FROM SystemStatusInfo WHERE StatusName = @p0", statusName);
                if (value == null)
                {
                    return null;
                }
                model = new SystemStatusInfo { StatusValue = Convert.ToInt32(value) };
                HttpRuntime.Cache.Insert(key, model, null, DateTime.Now.AddMinutes(1), Cache.NoSlidingExpiration);
            }
            return model;
        }

        /// <summary>
        /// 货币兑换比例（1 元兑多少分）
        /// </summary>
        public SystemStatusInfo GetCurrencyExchangeRateConfig()
        {
            return GetModelByCache("CurrencyExchangeRate");
        }
    }
}
