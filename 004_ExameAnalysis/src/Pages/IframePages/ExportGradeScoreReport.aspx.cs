/*
 * Derives directly from System.Web.UI.Page. On first load it copies eight query values (ayid,
 * year, exname, exid, subname, subid, clid, kpi) into string properties without parsing or
 * encoding them. An absent parameter leaves its property null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportGradeScoreReport : System.Web.UI.Page
    {
        public string Ayid { get; set; }
        public string Year { get; set; }
        public string Exname { get; set; }
        public string Exid { get; set; }
        public string Subname { get; set; }
        public string Subid { get; set; }
        public string Clid { get; set; }
        public string Kpi { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Values are read only on the first request; a postback builds a new page instance
                // whose properties stay null.
                this.Ayid = this.Context.Request.QueryString["ayid"];
                this.Year = this.Context.Request.QueryString["year"];
                this.Exname = this.Context.Request.QueryString["exname"];
                this.Exid = this.Context.Request.QueryString["exid"];
                this.Subname = this.Context.Request.QueryString["subname"];
                this.Subid = this.Context.Request.QueryString["subid"];
                this.Clid = this.Context.Request.QueryString["clid"];
                this.Kpi = this.Context.Request.QueryString["kpi"];
            }
        }
    }
}
