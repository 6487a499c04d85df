/*
 * On the first request, puts the exam id list, student id list, subject name and two KPI values
 * for a composite tracking export into public properties. All are read from the query string for
 * the page markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportStudentCompositeTrackingAnalysisReport : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        public string Exids { get; set; }
        public string Stids { get; set; }
        public string Subname { get; set; }
        public string BasicKpi { get; set; }
        public string Kpi { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip these reads, leaving every property null; a missing key also gives
            // null.
            if (!this.Page.IsPostBack)
            {
                this.Exids = HttpContext.Current.Request.QueryString["exids"];
                this.Stids = HttpContext.Current.Request.QueryString["stids"];
                this.Subname = HttpContext.Current.Request.QueryString["subname"];
                this.BasicKpi = HttpContext.Current.Request.QueryString["basickpi"];
                this.Kpi = HttpContext.Current.Request.QueryString["kpi"];
            }
        }
    }
}
