using System;
using System.Collections.Generic;
using System.Data;
using ObteVel.DBUtility;
using ObteVel.Model;
using ObteVel.Model.Treasure;

namespace ObteVel.BLL.Treasure
{
    /// <summary>
    /// 银行
    /// </summary>
    public class GameInsure
    {
        /// <summary>
        /// 银行转账：把 swapScore 从 sourceUserId 的银行转到 targetUserId 的银行并记录。
        /// MessageID：0 成功，1 密码错误，2 低于最小额，3 余额不足，4 目标账号不正确
        /// </summary>
        public Message InsureTransfer(int sourceUserId, string password, int targetUserId, int swapScore, int minSwapScore,
            string ip, string note, int tradeType)
        {
            using (DbHelperSQLite db = DbHelperSQLite.Open(true))
            {
                DataTable source = db.Table("SELECT InsurePass, InsureScore FROM Users WHERE UserID = @p0", sourceUserId);
                if (source.Rows.Count == 0 || !string.Equals(source.Rows[0]["InsurePass"].ToString(), password, StringComparison.OrdinalIgnoreCase))
                {
                    return new Message { MessageID = 1, Content = "银行密码错误" };
                }
                if (swapScore < minSwapScore)
                {
                    return new Message { MessageID = 2, Content = "赠送数量不能少于" + minSwapScore };
                }
                if (Convert.ToInt64(source.Rows[0]["InsureScore"]) < swapScore)
                {
                    return new Message { MessageID = 3, Content = "银行余额不足" };
                }
                if (targetUserId == sourceUserId || db.Scalar("SELECT UserID FROM Users WHERE UserID = @p0", targetUserId) == null)
                {
                    return new Message { MessageID = 4, Content = "目标账号不正确" };
                }
                db.Execute("UPDATE Users SET InsureScore = InsureScore - @p1 WHERE UserID = @p0", sourceUserId, swapScore);
                db.Execute("UPDATE Users SET InsureScore = InsureScore + @p1 WHERE UserID = @p0", targetUserId, swapScore);
                db.Execute("INSERT INTO RecordInsure (SourceUserID, TargetUserID, SwapScore, TradeType, ClientIP, CollectNote, CollectDate) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", sourceUserId, targetUserId, swapScore, tradeType, ip, note, DbHelperSQLite.Now());
                db.Commit();
                return new Message { MessageID = 0, Content = "赠送成功" };
            }
        }

        /// <summary>
        /// 玩家转出或转入的银行记录，最新的在前，按页取
        /// </summary>
        public List<RecordInsure> GetInsureTradeRecord(int userId, int tradeType, int pageIndex, int pageSize)
        {
            DataTable table = DbHelperSQLite.Query(
                "SELECT RecordID, SourceUserID, TargetUserID, SwapScore, TradeType, CollectNote, CollectDate FROM RecordInsure " +
                "WHERE (SourceUserID = @p0 OR TargetUserID = @p0) AND TradeType = @p1 ORDER BY RecordID DESC LIMIT @p2 OFFSET @p3",
                userId, tradeType, pageSize, Math.Max(pageIndex - 1, 0) * pageSize).Tables[0];
            List<RecordInsure> list = new List<RecordInsure>();
            foreach (DataRow row in table.Rows)
            {
                list.Add(new RecordInsure
                {
                    RecordID = Convert.ToInt32(row["RecordID"]),
                    SourceUserID = Convert.ToInt32(row["SourceUserID"]),
                    TargetUserID = Convert.ToInt32(row["TargetUserID"]),
                    SwapScore = Convert.ToInt64(row["SwapScore"]),
                    TradeType = Convert.ToInt32(row["TradeType"]),
                    CollectNote = row["CollectNote"].ToString(),
                    CollectDate = row["CollectDate"].ToString()
                });
            }
            return list;
        }
    }
}
