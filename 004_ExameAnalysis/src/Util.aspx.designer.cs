namespace ExameAnalysis
{
    public partial class Util
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox TxtSectionName;

        protected global::System.Web.UI.WebControls.Button BtnEncrypt;

        protected global::System.Web.UI.WebControls.Button BtnDecrypt;

        protected global::System.Web.UI.WebControls.Label LblCryptMsg;
    }
}
