/*
 * Plain data holders for two kinds of recharge order. One is keyed by text and carries the channel
 * and card details. The other is keyed by a number and has its own order number text, a status and
 * a creation time kept as text.
 */
using System;

namespace ObteVel.Model
{
    /// <summary>
    /// 在线充值订单
    /// </summary>
    public class OnlineOrder
    {
        public string OrderID { get; set; }

        public string Accounts { get; set; }

        /// <summary>
        /// 充值渠道
        /// </summary>
        public int ShareID { get; set; }

        public int CardTotal { get; set; }

        public int CardTypeID { get; set; }

        public int OrderAmount { get; set; }

        public int OperUserID { get; set; }

        public string IPAddress { get; set; }
    }

    /// <summary>
    /// 充值/兑换订单
    /// </summary>
    public class PayOrder
    {
        public long OrderID { get; set; }

        public string OrderNo { get; set; }

        public int UserID { get; set; }

        public long PayAmount { get; set; }

        public long Score { get; set; }

        public int PayType { get; set; }

        /// <summary>
        /// 0 待处理，1 完成，2 取消
        /// </summary>
        public int Status { get; set; }

        public string Remark { get; set; }

        public string CreateTime { get; set; }

        /// <summary>
        /// 生成订单号：时间（到毫秒）加 4 位随机数
        /// </summary>
        public string GenerateOrderNo()
        {
            // Seventeen time digits come first, then Next(10000), which gives 0 to 9999, padded by
            // D4: 7 becomes 0007, so the number is always 21 characters long.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(10000).ToString("D4");
        }
    }
}
