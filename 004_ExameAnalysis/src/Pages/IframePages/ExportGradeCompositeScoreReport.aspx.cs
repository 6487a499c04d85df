/*
 * Copies nine query-string values (ayid, year, exname, exid, subid, subname, clid, clname, kpi)
 * into the same-named public properties. Each holds the raw string, or null when its key is
 * absent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportGradeCompositeScoreReport : System.Web.UI.Page
    {
        public string Ayid { get; set; }
        public string Year { get; set; }
        public string Exname { get; set; }
        public string Exid { get; set; }
        public string Subname { get; set; }
        public string Subid { get; set; }
        public string Clid { get; set; }
        public string Clname { get; set; }
        public string Kpi { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip the copy, and since these properties are not kept between requests
            // they are null on a postback.
            if (!Page.IsPostBack)
            {
                Ayid = Context.Request.QueryString["ayid"];
                Year = Context.Request.QueryString["year"];
                Exname = Context.Request.QueryString["exname"];
                Exid = Context.Request.QueryString["exid"];
                Subid = Context.Request.QueryString["subid"];
                Subname = Context.Request.QueryString["subname"];
                Clid = Context.Request.QueryString["clid"];
                Clname = Context.Request.QueryString["clname"];
                Kpi = Context.Request.QueryString["kpi"];
            }
        }
    }
}
