namespace ExameAnalysis.Pages.IframePages
{
    public partial class ImportExamineeNumber
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
