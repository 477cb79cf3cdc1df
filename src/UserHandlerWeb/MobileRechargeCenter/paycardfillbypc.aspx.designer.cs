namespace UserHandlerWeb.MobileRechargeCenter
{
    public partial class PayCardFillByPC
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlTable wartingTable;

        protected global::System.Web.UI.WebControls.Literal lit99Bill;
    }
}
