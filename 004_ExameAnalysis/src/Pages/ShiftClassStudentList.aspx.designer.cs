namespace ExameAnalysis.Pages
{
    public partial class ShiftClassStudentList
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
