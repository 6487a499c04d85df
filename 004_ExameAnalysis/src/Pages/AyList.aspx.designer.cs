namespace ExameAnalysis.Pages
{
    public partial class AyList
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
