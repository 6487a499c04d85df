/*
 * On first load, redirects a visitor with no account in session to the login page. It then binds
 * the first page of academic years to Repeater1 and builds an HTML option list of the years
 * returned by GetNotCurrentAyList. RecordCount and ReferenceOpts are public so the page markup can
 * read them after Page_Load.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// AyList 的摘要说明
    /// </summary>
    public class AyList1 : BasePage.BasePage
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
        /// 记录数量
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// 参考学年选项
        /// </summary>
        public string ReferenceOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if ((AccountInfo)Session["AccountInfo"] == null)
                {
                    this.Response.Redirect("/Login.aspx");
                }
                IList<AyInfo> ayList = new List<AyInfo>();
                int recordCount;
                // Page index 1 with the base page's PageSize asks for the first page only.
                // recordCount is an out value, so it is assigned even when the call returns false
                // and the repeater stays unbound.
                if (AyBLL.Instance.GetPagedAyList(ref ayList, 1, this.PageSize, out recordCount))
                {
                    this.Repeater1.DataSource = ayList;
                    this.Repeater1.DataBind();
                }
                this.RecordCount = recordCount;
                // 绑定学年，取得学年信息
                IList<AyInfo> ayinfos = new List<AyInfo>();
                if (AyBLL.Instance.GetNotCurrentAyList(ref ayinfos))
                {
                    foreach (AyInfo info in ayinfos)
                    {
                        // ReferenceOpts starts as null, and concatenating null with a string gives
                        // just the string, so the first option needs no seed. Name and term are
                        // HTML-encoded and joined with no separator.
                        this.ReferenceOpts = this.ReferenceOpts + "<option value='" + info.Ayid + "'>" + HttpUtility.HtmlEncode(info.Ayname) + HttpUtility.HtmlEncode(info.Ayterm) + "</option>";
                    }
                }
            }
        }
    }
}
