/*
 * On first load, the page copies the exids, stids, subid and subname query-string values unchanged
 * into public properties. It performs no parsing or validation. Missing keys, and every postback,
 * leave those properties null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.ChartPages
{
    public class StudentTrackingAnalysisChart : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        public String Exids
        {
            get;
            set;
        }

        public String Stids
        {
            get;
            set;
        }

        public String Subid
        {
            get;
            set;
        }

        public String Subname
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                Exids = Request.QueryString["exids"];
                Stids = Request.QueryString["stids"];
                Subid = Request.QueryString["subid"];
                Subname = Request.QueryString["subname"];
            }
        }
    }
}
