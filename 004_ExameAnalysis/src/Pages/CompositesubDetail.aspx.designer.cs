namespace ExameAnalysis.Pages
{
    public partial class CompositesubDetail
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
