namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportExamCompositeSubjectAnalysisReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
