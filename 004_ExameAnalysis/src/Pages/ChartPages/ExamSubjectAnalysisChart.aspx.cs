using System;
using System.Web;

namespace ExameAnalysis.Pages.ChartPages {
    
    
    /// <summary>
    /// ExamSubjectAnalysisChart 的摘要说明
    /// </summary>
    public class ExamSubjectAnalysisChart : System.Web.UI.Page {
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Ayid 的摘要说明
        /// </summary>
        public string Ayid { get; set; }
        
        /// <summary>
        /// Exid 的摘要说明
        /// </summary>
        public string Exid { get; set; }
        
        /// <summary>
        /// Exname 的摘要说明
        /// </summary>
        public string Exname { get; set; }
        
        /// <summary>
        /// Clids 的摘要说明
        /// </summary>
        public string Clids { get; set; }

        /// <summary>
        /// Subid 的摘要说明
        /// </summary>
        public string Subid { get; set; }
        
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
                this.Ayid = HttpUtility.HtmlEncode(this.Request.QueryString["ayid"]);
                this.Exid = HttpUtility.HtmlEncode(this.Request.QueryString["exid"]);
                this.Exname = HttpUtility.HtmlEncode(this.Request.QueryString["exname"]);
                this.Clids = HttpUtility.HtmlEncode(this.Request.QueryString["clids"]);
                this.Subid = HttpUtility.HtmlEncode(this.Request.QueryString["subid"]);
                this.Subname = HttpUtility.HtmlEncode(this.Request.QueryString["subname"]);
            }
        }
    }
}
