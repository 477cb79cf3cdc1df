/*
 * Answers a return request by checking the result code in the query string. A match with a
 * looked-up string writes a looked-up reply; anything else writes an error message followed by the
 * HTML-encoded code.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;



namespace Game.FrontWeb
{
    public class return_yee_url : System.Web.UI.Page
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string sent_data = Request.Form["data"];
            string sent_signmsg = Request.Form["signMsg"];
            string queryValue = Request.QueryString[StringLookup.StringLookup.ER0r4tL4sa(634)];
            string resultCode = Request.QueryString[StringLookup.StringLookup.ER0r4tL4sa(4762)];

            if (resultCode == StringLookup.StringLookup.ER0r4tL4sa(3972)) {
                Response.Write(StringLookup.StringLookup.ER0r4tL4sa(4750));
                // Returning here keeps the error message from being appended after the reply.
                return;
            }
            Response.Write("抱歉！系统错误，请联系客服。" + Server.HtmlEncode(resultCode));

        }
    }
}
