using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Web;

namespace Game.FrontWeb
{
    /// <summary>
    /// 图片验证码
    /// </summary>
    public class ValidateImage
    {
    }
}
