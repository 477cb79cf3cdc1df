using System;
using System.Data;
using ObteVel.DBUtility;
using ObteVel.Model;

namespace ObteVel.BLL
{
    /// <summary>
    /// 在线充值订单与点卡
    /// </summary>
    public class OnLinePayOrder
    {
        /// <summary>
        /// 记录待支付的在线订单。返回空串表示成功，否则为原因
        /// </summary>
        public string RequestOrder(OnlineOrder order)
        {
            TUsers user = new Members().GetGameUserInfo(order.Accounts);
            if (user == null)
            {
                return "用户不存在";
            }
            if (order.OrderAmount <= 0)
            {
                return "充值金额不正确";
            }
            if (GetOnLinePayOrder(order.OrderID).Tables[0].Rows.Count > 0)
            {
                return "订单号已存在";
            }
            DbHelperSQLite.ExecuteSql(
                "INSERT INTO OnLineOrder (OrderID, UserID, Accounts, ShareID, CardTotal, CardTypeID, OrderAmount, OperUserID, IPAddress, ApplyDate) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                order.OrderID, user.UserID, user.UserName, order.ShareID, order.CardTotal, order.CardTypeID,
                order.OrderAmount, order.OperUserID, order.IPAddress, DbHelperSQLite.Now());
            return string.Empty;
        }

        /// <summary>
        /// 支付成功：未支付的订单置为已支付，按充值中心的每元比例（MinPayAccountme）给玩家加分。
        /// 返回空串表示已到账，否则为原因（一个订单只到账一次）
        /// </summary>
        public string HandleRechargeSuccess(string orderId, string ip)
        {
            SystemStatusInfo rate = new Game().GetModelByCache("MinPayAccountme");
            using (DbHelperSQLite db = DbHelperSQLite.Open(true))
            {
                DataTable order = db.Table("SELECT UserID, OrderAmount, OrderStatus FROM OnLineOrder WHERE OrderID = @p0", orderId);
                if (order.Rows.Count == 0)
                {
                    return "订单不存在";
                }
                if (Convert.ToInt32(order.Rows[0]["OrderStatus"]) != 0)
                {
                    return "订单已处理";
                }
                long score = Convert.ToInt64(order.Rows[0]["OrderAmount"]) * rate.StatusValue;
                db.Execute("UPDATE OnLineOrder SET OrderStatus = 1, Score = @p1, PayDate = @p2, PayIP = @p3 WHERE OrderID = @p0",
                    orderId, score, DbHelperSQLite.Now(), ip);
                db.Execute("UPDATE Users SET Score = Score + @p1 WHERE UserID = @p0", order.Rows[0]["UserID"], score);
                db.Commit();
                return string.Empty;
            }
        }

        /// <summary>
        /// 在线订单（PayOrderID、Accounts、UserID、MoneyAmount）
        /// </summary>
        public DataSet GetOnLinePayOrder(string orderId)
        {
            return DbHelperSQLite.Query(
                "SELECT OrderID AS PayOrderID, Accounts, UserID, OrderAmount AS MoneyAmount, Score, OrderStatus FROM OnLineOrder WHERE OrderID = @p0",
                orderId);
        }

        /// <summary>
        /// 点卡充值：卡号与密码（16 位 MD5）相符且未用过的卡归该账号所用，卡上的分加给玩家。
        /// 成功时返回一行（UserID、Score），否则没有行
        /// </summary>
        public DataSet FilledLivcard(int operUserId, string serialId, string password, string accounts, string ip)
        {
            using (DbHelperSQLite db = DbHelperSQLite.Open(true))
            {
                object userId = db.Scalar("SELECT UserID FROM Users WHERE Accounts = @p0", accounts);
                int rows = userId == null ? 0 : db.Execute(
                    "UPDATE LivCard SET UserID = @p2, Accounts = @p3, OperUserID = @p4, UseDate = @p5, UseIP = @p6 " +
                    "WHERE SerialID = @p0 AND UPPER(Password) = UPPER(@p1) AND UserID IS NULL",
                    serialId, password, userId, accounts, operUserId, DbHelperSQLite.Now(), ip);
                if (rows == 1)
                {
                    db.Execute("UPDATE Users SET Score = Score + (SELECT Score FROM LivCard WHERE SerialID = @p1) WHERE UserID = @p0",
                        userId, serialId);
                }
                DataSet result = db.DataSet("SELECT UserID, Score FROM LivCard WHERE SerialID = @p0 AND @p1 = 1", serialId, rows);
                db.Commit();
                return result;
            }
        }
    }
}
