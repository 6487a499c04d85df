/*
 * On first load, fetches page 1 of the notices, sized by BasePage.PageSize, binds them to
 * Repeater1 and stores the count from the call in RecordCount.
 */
using BLL;
using Entity;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages
{
    public class NoticeAdd : BasePage.BasePage
    {
        protected Repeater Repeater1;

        /// <summary>
        /// Stays 0 on postbacks, since it is set only inside the first-load block.
        /// </summary>
        public int RecordCount { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                IList<NoticeInfo> noticeList = new List<NoticeInfo>();

                int totalCount = 0;
                // noticeList is passed by ref to be filled, and totalCount comes back through out.
                NoticeBLL.Instance.GetPagedNoticeList(ref noticeList, 1, this.PageSize, out totalCount);
                RecordCount = totalCount;
                this.Repeater1.DataSource = noticeList;
                this.Repeater1.DataBind();
            }
        }
    }
}
