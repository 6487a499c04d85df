/*
 * Passes eight query-string values (ayid, year, exname, exid, subname, subid, clname, clid) into
 * public string properties on the first request. They stay unparsed, so each property is the raw
 * text, or null when its parameter is absent. The class does no score handling itself and only
 * holds these values. On postback a fresh page instance leaves all of them null.
 */
using System;

namespace ExameAnalysis.Pages.IframePages
{
    public class ImportScore : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        public string Ayid { set; get; }
        public string Year { set; get; }
        public string Exname { set; get; }
        public string Exid { set; get; }
        public string Subname { set; get; }
        public string Subid { set; get; }
        public string Clname { set; get; }
        public string Clid { set; get; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.Ayid = this.Context.Request.QueryString["ayid"];
                this.Year = this.Context.Request.QueryString["year"];
                this.Exname = this.Context.Request.QueryString["exname"];
                this.Exid = this.Context.Request.QueryString["exid"];
                this.Subname = this.Context.Request.QueryString["subname"];
                this.Subid = this.Context.Request.QueryString["subid"];
                this.Clname = this.Context.Request.QueryString["clname"];
                this.Clid = this.Context.Request.QueryString["clid"];
            }
        }
    }
}
