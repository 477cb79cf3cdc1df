/*
 * Holds protected fields for a title control and the success and error result panels, each an
 * HtmlGenericControl.
 */
using System.Web.UI.HtmlControls;

namespace UserHandlerWeb
{
    public class return_un_url
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleH2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl resultSuccess;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl resultError;
    }
}
