using System;
using System.Data;
using ObteVel.DBUtility;

namespace ObteVel.BLL
{
    /// <summary>
    /// 系统设置、新闻公告、幸运大转盘
    /// </summary>
    public class QPOtherBaseBll
    {
        /// <summary>
        /// 幸运大转盘单次抽奖所需分数的设置名
        /// </summary>
        private const string LuckDrawScoreSetName = "LuckDrawScore";

        /// <summary>
        /// 按名称取系统设置值，不存在时为空串
        /// </summary>
        public string GetSystemSetValueByName(string name)
        {
            return Convert.ToString(DbHelperSQLite.GetSingle("SELECT SetValue FROM SystemSet WHERE SetName = @p0", name));
        }

        /// <summary>
        /// 同 GetSystemSetValueByName，缓存一分钟
        /// </summary>
        public string GetSystemSetValueForCache(string name)
        {
            return BllCache.Get("SystemSet_" + name, () => GetSystemSetValueByName(name));
        }

        /// <summary>
        /// 新闻公告，最新的在前
        /// </summary>
        /// <param name="status">状态（1 发布）</param>
        /// <param name="top">条数</param>
        /// <param name="infoType">类型（2 公告）</param>
        /// <param name="platform">平台，为空不限</param>
        public DataSet GetNewsList(int status, int top, int infoType, int? platform)
        {
            return DbHelperSQLite.Query(
                "SELECT NewsID, Title AS title, Description AS description, InfoType, Platform, IssueDate FROM News " +
                "WHERE Status = @p0 AND InfoType = @p1 AND (@p2 IS NULL OR Platform = @p2) " +
                "ORDER BY IssueDate DESC, NewsID DESC LIMIT @p3", status, infoType, platform, top);
        }

        /// <summary>
        /// 转盘奖品，按位置排序
        /// </summary>
        public DataSet GetRouletteList()
        {
            return DbHelperSQLite.Query(
                "SELECT Id AS id, PrizeId AS prizeId, PrizeName AS prize_name, Probability AS probability, " +
                "Sequence AS sequence, Score AS score, Gold AS gold FROM Roulette ORDER BY Sequence");
        }

        /// <summary>
        /// 抽奖一次：扣除单次所需分数，发放转盘位置 position 上的奖品；返回玩家新的 score、gold 与 prizeId
        /// </summary>
        public DataSet CalculateLuckDraw(int userId, int position, string ip)
        {
            long cost = Convert.ToInt64(GetSystemSetValueByName(LuckDrawScoreSetName));
            using (DbHelperSQLite db = DbHelperSQLite.Open(true))
            {
                DataTable prize = db.Table("SELECT PrizeId, Score, Gold FROM Roulette WHERE Sequence = @p0", position);
                if (prize.Rows.Count == 0)
                {
                    throw new Exception("奖品不存在");
                }
                object score = db.Scalar("SELECT Score FROM Users WHERE UserID = @p0", userId);
                if (score == null)
                {
                    throw new Exception("用户不存在");
                }
                if (Convert.ToInt64(score) < cost)
                {
                    throw new Exception("分数不足");
                }
                DataRow row = prize.Rows[0];
                db.Execute("UPDATE Users SET Score = Score - @p1 + @p2, Gold = Gold + @p3 WHERE UserID = @p0",
                    userId, cost, row["Score"], row["Gold"]);
                DataSet result = db.DataSet("SELECT Score AS score, Gold AS gold, @p1 AS prizeId FROM Users WHERE UserID = @p0",
                    userId, row["PrizeId"]);
                db.Commit();
                return result;
            }
        }

        /// <summary>
        /// 玩家分数信息（按编号，或按账号）
        /// </summary>
        public DataSet GetAccountScoreInfo(string accounts, int userId)
        {
            return DbHelperSQLite.Query(
                "SELECT UserID, Accounts, Score, InsureScore, Gold FROM Users WHERE UserID = @p0 OR (@p1 <> '' AND Accounts = @p1)",
                userId, accounts);
        }
    }
}
