namespace ExameAnalysis.Pages
{
    public partial class AssignStudentAccount
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
