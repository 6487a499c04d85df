namespace ExameAnalysis.Pages
{
    public partial class ExamsubList
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
