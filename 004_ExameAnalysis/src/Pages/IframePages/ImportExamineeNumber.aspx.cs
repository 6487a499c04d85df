/*
 * Exposes the exid query-string value through the public Exid property, set only on the first,
 * non-postback request and null when absent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ImportExamineeNumber : System.Web.UI.Page
    {
        public string Exid { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                Exid = Context.Request.QueryString["exid"];
            }
        }
    }
}
