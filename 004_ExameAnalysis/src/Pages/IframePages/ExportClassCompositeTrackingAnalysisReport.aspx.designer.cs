namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportClassCompositeTrackingAnalysisReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
