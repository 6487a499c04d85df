/*
 * Builds the grade drop-down for the grade master setup page on first load. The grade list comes
 * from GradeBLL.Generate for the current academic year.
 */
using System;
using System.Collections.Generic;
using BLL;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// SetGradeMaster 的摘要说明
    /// </summary>
    public class SetGradeMaster : BasePage.BasePage
    {

        /// <summary>
        /// 年级选项
        /// </summary>
        public string GrOptions { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The empty-valued first option acts as the "select a grade" prompt.
                this.GrOptions = "<option value=''>---选择年级---</option>";
                IList<GradeInfo> gList = GradeBLL.Instance.Generate(this.Ayinfo.Ayyear);
                foreach (GradeInfo item in gList)
                {
                    // The value is the grade's Year and the text its GradeName; neither is
                    // HTML-encoded here.
                    this.GrOptions = this.GrOptions + "<option value='" + item.Year + "' >" + item.GradeName + "</option>";
                }
            }
        }
    }
}
