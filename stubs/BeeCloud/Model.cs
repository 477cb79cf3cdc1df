// STAND-IN for the result types of the BeeCloud payment service SDK (see BeeCloud.cs).
namespace BeeCloud.Model
{
    public class BCPayResult
    {
        public int resultCode;
        public string resultMsg;
        public string errDetail;
    }

    public class BCAliWebPayResult : BCPayResult
    {
        public string html;
        public string url;
    }

    public class BCWxNativePayResult : BCPayResult
    {
        public string codeURL;
    }

    public class BCUnWebPayResult : BCPayResult
    {
        public string html;
    }

    public class BCYEEPayResult : BCPayResult
    {
        public string url;
    }
}
