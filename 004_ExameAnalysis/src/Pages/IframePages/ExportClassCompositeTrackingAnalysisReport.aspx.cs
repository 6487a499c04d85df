/*
 * On the first request, reads the report's parameters from the query string, HTML-encodes each one
 * and stores it in a public property that the page can read. The parameters are academic year,
 * exam ids, class ids, subject name and the two KPI settings.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportClassCompositeTrackingAnalysisReport : System.Web.UI.Page
    {
        #region  属性定义

        /// <summary>
        /// 学年ID
        /// </summary>
        public string Ayid { set; get; }

        /// <summary>
        /// 考试IDS
        /// </summary>
        public string Exids { set; get; }


        /// <summary>
        /// 班级IDS
        /// </summary>
        public string Clids { set; get; }

        /// <summary>
        /// 科目ID
        /// </summary>
        public string Subid { set; get; }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string Subname { set; get; }

        /// <summary>
        /// 基本指标
        /// </summary>
        public string BasicKpi { set; get; }

        /// <summary>
        /// 参考指标
        /// </summary>
        public string Kpi { set; get; }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Auto-properties are not kept in view state, so on a postback these values fall back
            // to null.
            if (!Page.IsPostBack)
            {
                #region URL参数解析
                 // HtmlEncode returns null for a missing key and escapes characters such as < and
                 // &, so each value can go straight into HTML markup.
                 Ayid = HttpUtility.HtmlEncode(Request.QueryString["ayid"]);
                 Exids = HttpUtility.HtmlEncode(Request.QueryString["exids"]);
                 Clids = HttpUtility.HtmlEncode(Request.QueryString["clids"]);
                 Subname = HttpUtility.HtmlEncode(Request.QueryString["subname"]);
                 BasicKpi = HttpUtility.HtmlEncode(Request.QueryString["basickpi"]);
                 Kpi = HttpUtility.HtmlEncode(Request.QueryString["kpi"]);
                #endregion

            }
        }
    }
}
