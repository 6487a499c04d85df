/*
 * Shows the Compositesub entries defined for one exam and offers a checkbox for each SubInfo of
 * that exam. On first load it reads egrade, exname and exid from the query string. It binds the
 * composite list to Repeater1 only when the lookup succeeds, then renders the checkboxes into
 * Chkboxes. GetCompositeSubjects turns a bound row's SubInfo list into display text.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using BLL;
using Entity;
using System.Text;

namespace ExameAnalysis.Pages
{
    public class CompositesubList : BasePage.BasePage
    {
        protected Repeater Repeater1;

        public string Chkboxes { set; get; }
        public Guid Exid { set; get; }
        public string Exname { set; get; }
        public string Grade { set; get; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Grade = Request.QueryString["egrade"];
                Exname = Request.QueryString["exname"];
                // Guid.Parse throws if exid is missing or malformed, so the page fails before any
                // lookup runs with a bad id.
                Guid exid = Guid.Parse(this.Context.Request.QueryString["exid"]);
                this.Exid = exid;
                IList<CompositesubInfo> list = new List<CompositesubInfo>();
                int errorcode = 0;
                if (CompositesubBLL.Instance.GetCompositesubByExid(ref list, exid, out errorcode))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
                IList<SubInfo> subList = new List<SubInfo>();
                SubBLL.Instance.GetSubByExid(ref subList, exid, false);
                StringBuilder sb = new StringBuilder("");
                foreach (var item in subList)
                {
                    // Each checkbox value packs Subid, Fullscore and the HTML-encoded Subname,
                    // separated by pipes, e.g. 'id|100|name'; the encoded name is also the label
                    // text.
                    sb.AppendFormat("<label><input type='checkbox' name='subject' value='{0}|{1}|{2}' />{2}</label>", item.Subid, item.Fullscore, System.Web.HttpUtility.HtmlEncode(item.Subname));
                }
                this.Chkboxes = sb.ToString();
            }
        }

        /// <summary>
        /// Casts the bound object to List&lt;SubInfo&gt;, joins the encoded names with commas and
        /// removes the trailing comma, so names A and B give "A,B". An empty list gives an empty
        /// string. Any exception, such as a failed cast or a null list, also yields an empty
        /// string.
        /// </summary>
        public string GetCompositeSubjects(object o)
        {
            try
            {
                List<SubInfo> sublist = (List<SubInfo>)o;
                StringBuilder sb = new StringBuilder("");
                foreach (var item in sublist)
                {
                    sb.Append(System.Web.HttpUtility.HtmlEncode(item.Subname) + ",");
                }
                if (sublist.Count > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
