using System;
using System.Web;

namespace ExameAnalysis.Pages.IframePages {
    
    
    /// <summary>
    /// ExportClassCompositeScoreReport 的摘要说明
    /// </summary>
    public class ExportClassCompositeScoreReport : System.Web.UI.Page {
        
        /// <summary>
        /// Head1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// Ayid 的摘要说明
        /// </summary>
        public string Ayid { get; set; }
        
        /// <summary>
        /// Year 的摘要说明
        /// </summary>
        public string Year { get; set; }
        
        /// <summary>
        /// Exname 的摘要说明
        /// </summary>
        public string Exname { get; set; }
        
        /// <summary>
        /// Exid 的摘要说明
        /// </summary>
        public string Exid { get; set; }
        
        /// <summary>
        /// Subname 的摘要说明
        /// </summary>
        public string Subname { get; set; }
        
        /// <summary>
        /// Subid 的摘要说明
        /// </summary>
        public string Subid { get; set; }
        
        /// <summary>
        /// Clid 的摘要说明
        /// </summary>
        public string Clid { get; set; }
        
        /// <summary>
        /// Clname 的摘要说明
        /// </summary>
        public string Clname { get; set; }
        
        /// <summary>
        /// Kpi 的摘要说明
        /// </summary>
        public string Kpi { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e) {
            if (!this.Page.IsPostBack) {
                this.Ayid = HttpUtility.HtmlEncode(this.Context.Request.QueryString["ayid"]);
                this.Year = HttpUtility.HtmlEncode(this.Context.Request.QueryString["year"]);
                this.Exname = HttpUtility.HtmlEncode(this.Context.Request.QueryString["exname"]);
                this.Exid = HttpUtility.HtmlEncode(this.Context.Request.QueryString["exid"]);
                this.Subid = HttpUtility.HtmlEncode(this.Context.Request.QueryString["subid"]);
                this.Subname = HttpUtility.HtmlEncode(this.Context.Request.QueryString["subname"]);
                this.Clid = HttpUtility.HtmlEncode(this.Context.Request.QueryString["clid"]);
                this.Clname = HttpUtility.HtmlEncode(this.Context.Request.QueryString["clname"]);
                this.Kpi = HttpUtility.HtmlEncode(this.Context.Request.QueryString["kpi"]);
            }
        }
    }
}
