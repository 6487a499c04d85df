/*
 * On first load, exposes the academic year's number and HTML-encoded name from the base page, plus
 * the clname, clid and grname query values as given, for the report markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportAcademicYearScoreReport : BasePage.BasePage
    {
        public int Ayyear { get; set; }
        public string Ayname { get; set; }
        public string Clname { get; set; }
        public string Clid { get; set; }
        public string Grname { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.Ayyear = this.Ayinfo.Ayyear;
                // Only Ayname is encoded here; the three query values are null when absent.
                this.Ayname = HttpUtility.HtmlEncode(this.Ayinfo.Ayname);
                this.Clname = this.Context.Request.QueryString["clname"];
                this.Clid = this.Context.Request.QueryString["clid"];
                this.Grname = this.Context.Request.QueryString["grname"];
            }
        }
    }
}
