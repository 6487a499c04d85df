/*
 * Prepares the class-subject-teacher assignment page. When the query string carries valid ayid and
 * clid Guids, it binds that class's CstInfo rows to Repeater1. On every initial request it also
 * builds option lists of all subjects (SubOpt) and all teachers (TcOpt). Ayname holds the
 * HTML-encoded academic year name. Clname and Grname are copied from the query string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;
using System.Text;

namespace ExameAnalysis.Pages
{
    public partial class CstList : BasePage.BasePage
    {
        public string Ayid { get; set; }
        public string Clid { get; set; }
        public string SubOpt { get; set; }

        public string TcOpt { get; set; }

        public string Clname { get; set; }

        public string Ayname { get; set; }




        public string Grname { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Ayname = HttpUtility.HtmlEncode(this.Ayinfo.Ayname);

                Clname = Request.QueryString["clname"];
                Grname = Request.QueryString["grname"];
                Guid ayid;
                Guid clid;

                // Both ids must parse as Guids. Otherwise the repeater stays unbound and Ayid/Clid
                // stay null, but the dropdowns below are still built.
                if (Guid.TryParse(Request.QueryString["ayid"], out ayid) && Guid.TryParse(Request.QueryString["clid"], out clid))
                {
                    // The ids are kept as strings for the markup to embed.
                    this.Ayid = Convert.ToString(ayid);
                    this.Clid = Convert.ToString(clid);

                    IList<CstInfo> clstList = new List<CstInfo>();
                    BLL.CstBLL.Instance.GetAllList(ref clstList, ayid, clid);
                    this.Repeater1.DataSource = clstList;
                    this.Repeater1.DataBind();

                }
                IList<SubInfo> subList = new List<SubInfo>();
                int count = 0;
                BLL.SubBLL.Instance.GetAllList(ref subList, out count);
                var tempBuilder = new StringBuilder("");
                foreach (var sub in subList)
                {
                    // Each subject option's value is the Subid and its text is the encoded subject
                    // name.
                    tempBuilder.AppendFormat("<option value='{0}'>{1}</option>", sub.Subid, HttpUtility.HtmlEncode(sub.Subname));
                }
                this.SubOpt = tempBuilder.ToString();

                IList<TcInfo> tcList = new List<TcInfo>();
                BLL.TcBLL.Instance.GetAllTeacher(ref tcList, "");
                tempBuilder = new StringBuilder("");
                foreach (var tc in tcList)
                {
                    // Teacher option text reads (code)name, both encoded. The value is the Tcid.
                    tempBuilder.AppendFormat("<option value='{0}'>({1}){2}</option>", tc.Tcid, HttpUtility.HtmlEncode(tc.Tccode), HttpUtility.HtmlEncode(tc.Tcname));
                }
                this.TcOpt = tempBuilder.ToString();

            }
        }
    }
}
