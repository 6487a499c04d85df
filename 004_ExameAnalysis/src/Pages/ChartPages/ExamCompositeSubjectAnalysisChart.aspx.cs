/*
 * On first load, the page copies six query-string values into public string properties. These are
 * the academic-year id, one exam id and name, class ids, and a subject id and name. Nothing is
 * parsed or validated. Absent keys give null, and a postback leaves every property null because
 * nothing repopulates it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.ChartPages
{
    public class ExamCompositeSubjectAnalysisChart : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        public String Ayid
        {
            get;
            set;
        }

        public String Exid
        {
            get;
            set;
        }

        public String Exname
        {
            get;
            set;
        }

        public String Clids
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
                // Unlike the tracking chart, this page takes a single exid plus its display name
                // rather than an exids list.
                Ayid = Request.QueryString["ayid"];
                Exid = Request.QueryString["exid"];
                Exname = Request.QueryString["exname"];
                Clids = Request.QueryString["clids"];
                Subid = Request.QueryString["subid"];
                Subname = Request.QueryString["subname"];
            }
        }
    }
}
