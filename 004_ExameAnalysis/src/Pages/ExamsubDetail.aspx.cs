/*
 * Shows one exam subject, identified by the exid and subid query values. Questions are bound to
 * Repeater2, SiInfo rows to Repeater1, and the subject record goes to Examsubinfo. All values are
 * read on the first request only.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class ExamsubDetail : BasePage.BasePage
    {
        public string Subname { get; set; }
        public string GradeName { get; set; }
        
        public string Exid { get; set; }
        public decimal Fullscore { get; set; }
        public int Intype { get; set; }
        public string Subid { get; set; }
        public ExamsubInfo Examsubinfo { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Exid = Request.QueryString["exid"];
                Subid = Request.QueryString["subid"];
                // decimal.Parse throws on a missing or non-numeric fullscore, so that parameter is
                // required; the TryParse below assigns the same value again.
                Fullscore = decimal.Parse(Request.QueryString["fullscore"]);
                Subname = Request.QueryString["subname"];
                // BindQuestion uses TryParse and simply leaves Repeater2 unbound on bad ids,
                // whereas the Guid.Parse calls that follow throw.
                BindQuestion(Exid, Subid);

                int errorcode;
                ExamsubInfo examsubinfo = new ExamsubInfo();
                ExamsubBLL.Instance.GetExamsubInfoByEsid(ref examsubinfo, Guid.Parse(Exid), Guid.Parse(Subid), out errorcode);
                Examsubinfo = examsubinfo;

                int intype;
                // A missing or non-integer intype falls back to 0. Intype must be set here, before
                // the SiBLL call that receives it.
                if (int.TryParse(Request.QueryString["intype"], out intype))
                {
                    this.Intype = intype;
                }
                else
                {
                    this.Intype = 0;
                }
                decimal fullscore;
                if (decimal.TryParse(Request.QueryString["fullscore"], out fullscore))
                {
                    this.Fullscore = fullscore;
                }

                IList<SiInfo> list = new List<SiInfo>();
                // Repeater1 is bound only when the lookup returns true.
                if (SiBLL.Instance.GetList(ref list, Guid.Parse(Exid), Guid.Parse(Subid),Intype))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
            }
        }

        private void BindQuestion(string ex, string sub)
        {
            Guid exid;
            Guid subid;
            if (Guid.TryParse(ex, out exid) && Guid.TryParse(sub, out subid))
            {
                IList<QuesInfo> list = new List<QuesInfo>();
                if (QuesBLL.Instance.GetList(ref list, exid, subid))
                {
                    this.Repeater2.DataSource = list;
                    this.Repeater2.DataBind();
                }
            }
        }
    }
}
