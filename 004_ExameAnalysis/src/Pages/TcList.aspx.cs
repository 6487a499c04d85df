/*
 * On first load, loads page 1 of TcInfo records into Repeater1, PageSize long, and records the
 * total count.
 */
using System;
using System.Collections.Generic;

using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public class TcList : BasePage.BasePage
    {
        protected System.Web.UI.WebControls.Repeater Repeater1;

        public int RecordCount { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                IList<TcInfo> list = new List<TcInfo>();
                int count = 0;
                // Empty tccode, tcname and edulevel strings are passed to GetPagedTeacher along
                // with the first page index.
                string tccode = "";
                string tcname = "";
                string edulevel = "";
                if (TcBLL.Instance.GetPagedTeacher(ref list, 1, PageSize, out count, tccode, tcname, edulevel))
                {
                    Repeater1.DataSource = list;
                    Repeater1.DataBind();
                }
                // RecordCount is set from count even when GetPagedTeacher returns false.
                RecordCount = count;
            }
        }
    }
}
