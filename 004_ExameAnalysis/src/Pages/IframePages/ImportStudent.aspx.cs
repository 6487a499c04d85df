/*
 * On the first request, takes the academic year id, year, grade name, class name and class id from
 * the query string into public properties for the student import page markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public class ImportStudent : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        public string Ayid { get; set; }
        public string Year { get; set; }
        public string Grname { get; set; }
        public string Clname { get; set; }
        public string Clid { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks read nothing, so these properties are null on those requests.
            if (!this.Page.IsPostBack)
            {
                this.Ayid = HttpContext.Current.Request.QueryString["ayid"];
                this.Year = HttpContext.Current.Request.QueryString["year"];
                this.Grname = HttpContext.Current.Request.QueryString["grname"];
                this.Clname = HttpContext.Current.Request.QueryString["clname"];
                this.Clid = HttpContext.Current.Request.QueryString["clid"];
            }
        }
    }
}
