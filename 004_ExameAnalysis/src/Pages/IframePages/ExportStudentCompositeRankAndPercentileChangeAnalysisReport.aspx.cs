/*
 * Captures the refexid, curexid, stids, subname, analysisdim and threshold query values into
 * public string properties on the first request only. Nothing is parsed or validated here, so each
 * property holds the raw text, or null when its parameter is absent. On postback a fresh page
 * instance leaves all of them null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportStudentCompositeRankAndPercentileChangeAnalysisReport : System.Web.UI.Page
    {
        protected HtmlHead Head1;

        public string RefExid { set; get; }
        public string CurExid { set; get; }
        public string Subname { set; get; }
        public string AnalysisDim { set; get; }
        public string Threshold { set; get; }
        public string Stids { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.RefExid = this.Context.Request.QueryString["refexid"];
                this.CurExid = this.Context.Request.QueryString["curexid"];
                this.Stids = this.Context.Request.QueryString["stids"];
                this.Subname = this.Context.Request.QueryString["subname"];
                this.AnalysisDim = this.Context.Request.QueryString["analysisdim"];
                this.Threshold = this.Context.Request.QueryString["threshold"];
            }
        }
    }
}
