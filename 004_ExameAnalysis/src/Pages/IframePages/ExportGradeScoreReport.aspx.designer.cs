namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportGradeScoreReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
