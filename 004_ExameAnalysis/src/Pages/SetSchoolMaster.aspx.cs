/*
 * Builds the option list of school-level managers for the current academic year on first load. The
 * list comes from TcBLL.GetCurrentSchoolMasterList.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// SetSchoolMaster 的摘要说明
    /// </summary>
    public class SetSchoolMaster : BasePage.BasePage
    {

        /// <summary>
        /// 校级管理人员选项
        /// </summary>
        public string SchoolMasterOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // Passed by ref, the list may be replaced by the call.
                IList<SchoolMasterInfo> smList = new List<SchoolMasterInfo>();
                // 取得学校管理人员权限
                if (TcBLL.Instance.GetCurrentSchoolMasterList(ref smList, this.Ayinfo.Ayid))
                {
                    // If the call fails or returns no one, SchoolMasterOpts stays null.
                    // Concatenating onto null in C# yields just the new text, so no seed is
                    // needed.
                    foreach (SchoolMasterInfo info in smList)
                    {
                        // The value is the user code, and the text reads "(code)name", all
                        // HTML-encoded.
                        this.SchoolMasterOpts = this.SchoolMasterOpts + "<option value='" + HttpUtility.HtmlEncode(info.UserCode) + "' >(" + HttpUtility.HtmlEncode(info.UserCode) + ")" + HttpUtility.HtmlEncode(info.UserName) + "</option>";
                    }
                }
            }
        }
    }
}
