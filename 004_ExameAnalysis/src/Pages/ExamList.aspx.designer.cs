namespace ExameAnalysis.Pages
{
    public partial class ExamList
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
