namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportClassScoreReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
