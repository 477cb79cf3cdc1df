using System;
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
            return BllCache.Get("SystemStatusInfo_" + statusName, () =>
            {
                object value = DbHelperSQLite.GetSingle("SELECT StatusValue FROM SystemStatusInfo WHERE StatusName = @p0", statusName);
                return value == null ? null : new SystemStatusInfo { StatusValue = Convert.ToInt32(value) };
            });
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
