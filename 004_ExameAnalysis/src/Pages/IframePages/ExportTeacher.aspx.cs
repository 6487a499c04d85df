/*
 * On first load, copies the edulevel query-string value into EduLevel as a raw string, which stays
 * null on postbacks or when the key is absent.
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
    public class ExportTeacher : System.Web.UI.Page
    {
        protected HtmlHead Head1;

        public string EduLevel
        {
            get;
            set;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                EduLevel = Context.Request.QueryString["edulevel"];
            }
        }
    }
}
