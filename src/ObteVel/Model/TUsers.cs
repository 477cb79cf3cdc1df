namespace ObteVel.Model
{
    /// <summary>
    /// 游戏用户
    /// </summary>
    public class TUsers
    {
        public int UserID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 银行密码（MD5）
        /// </summary>
        public string BankPassword { get; set; }

        public int IsRobot { get; set; }

        public int Disabled { get; set; }
    }

    /// <summary>
    /// 用户分数
    /// </summary>
    public class GameScoreInfo
    {
        public int UserID { get; set; }

        public long Score { get; set; }

        /// <summary>
        /// 银行分数
        /// </summary>
        public long InsureScore { get; set; }
    }

    /// <summary>
    /// 会员（推广关系）
    /// </summary>
    public class MemberInfo
    {
        /// <summary>
        /// 所属代理
        /// </summary>
        public int belongsAgent { get; set; }
    }

    /// <summary>
    /// 代理
    /// </summary>
    public class ProxyInfo
    {
        public int ProxyID { get; set; }

        public string account { get; set; }
    }
}
