namespace ExameAnalysis.Pages
{
    public partial class ExamsubDetail
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater2;
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
