namespace ExameAnalysis
{
    public partial class Site
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Title;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder Head;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    }
}
