/*
 * Code-behind for a public promotional page whose load handler does nothing, so the page renders
 * only its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ObteVel.Common;
using ObteVel.BLL;

namespace UserHandlerWeb.ReferencePage
{
    /// <summary>
    ///  描 述：公共推广页面（营销活动专用页面，勿随意调整页面代码）
    /// </summary>
    public class Share : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
