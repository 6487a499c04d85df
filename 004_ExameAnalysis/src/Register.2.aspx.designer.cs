namespace ExameAnalysis
{
    public partial class RegisterSoft
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox TxtMNum;

        protected global::System.Web.UI.WebControls.TextBox TxtRNum;

        protected global::System.Web.UI.WebControls.Button BtnRegister;

        protected global::System.Web.UI.WebControls.Label LblRegMsg;
    }
}
