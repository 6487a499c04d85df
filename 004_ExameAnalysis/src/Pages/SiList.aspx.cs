/*
 * On first load, lists SiInfo rows in Repeater1 for the exam and subject given by exid and subid,
 * filtered by intype. It also exposes fullscore as a decimal.
 */
using System;
using BLL;
using Entity;
using System.Collections.Generic;

namespace ExameAnalysis.Pages
{
    public class SiList : BasePage.BasePage
    {
        protected System.Web.UI.WebControls.Repeater Repeater1;

        public string Exid { set; get; }
        public string Subid { set; get; }
        public decimal Fullscore { get; set; }
        public int Intype { set; get; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.Exid = Request.QueryString["exid"];
                this.Subid = Request.QueryString["subid"];
                int intype;
                // A missing or non-numeric intype falls back to 0.
                if (int.TryParse(Request.QueryString["intype"], out intype))
                {
                    this.Intype = intype;
                }
                else
                {
                    Intype = 0;
                }
                decimal fs;
                // An unparsable or absent fullscore leaves Fullscore at its default of 0.
                if (decimal.TryParse(Request.QueryString["fullscore"], out fs))
                {
                    this.Fullscore = fs;
                }

                IList<SiInfo> list = new List<SiInfo>();
                // Guid.Parse throws when exid or subid is missing or malformed; the repeater is
                // bound only if GetList reports success.
                if (SiBLL.Instance.GetList(ref list, Guid.Parse(this.Exid), Guid.Parse(this.Subid), Intype))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
            }
        }
    }
}
