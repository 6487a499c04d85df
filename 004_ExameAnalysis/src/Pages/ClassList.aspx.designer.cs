namespace ExameAnalysis.Pages
{
    public partial class ClassList
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
