/*
 * Puts a version label into the page on load.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace UserHandlerWeb
{
    public class Default : Page
    {
        protected HtmlForm form1;

        protected HtmlGenericControl versionSpan;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Because the second argument is empty, this renders "Version:10022 S".
            versionSpan.InnerText = string.Format("Version:{0} S{1}", 10022, "");
        }
    }
}
