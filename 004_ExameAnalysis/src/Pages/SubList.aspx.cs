/*
 * On first load, shows page 1 of SubInfo records in Repeater1, PageSize rows long, and stores the
 * total count.
 */
using System;
using System.Collections.Generic;

using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public class SubList : BasePage.BasePage
    {
        protected System.Web.UI.WebControls.Repeater Repeater1;

        public int RecordCount { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                IList<SubInfo> list = new List<SubInfo>();
                int count = 0;
                if (SubBLL.Instance.GetPagedList(ref list, 1, this.PageSize, out count))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
                // The out count is stored whether or not GetPagedList succeeds.
                RecordCount = count;
            }
        }
    }
}
