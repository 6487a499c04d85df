namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportGradeCompositeScoreReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
