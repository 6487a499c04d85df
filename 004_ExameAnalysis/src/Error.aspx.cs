/*
 * Copies the errormsg query-string value into the public ErrorMsg property on the first,
 * non-postback request, leaving it null when the key is absent.
 */
using System;
using System.Web;
using System.Web.UI;

namespace ExameAnalysis
{
    public partial class Error : System.Web.UI.Page
    {
        public string ErrorMsg { get; set; }//错误信息

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                ErrorMsg = Context.Request.QueryString["errormsg"];
            }
        }
    }
}
