/*
 * Copies the academic year id and name, term, class name and id, and grade name from the query
 * string into public properties on the first request, so the academic-term score export markup can
 * read them while rendering. Unlike the other export pages here, it derives from
 * BasePage.BasePage.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportAcademicTermScoreReport : BasePage.BasePage
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        public string Ayid { get; set; }
        public string Ayname { get; set; }
        public string Term { get; set; }
        public string Clname { get; set; }
        public string Clid { get; set; }
        public string Grname { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only a first request fills these. A postback gets a new page instance whose
            // properties stay null, and any key missing from the URL also yields null.
            if (!this.Page.IsPostBack)
            {
                this.Ayid = HttpContext.Current.Request.QueryString["ayid"];
                this.Ayname = HttpContext.Current.Request.QueryString["ayname"];
                this.Term = HttpContext.Current.Request.QueryString["term"];
                this.Clname = HttpContext.Current.Request.QueryString["clname"];
                this.Clid = HttpContext.Current.Request.QueryString["clid"];
                this.Grname = HttpContext.Current.Request.QueryString["grname"];
            }
        }
    }
}
