namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportAcademicYearScoreReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
