using System;
using System.Data;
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
                DataTable table = DbHelperSQLite.Query(
                    "SELECT StatusName, StatusValue FROM SystemStatusInfo WHERE StatusName = @p0", statusName).Tables[0];
                if (table.Rows.Count == 0)
                {
                    return null;
                }
                model = new SystemStatusInfo
                {
                    StatusName = statusName,
                    StatusValue = Convert.ToInt32(table.Rows[0]["StatusValue"])
                };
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
