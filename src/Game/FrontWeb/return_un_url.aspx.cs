/*
 * Writes a looked-up reply only when the posted data and signMsg fields both equal looked-up
 * strings; otherwise this handler writes nothing to the response.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Game.FrontWeb
{
    public class return_un_url : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            string data = Request.Form["data"];
            string signMsg = Request.Form["signMsg"];

            if (data == StringLookup.StringLookup.ER0r4tL4sa(4742) && signMsg == StringLookup.StringLookup.ER0r4tL4sa(780))
            {
                Response.Write(StringLookup.StringLookup.ER0r4tL4sa(4750));
            }
        }
    }
}
