using System;
using System.Data;
using ObteVel.DBUtility;

namespace ObteVel.BLL
{
    /// <summary>
    /// 代理
    /// </summary>
    public class ProxyInfo
    {
        /// <summary>
        /// 按代理账号取代理，不存在时为 null
        /// </summary>
        public Model.ProxyInfo GetModel(string account)
        {
            return ToModel(DbHelperSQLite.Query("SELECT ProxyID, Account FROM ProxyInfo WHERE Account = @p0", account));
        }

        /// <summary>
        /// 按代理编号取代理，不存在时为 null
        /// </summary>
        public Model.ProxyInfo GetModel(int proxyId)
        {
            return ToModel(DbHelperSQLite.Query("SELECT ProxyID, Account FROM ProxyInfo WHERE ProxyID = @p0", proxyId));
        }

        private static Model.ProxyInfo ToModel(DataSet ds)
        {
            if (ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            DataRow row = ds.Tables[0].Rows[0];
            return new Model.ProxyInfo { ProxyID = Convert.ToInt32(row["ProxyID"]), account = row["Account"].ToString() };
        }
    }
}
