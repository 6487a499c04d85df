namespace ExameAnalysis.Pages
{
    public partial class HeadTcList
    {
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
    }
}
