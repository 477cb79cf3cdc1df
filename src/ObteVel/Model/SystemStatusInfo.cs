/*
 * Holds a single status number, and string constants whose values equal their names, so each
 * serves directly as a setting name or as a key matched in text.
 */
namespace ObteVel.Model
{
    /// <summary>
    /// 系统状态值
    /// </summary>
    public class SystemStatusInfo
    {
        public int StatusValue { get; set; }
    }

    /// <summary>
    /// 支付方式设置：设置名 SysIYPay 的值中含下列哪个键，充值中心就默认选中哪种方式
    /// </summary>
    public class ConstantModel
    {
        public const string SysIYPay = "SysIYPay";

        public const string ThirdTypezhifubaoapp = "ThirdTypezhifubaoapp";

        public const string ThirdTypeShengpay = "ThirdTypeShengpay";

        public const string SysNotPayApp = "SysNotPayApp";
    }
}
