namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportStudent
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    }
}
