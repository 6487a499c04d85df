/*
 * Captures the academic year, exam, subject, class id and KPI parameters for a subject analysis
 * export from the query string on first load. They are exposed as public properties for the page
 * markup to read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportExamSubjectAnalysisReport : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        public string Ayid { get; set; }
        public string Exid { get; set; }
        public string Exname { get; set; }
        public string Subid { get; set; }
        public string Subname { get; set; }
        public string Clids { get; set; }
        public string Clnames { get; set; }
        public string Kpi { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Seven properties are read here, and only when the request is not a postback; each
            // key absent from the URL gives null.
            if (!this.Page.IsPostBack)
            {
                this.Ayid = HttpContext.Current.Request.QueryString["ayid"];
                this.Exid = HttpContext.Current.Request.QueryString["exid"];
                this.Exname = HttpContext.Current.Request.QueryString["exname"];
                this.Subid = HttpContext.Current.Request.QueryString["subid"];
                this.Subname = HttpContext.Current.Request.QueryString["subname"];
                // Clids arrives as one string, and any list format inside it is left to the
                // markup.
                this.Clids = HttpContext.Current.Request.QueryString["clids"];
                this.Kpi = HttpContext.Current.Request.QueryString["kpi"];
            }
        }
    }
}
