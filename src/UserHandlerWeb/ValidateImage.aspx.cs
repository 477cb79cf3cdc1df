/*
 * Serves a CAPTCHA image. Page_Load creates a 4-character code and stores it in session state. It
 * also stores an XOR-encrypted copy in a cookie under the same key, so the code can later be
 * compared with user input. CreateImage draws the code as rotated glyphs over random arcs on a
 * 90×28 canvas and writes it as a GIF in place of the page's HTML. Every random value comes from
 * the shared cryptographic generator through Next, and the static constructor picks the fonts once
 * for all requests.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ObteVel.Common;
using ObteVel.Common.DEncrypt;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace UserHandlerWeb
{
    /// <summary>
    ///  描 述：验证码图片页面
    /// </summary>
    public class ValidateImage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region 变量定义..
        /// <summary>
        /// This is a 40×40 scratch surface where each character is rotated before being pasted onto
        /// the main canvas. It is disposed at the end of CreateImage.
        /// </summary>
        private Bitmap _bitmap = new Bitmap(40, 40);
        private Matrix _matrix = new Matrix();
        /// <summary>
        /// This generator is static and shared by every request and by the static constructor.
        /// </summary>
        private static RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();
        private static Font[] fonts;
        private string _rndSessionName = UserHandlerWeb.App_Class.WebAppCommon.UC_VERIFY_CODE_KEY;
        #endregion

        #region 页面加载..
        private void Page_Load(object sender, EventArgs e)
        {
            string authCode = StringPlus.CreateAuthStr(4, true);//产生4位验证码
            //验证值存SESSION
            SessionState.Set(_rndSessionName, authCode);
            // The cookie holds the encrypted form, not the plain code held in session.
            SessionState.SetCookie(_rndSessionName, CWHEncryptNet.XorEncrypt(authCode));
            CreateImage(authCode);
        }
        #endregion

        #region 创建图片..
        private void CreateImage(string checkCode)
        {
            int width = 90;
            int height = 28;
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics graph = Graphics.FromImage(bmp);
            graph.SmoothingMode = SmoothingMode.HighSpeed;
            graph.Clear(Color.White);
            Pen border = new Pen(Color.Black, 0);
            graph.DrawRectangle(border, 0, 0, bmp.Width - 1, bmp.Height - 1);//绘制围边

            int baseColor = 60;
            // Each channel is 60 + Next(50), so it ranges from 60 to 110, giving a mid-grey to
            // dark pen for the arcs.
            Pen pen = new Pen(Color.FromArgb(Next(50) + baseColor, Next(50) + baseColor, Next(50) + baseColor), 1);
            SolidBrush brush = new SolidBrush(Color.FromArgb(Next(100), Next(100), Next(100)));
            //干扰弧线
            for (int l = 0; l < 2; l++)
            {
                // Arcs start within -10..10 of the corner, and their size reaches past the canvas
                // by up to 10 pixels.
                graph.DrawArc(pen, Next(20) - 10, Next(20) - 10, Next(width) + 10, Next(height) + 10, Next(-100, 100), Next(-200, 200));
            }

            Graphics charGraph = Graphics.FromImage(_bitmap);
            float nowDx = -18;
            for (int i = 0; i < checkCode.Length; i++)
            {
                _matrix.Reset();
                // Rotation runs from -25 to 25 degrees, about a point between 7 and 10 on each
                // axis.
                _matrix.RotateAt(Next(50) - 25,
                                               new PointF(Next(3) + 7, Next(3) + 7)); //字符随机旋转
                // Clearing to transparent stops the previous glyph from showing through when the
                // scratch bitmap is pasted.
                charGraph.Clear(Color.Transparent);
                charGraph.Transform = _matrix;
                brush.Color = Color.Black;

                // Since nowDx starts at -18, the first glyph lands at x 0..5 and each later one
                // 18..23 further right. The fourth glyph starts between 54 and 74.
                nowDx = nowDx + 18 + Next(5);
                PointF pos = new PointF(nowDx, 2);
                charGraph.DrawString(checkCode[i].ToString(),
                                               fonts[Next(fonts.Length - 1)],
                                               brush,
                                               new PointF(0, 0));
                charGraph.ResetTransform();
                graph.DrawImage(_bitmap, pos);
            }
            charGraph.Dispose();
            brush.Dispose();
            pen.Dispose();
            border.Dispose();
            graph.Dispose();

            MemoryStream _stream = new MemoryStream();
            bmp.Save(_stream, ImageFormat.Gif);
            // ClearContent drops any buffered page output, so the response body is only the GIF
            // bytes.
            Response.ClearContent();
            Response.ContentType = "image/Gif";
            Response.BinaryWrite(_stream.ToArray());
            bmp.Dispose();
            _bitmap.Dispose();
            _matrix.Dispose();
        }
        #endregion

        #region 其他函数..
        /// <summary>
        /// Turns 4 random bytes into an int, takes the remainder by numSeeds + 1 and flips
        /// negatives. The result is 0..numSeeds inclusive; for example, Next(50) gives 0 to 50.
        /// </summary>
        private static int Next(int numSeeds)
        {
            byte[] randomBytes = new byte[4];
            _rng.GetBytes(randomBytes);
            int num = BitConverter.ToInt32(randomBytes, 0);
            num = num % (numSeeds + 1);
            if (num < 0)
                num = -num;
            return num;
        }

        /// <summary>
        /// Both ends are inclusive: Next(-100, 100) is Next(200) - 100, which gives -100 to 100.
        /// </summary>
        private static int Next(int minValue, int maxValue)
        {
            return Next(maxValue - minValue) + minValue;
        }
        #endregion

        #region 静态构造函数..
        /// <summary>
        /// Font sizes are 16 + Next(3), so 16 to 19. They are fixed once per application domain,
        /// not per image.
        /// </summary>
        static ValidateImage()
        {
            fonts = new Font[5];
            fonts[0] = new Font(new FontFamily("Times New Roman"), 16 + Next(3), FontStyle.Regular);
            fonts[1] = new Font(new FontFamily("Georgia"), 16 + Next(3), FontStyle.Regular);
            fonts[2] = new Font(new FontFamily("Arial"), 16 + Next(3), FontStyle.Regular);
            fonts[3] = new Font(new FontFamily("Comic Sans MS"), 16 + Next(3), FontStyle.Regular);
            fonts[4] = new Font(new FontFamily("System"), 16 + Next(3), FontStyle.Regular);
        }
        #endregion

    }
}
