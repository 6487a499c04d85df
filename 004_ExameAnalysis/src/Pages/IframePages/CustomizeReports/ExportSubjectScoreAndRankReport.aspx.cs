/*
 * Captures the filters for a subject score and rank export from the query string. On the first,
 * non-postback load it copies exids, stids, subid, subname, basickpi and kpi into public string
 * properties without parsing or checking them, and absent keys leave them null. Unlike the student
 * export page, it derives from System.Web.UI.Page rather than BasePage.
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

namespace ExameAnalysis.Pages.IframePages.CustomizeReports
{
    public class ExportSubjectScoreAndRankReport : System.Web.UI.Page
    {
        protected HtmlHead Head1;

        public string Exids
        {
            get;
            set;
        }
        public string Stids
        {
            get;
            set;
        }
        public string Subid
        {
            get;
            set;
        }
        public string Subname
        {
            get;
            set;
        }
        public string BasicKpi
        {
            get;
            set;
        }
        public string Kpi
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // On a postback nothing is assigned, so the properties stay null because each request
            // gets a new page instance.
            if (!Page.IsPostBack)
            {
                Exids = Context.Request.QueryString["exids"];
                Stids = Context.Request.QueryString["stids"];
                Subid = Context.Request.QueryString["subid"];
                Subname = Context.Request.QueryString["subname"];
                BasicKpi = Context.Request.QueryString["basickpi"];
                Kpi = Context.Request.QueryString["kpi"];
            }
        }
    }
}
