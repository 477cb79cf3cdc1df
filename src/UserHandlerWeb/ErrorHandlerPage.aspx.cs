/*
 * Error page that logs the "message" query-string value on a request that is not a postback.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using log4net;

namespace UserHandlerWeb
{
    public class ErrorHandlerPage : Page
    {
        //记录日志
        private static ILog loger;

        protected HtmlHead Head1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The static logger is fetched again on every such load and is shared by all
                // requests.
                loger = LogManager.GetLogger("HttpErrorHandlerPage");

                string message = Request.QueryString["message"];
                loger.Info(message);
            }
        }
    }
}
