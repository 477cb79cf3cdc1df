using System;
using System.Collections.Generic;
using System.Data;
using ObteVel.DBUtility;

namespace ObteVel.BLL
{
    /// <summary>
    /// 充值/兑换订单（PayType 200 充值，201 兑换）
    /// </summary>
    public class PayOrder
    {
        private const string OrderColumns =
            "SELECT OrderID, OrderNo, UserID, PayAmount, Score, PayType, Status, Remark, CreateTime FROM PayOrder ";

        /// <summary>
        /// 新增待处理订单。返回 0 成功，-1 用户不存在，-2 金额不正确，-3 订单号已存在，-4 写入失败
        /// </summary>
        public int AddPayOrder(int userId, string orderNo, int operUserId, int payAmount, long score, int payType, string remark, string note)
        {
            if (new Members().GetGameUserInfo(userId) == null)
            {
                return -1;
            }
            if (payAmount <= 0)
            {
                return -2;
            }
            if (Convert.ToInt32(DbHelperSQLite.GetSingle("SELECT COUNT(*) FROM PayOrder WHERE OrderNo = @p0", orderNo)) > 0)
            {
                return -3;
            }
            int rows = DbHelperSQLite.ExecuteSql(
                "INSERT INTO PayOrder (OrderNo, UserID, OperUserID, PayAmount, Score, PayType, Status, Remark, Note, CreateTime) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 0, @p6, @p7, @p8)",
                orderNo, userId, operUserId, payAmount, score, payType, remark, note, DbHelperSQLite.Now());
            return rows == 1 ? 0 : -4;
        }

        /// <summary>
        /// 玩家订单，最新的在前，取第 first 至 last 条（从 1 起）。status 为 99 时不限状态
        /// </summary>
        public List<Model.PayOrder> GetPayOrders(int userId, DateTime? startTime, int first, int last, int operUserId, int payType, int status)
        {
            DataTable table = DbHelperSQLite.Query(OrderColumns + Where + " ORDER BY OrderID DESC LIMIT @p5 OFFSET @p6",
                userId, payType, status, Since(startTime), operUserId, Math.Max(last - first + 1, 0), Math.Max(first - 1, 0)).Tables[0];
            List<Model.PayOrder> list = new List<Model.PayOrder>();
            foreach (DataRow row in table.Rows)
            {
                list.Add(ToModel(row));
            }
            return list;
        }

        /// <summary>
        /// 玩家订单条数（条件同 GetPayOrders）
        /// </summary>
        public int StatisticUserPayOrders(int userId, DateTime? startTime, int payType, int status)
        {
            return Convert.ToInt32(DbHelperSQLite.GetSingle("SELECT COUNT(*) FROM PayOrder " + Where,
                userId, payType, status, Since(startTime), 0));
        }

        /// <summary>
        /// 按订单编号取订单，不存在时为 null
        /// </summary>
        public Model.PayOrder GetModel(long orderId)
        {
            DataTable table = DbHelperSQLite.Query(OrderColumns + "WHERE OrderID = @p0", orderId).Tables[0];
            return table.Rows.Count == 0 ? null : ToModel(table.Rows[0]);
        }

        private const string Where =
            "WHERE UserID = @p0 AND PayType = @p1 AND (@p2 = 99 OR Status = @p2) AND (@p3 IS NULL OR CreateTime >= @p3) AND (@p4 = 0 OR OperUserID = @p4)";

        private static string Since(DateTime? startTime)
        {
            return startTime.HasValue ? startTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : null;
        }

        private static Model.PayOrder ToModel(DataRow row)
        {
            return new Model.PayOrder
            {
                OrderID = Convert.ToInt64(row["OrderID"]),
                OrderNo = row["OrderNo"].ToString(),
                UserID = Convert.ToInt32(row["UserID"]),
                PayAmount = Convert.ToInt64(row["PayAmount"]),
                Score = Convert.ToInt64(row["Score"]),
                PayType = Convert.ToInt32(row["PayType"]),
                Status = Convert.ToInt32(row["Status"]),
                Remark = row["Remark"].ToString(),
                CreateTime = row["CreateTime"].ToString()
            };
        }
    }
}
