/*
 * On the first load, copies the export filters refexid, curexid, stids, subid, subname,
 * analysisdim and threshold from the query string into public string properties. Values are kept
 * as raw strings, so Threshold is not parsed as a number here. The page derives from BasePage.
 */
using System; 
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Entity;
using BLL;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportStudentRankAndPercentileChangeAnalysisReport : BasePage.BasePage
    {
        protected HtmlHead Head1;

        public string RefExid
        { get; set; }
        public string CurExid
        { get; set; }
        public string Subid
        { get; set; }
        public string Subname
        { get; set; }
        public string AnalysisDim
        { get; set; }
        public string Threshold
        { get; set; }
        public string Stids
        { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip this block, leaving every property null on that request's new page
            // instance.
            if (!Page.IsPostBack)
            {
                RefExid = Context.Request.QueryString["refexid"];
                CurExid = Context.Request.QueryString["curexid"];
                Stids = Context.Request.QueryString["stids"];
                Subid = Context.Request.QueryString["subid"];
                Subname = Context.Request.QueryString["subname"];
                AnalysisDim = Context.Request.QueryString["analysisdim"];
                Threshold = Context.Request.QueryString["threshold"];
            }
        }
    }
}
