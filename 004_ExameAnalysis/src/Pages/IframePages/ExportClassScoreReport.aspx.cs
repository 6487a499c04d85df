/*
 * On the first GET, copies nine query-string parameters (ayid, year, exname, exid, subname, subid,
 * clname, clid, kpi) into public string properties for the markup to read. The class derives from
 * Page rather than BasePage, so BasePage's session redirect and cached lookups do not apply here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportClassScoreReport : System.Web.UI.Page
    {
        /// <summary>
        /// 自学年
        /// </summary>
        public string Ayid
        {
            get;
            set;
        }

        /// <summary>
        /// 年级
        /// </summary>
        public string Year
        {
            get;
            set;
        }

        /// <summary>
        /// 考试名称
        /// </summary>
        public string Exname
        {
            get;
            set;
        }
        /// <summary>
        /// 考试ID
        /// </summary>
        public string Exid
        {
            get;
            set;
        }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string Subname
        {
            get;
            set;
        }

        /// <summary>
        /// 科目ID
        /// </summary>
        public string Subid
        {
            get;
            set;
        }

        public string Clname
        {
            get;
            set;
        }

        public string Clid
        {
            get;
            set;
        }

        public string Kpi
        {
            get;
            set;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // On a postback the properties are not refilled and stay null, because auto-properties
            // keep nothing between requests.
            if (!Page.IsPostBack)
            {
                // Values are stored as raw text, neither parsed nor encoded, and are null for any
                // parameter absent from the URL. For example, ?exid=abc leaves Exid as "abc".
                Ayid = this.Context.Request.QueryString["ayid"];
                Year = this.Context.Request.QueryString["year"];
                Exname = this.Context.Request.QueryString["exname"];
                Exid = this.Context.Request.QueryString["exid"];
                Subname = this.Context.Request.QueryString["subname"];
                Subid = this.Context.Request.QueryString["subid"];
                Clname = this.Context.Request.QueryString["clname"];
                Clid = this.Context.Request.QueryString["clid"];
                Kpi = this.Context.Request.QueryString["kpi"];
            }
        }
    }
}
