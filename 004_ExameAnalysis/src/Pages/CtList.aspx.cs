/*
 * On first load, fetches page 1 of CtInfo records into Repeater1, using the base page's PageSize
 * as the page length.
 */
using System;
using System.Collections.Generic;

using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public class CtList : BasePage.BasePage
    {
        protected System.Web.UI.WebControls.Repeater Repeater1;

        public int RecordCount { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                IList<CtInfo> list = new List<CtInfo>();
                int count = 0;
                if (CtBLL.Instance.GetPagedCtList(ref list, 1, this.PageSize, out count))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
                // RecordCount takes the out count even when GetPagedCtList reports failure.
                RecordCount = count;
            }
        }
    }
}
