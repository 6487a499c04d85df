using System;
using System.Collections.Generic;
using BLL;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// NoticeList 的摘要说明
    /// </summary>
    public class NoticeList : BasePage.BasePage
    {

        /// <summary>
        /// Repeater1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
        
        /// <summary>
        /// RecordCount 的摘要说明
        /// </summary>
        public int RecordCount { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                IList<NoticeInfo> holderModelList = new List<NoticeInfo>();
                int recordCount = 0;
                NoticeBLL.Instance.GetPagedNoticeList(ref holderModelList, 1, this.PageSize, out recordCount);
                this.RecordCount = recordCount;
                this.Repeater1.DataSource = holderModelList;
                this.Repeater1.DataBind();
            }
        }
    }
}
