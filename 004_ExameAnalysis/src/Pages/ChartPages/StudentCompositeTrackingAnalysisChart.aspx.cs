using System;
using System.Web;

namespace ExameAnalysis.Pages.ChartPages {
    
    
    /// <summary>
    /// StudentCompositeTrackingAnalysisChart 的摘要说明
    /// </summary>
    public class StudentCompositeTrackingAnalysisChart : System.Web.UI.Page {
        
        /// <summary>
        /// Head1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Exids 的摘要说明
        /// </summary>
        public string Exids { get; set; }
        
        /// <summary>
        /// Stids 的摘要说明
        /// </summary>
        public string Stids { get; set; }
        
        /// <summary>
        /// Subname 的摘要说明
        /// </summary>
        public string Subname { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e) {
            if (!this.Page.IsPostBack) {
                this.Exids = HttpUtility.HtmlEncode(this.Request.QueryString["exids"]);
                this.Stids = HttpUtility.HtmlEncode(this.Request.QueryString["stids"]);
                this.Subname = HttpUtility.HtmlEncode(this.Request.QueryString["subname"]);
            }
        }
    }
}
