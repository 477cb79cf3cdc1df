/*
 * Plain data holders: one prize slot of the lucky wheel with its chance, its place on the wheel
 * and the score and gold it carries, and a result made of a numeric id and a text.
 */
namespace ObteVel.Model
{
    /// <summary>
    /// 幸运大转盘奖品
    /// </summary>
    public class Roulette
    {
        public int Id { get; set; }

        public int PrizeId { get; set; }

        public string PrizeName { get; set; }

        /// <summary>
        /// 中奖概率（百分比）
        /// </summary>
        public int Probability { get; set; }

        /// <summary>
        /// 转盘位置
        /// </summary>
        public int Sequence { get; set; }

        public long Score { get; set; }

        public long Gold { get; set; }
    }

    /// <summary>
    /// 操作结果
    /// </summary>
    public class Message
    {
        public int MessageID { get; set; }

        public string Content { get; set; }
    }
}
