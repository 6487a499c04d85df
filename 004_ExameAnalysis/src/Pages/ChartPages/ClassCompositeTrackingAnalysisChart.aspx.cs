/*
 * Copies the ayid, exids, clids, subid and subname query-string values into same-named public
 * string properties, raw and unparsed, on the first request only.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ExameAnalysis.Pages.ChartPages
{
    public class ClassCompositeTrackingAnalysisChart : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;

        public string Ayid { set; get; }
        public string Exids { set; get; }
        public string Clids { set; get; }
        public string Subid { set; get; }
        public string Subname { set; get; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // ASP.NET creates a new page instance for each request, so on a postback these
            // properties stay null.
            if (!this.Page.IsPostBack)
            {
                this.Ayid = Request.QueryString["ayid"];
                this.Exids = Request.QueryString["exids"];
                this.Clids = Request.QueryString["clids"];
                this.Subid = Request.QueryString["subid"];
                this.Subname = Request.QueryString["subname"];
            }
        }
    }
}
