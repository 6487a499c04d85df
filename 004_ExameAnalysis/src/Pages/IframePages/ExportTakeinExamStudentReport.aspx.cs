/*
 * On first load, reads target and clid from the query string and fills Examinfo with the exam
 * identified by exid, loaded through ExamBLL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.IframePages
{
    public class ExportTakeinExamStudentReport : System.Web.UI.Page
    {
        protected HtmlHead Head1;

        public ExamInfo Examinfo { get; set; }
        public string Clid { get; set; }
        public string Target { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.Target = this.Context.Request.QueryString["target"];
                string exid = this.Context.Request.QueryString["exid"];
                this.Clid = this.Context.Request.QueryString["clid"];
                ExamInfo info = new ExamInfo();
                // Guid.Parse throws when exid is absent or malformed. Examinfo receives info in
                // whatever state the ref call leaves it, starting from a new, empty ExamInfo.
                ExamBLL.Instance.GetExamById(Guid.Parse(exid), ref info);
                this.Examinfo = info;
            }
        }
    }
}
