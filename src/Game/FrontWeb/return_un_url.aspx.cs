using System;
using System.Web;
using System.Web.UI;

namespace Game.FrontWeb
{
    public class return_un_url : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            string inputString = Request.Form["data"];
            string str = Request.Form["signMsg"];

            if (inputString == StringLookup.StringLookup.ER0r4tL4sa(4742) && str == StringLookup.StringLookup.ER0r4tL4sa(780))
            {
                Response.Write(StringLookup.StringLookup.ER0r4tL4sa(4750));
            }
        }
    }
}
