namespace UserHandlerWeb.ReferencePage
{
    public partial class ScoreRanking
    {
        protected global::System.Web.UI.WebControls.Repeater reptDataPager;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spUserRanking;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spNickName;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spScore;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spUnderWrite;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden UserIdHidden;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden TokenHidden;
    }
}
