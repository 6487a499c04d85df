namespace ExameAnalysis.Pages
{
    public partial class CstList
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
