/*
 * Plain data holders for recharge records and bank transfers. A transfer carries a source and a
 * target user id, the score moved, a trade type and a note, with its date kept as text rather than
 * as a DateTime.
 */
namespace ObteVel.Model.Treasure
{
    /// <summary>
    /// 充值流水
    /// </summary>
    public class ShareDetailInfo
    {
        public string SerialID { get; set; }

        public int OperUserID { get; set; }

        public string Accounts { get; set; }

        public int ShareID { get; set; }

        public string IPAddress { get; set; }
    }

    /// <summary>
    /// 银行转账记录
    /// </summary>
    public class RecordInsure
    {
        public int RecordID { get; set; }

        public int SourceUserID { get; set; }

        public int TargetUserID { get; set; }

        public long SwapScore { get; set; }

        public int TradeType { get; set; }

        public string CollectNote { get; set; }

        public string CollectDate { get; set; }
    }
}
