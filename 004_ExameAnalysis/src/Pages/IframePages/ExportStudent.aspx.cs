/*
 * On the first GET, copies six query-string parameters (ayid, year, grname, clname, clid, grid)
 * into public string properties for the markup. It derives from Page, so BasePage's session
 * redirect does not run for it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages.IframePages
{
    public partial class ExportStudent : System.Web.UI.Page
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
        /// 入学年份
        /// </summary>
        public string Year
        {
            get;
            set;
        }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string Grname
        {
            get;
            set;
        }

        /// <summary>
        /// 班级名称
        /// </summary>
        public string Clname
        {
            get;
            set;
        }

        /// <summary>
        /// 班级ID
        /// </summary>
        public string Clid
        {
            get;
            set;
        }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string Grid
        {
            get;
            set;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip the copy, so every property is null on a postback request.
            if (!Page.IsPostBack)
            {
                // Stored as raw text; a parameter absent from the URL leaves its property null.
                Ayid = this.Context.Request.QueryString["ayid"];
                Year = this.Context.Request.QueryString["year"];
                Grname = this.Context.Request.QueryString["grname"];
                Clname = this.Context.Request.QueryString["clname"];
                Clid = this.Context.Request.QueryString["clid"];
                Grid = this.Context.Request.QueryString["grid"];
            }
        }
    }
}
