using System;
using System.Data;
using ObteVel.DBUtility;
using ObteVel.Model;

namespace ObteVel.BLL
{
    /// <summary>
    /// 游戏用户
    /// </summary>
    public class Members
    {
        private const string UserColumns = "SELECT UserID, Accounts, InsurePass, IsRobot, Disabled FROM Users ";

        /// <summary>
        /// 按用户编号取用户，不存在时为 null
        /// </summary>
        public TUsers GetGameUserInfo(int userId)
        {
            return ToUser(DbHelperSQLite.Query(UserColumns + "WHERE UserID = @p0", userId).Tables[0]);
        }

        /// <summary>
        /// 按账号取用户，不存在时为 null
        /// </summary>
        public TUsers GetGameUserInfo(string accounts)
        {
            return ToUser(DbHelperSQLite.Query(UserColumns + "WHERE Accounts = @p0", accounts).Tables[0]);
        }

        /// <summary>
        /// 用户分数，不存在时为 null
        /// </summary>
        public GameScoreInfo GetGameUserScore(int userId)
        {
            DataTable table = DbHelperSQLite.Query("SELECT UserID, Score, InsureScore FROM Users WHERE UserID = @p0", userId).Tables[0];
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            return new GameScoreInfo
            {
                UserID = Convert.ToInt32(row["UserID"]),
                Score = Convert.ToInt64(row["Score"]),
                InsureScore = Convert.ToInt64(row["InsureScore"])
            };
        }

        /// <summary>
        /// 账号是否已存在
        /// </summary>
        public bool Exists(string accounts)
        {
            return Convert.ToInt32(DbHelperSQLite.GetSingle("SELECT COUNT(*) FROM Users WHERE Accounts = @p0", accounts)) > 0;
        }

        /// <summary>
        /// 按推广码（会员账号）取会员，不存在时为 null
        /// </summary>
        public MemberInfo GetModel(string code)
        {
            object belongsAgent = DbHelperSQLite.GetSingle("SELECT BelongsAgent FROM Users WHERE Accounts = @p0", code);
            return belongsAgent == null ? null : new MemberInfo { belongsAgent = Convert.ToInt32(belongsAgent) };
        }

        /// <summary>
        /// 注册游戏用户，登录与银行密码同为 password（MD5）。返回 1 已创建，0 账号已存在
        /// </summary>
        public int AddMemberToGameUser(string accounts, string password, string spreaderCode, string nickName, string email,
            int isMobile, int belongsAgent, string registerIP, string mobilePhone, string compellation, string registerMachine)
        {
            if (Exists(accounts))
            {
                return 0;
            }
            DbHelperSQLite.ExecuteSql(
                "INSERT INTO Users (Accounts, NickName, LogonPass, InsurePass, Email, SpreaderCode, BelongsAgent, RegisterIP, RegisterMachine, RegisterDate) " +
                "VALUES (@p0, @p1, @p2, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                accounts, string.IsNullOrEmpty(nickName) ? accounts : nickName, password, email ?? string.Empty,
                spreaderCode ?? string.Empty, belongsAgent, registerIP, registerMachine, DbHelperSQLite.Now());
            return 1;
        }

        /// <summary>
        /// 取消玩家待处理的订单。返回 0 已取消，-1 失败
        /// </summary>
        public int DealWithPayOrder(int userId, int orderId, string note, string ip)
        {
            int rows = DbHelperSQLite.ExecuteSql(
                "UPDATE PayOrder SET Status = 2, Note = @p2, DealIP = @p3, DealTime = @p4 WHERE OrderID = @p0 AND UserID = @p1 AND Status = 0",
                orderId, userId, note, ip, DbHelperSQLite.Now());
            return rows == 1 ? 0 : -1;
        }

        /// <summary>
        /// 财富排行：userId 为 0 时取金钱大于 0 的玩家，多者在前；否则取该玩家一行
        /// </summary>
        public DataSet GetScoreRanking(int userId)
        {
            const string sql = "SELECT UserID AS TID, NickName AS TName, Score AS TAmplitudeMoney, UnderWrite AS TWords FROM Users ";
            return userId == 0
                ? DbHelperSQLite.Query(sql + "WHERE Score > 0 ORDER BY Score DESC, UserID")
                : DbHelperSQLite.Query(sql + "WHERE UserID = @p0", userId);
        }

        /// <summary>
        /// 赢分排行：userId 为 0 时取赢分大于 0 的玩家，多者在前；否则取该玩家一行
        /// </summary>
        public DataSet GetWinRanking(int userId)
        {
            const string sql = "SELECT UserID AS UserId, NickName, WinScore, UnderWrite FROM Users ";
            return userId == 0
                ? DbHelperSQLite.Query(sql + "WHERE WinScore > 0 ORDER BY WinScore DESC, UserID")
                : DbHelperSQLite.Query(sql + "WHERE UserID = @p0", userId);
        }

        private static TUsers ToUser(DataTable table)
        {
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            return new TUsers
            {
                UserID = Convert.ToInt32(row["UserID"]),
                UserName = row["Accounts"].ToString(),
                BankPassword = row["InsurePass"].ToString(),
                IsRobot = Convert.ToInt32(row["IsRobot"]),
                Disabled = Convert.ToInt32(row["Disabled"])
            };
        }
    }
}
