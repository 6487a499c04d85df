/*
 * Iframe export page. On the initial request it copies ayid, exid, exname, subname, clids and kpi
 * from the query string into public properties for its markup. Nothing is parsed or validated
 * here. The values are raw strings, and an absent parameter leaves its property null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportExamCompositeSubjectAnalysisReport : System.Web.UI.Page
    {
        public string Ayid { get; set; }
        public string Exid { get; set; }
        public string Exname { get; set; }
        public string Subname { get; set; }
        public string Clids { get; set; }
        public string Clnames { get; set; }
        public string Kpi { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Ayid = this.Context.Request.QueryString["ayid"];
                Exid = this.Context.Request.QueryString["exid"];
                Exname = this.Context.Request.QueryString["exname"];
                Subname = this.Context.Request.QueryString["subname"];
                Clids = this.Context.Request.QueryString["clids"];
                Kpi = this.Context.Request.QueryString["kpi"];
            }
        }
    }
}
