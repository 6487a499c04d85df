/*
 * On first load, moves the composite score export settings from the query string into public
 * properties for the page markup. These are the academic year, year, exam name and id, subject and
 * class id lists, and three KPI values.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportComplexScoreReport : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        public string Ayid { get; set; }
        public string Year { get; set; }
        public string Exname { get; set; }
        public string Exid { get; set; }
        public string Subids { get; set; }
        public string Clids { get; set; }
        public string Kpi { get; set; }
        public string BasicKpi { get; set; }
        public string CompositeKpi { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Nothing is read on a postback, so all nine properties stay null then; an absent
            // query key likewise leaves its property null.
            if (!this.Page.IsPostBack)
            {
                this.Ayid = HttpContext.Current.Request.QueryString["ayid"];
                this.Year = HttpContext.Current.Request.QueryString["year"];
                this.Exname = HttpContext.Current.Request.QueryString["exname"];
                this.Exid = HttpContext.Current.Request.QueryString["exid"];
                // Subids and Clids are kept as the raw query text; no splitting or validation
                // happens here.
                this.Subids = HttpContext.Current.Request.QueryString["subids"];
                this.Clids = HttpContext.Current.Request.QueryString["clids"];
                this.Kpi = HttpContext.Current.Request.QueryString["kpi"];
                this.BasicKpi = HttpContext.Current.Request.QueryString["basickpi"];
                this.CompositeKpi = HttpContext.Current.Request.QueryString["compositekpi"];
            }
        }
    }
}
