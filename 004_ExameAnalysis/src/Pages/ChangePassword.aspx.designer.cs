namespace ExameAnalysis.Pages
{
    public partial class ChangePassword
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
