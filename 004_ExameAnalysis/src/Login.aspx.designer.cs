namespace ExameAnalysis
{
    public partial class LoginTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl diverr;

        protected global::System.Web.UI.WebControls.TextBox txtUserName;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.WebControls.Button LoginButton;

        protected global::System.Web.UI.WebControls.CheckBox chkRememberMe;
    }
}
