/*
 * Shows one composite subject of an exam. The query string supplies the exam id, the composite
 * subject name, the full score and an intype filter. From these the page loads the composite
 * subject into Comsubinfo and binds the matching SiInfo rows to Repeater1. GetCompositeSubjects
 * turns a list of SubInfo into a comma-separated, HTML-encoded list of subject names for the
 * markup.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;
using BLL;
using System.Text;

namespace ExameAnalysis.Pages
{
    public partial class CompositesubDetail : BasePage.BasePage
    {
        public string CompositesubName { get; set; }
        public string GradeName { get; set; }

        public string Exid { get; set; }

        public decimal CompositeFullscore { get; set; }

        public int Intype { get; set; }

        public CompositesubInfo Comsubinfo { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                Exid = Request.QueryString["exid"];
                CompositesubName = Request.QueryString["compositesubname"];
                // decimal.Parse here, and Guid.Parse on Exid below, throw on a missing or
                // malformed value. The page therefore needs both compositefullscore and exid in
                // the query string.
                CompositeFullscore = decimal.Parse(Request.QueryString["compositefullscore"]);
                CompositesubInfo compositesub = new CompositesubInfo();
                int errorcode = 0;
                CompositesubBLL.Instance.GetExamsubInfoByComsubname(ref compositesub, Guid.Parse(Exid),this.CompositesubName,out errorcode);
                Comsubinfo = compositesub;

                int intype;
                // A missing or non-numeric intype becomes 0.
                if (int.TryParse(Request.QueryString["intype"], out intype))
                {
                    this.Intype = intype;
                }
                else
                {
                    this.Intype = 0;
                }

                IList<SiInfo> siList = new List<SiInfo>();
                // Rows are selected by exam, composite subject name and intype. If the call
                // returns false, the repeater is left unbound.
                if (SiBLL.Instance.GetList(ref siList, Guid.Parse(this.Exid), this.CompositesubName,this.Intype))
                {
                    this.Repeater1.DataSource = siList;
                    this.Repeater1.DataBind();
                }
                
            }
        }

        /// <summary>
        /// 获得组合科目信息
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public string GetCompositeSubjects(object o)
        {
            try
            {
                // The cast requires a List<SubInfo>. Any other object, or null, throws, and the
                // catch returns an empty string.
                List<SubInfo> subList = (List<SubInfo>)o;
                StringBuilder tempBuilder = new StringBuilder("");
                foreach (var item in subList)
                {
                    tempBuilder.Append(HttpUtility.HtmlEncode(item.Subname) + ",");
                }
                // Drops the trailing comma. E.g. [Math, Physics] builds "Math,Physics," and
                // returns "Math,Physics". An empty list returns "".
                if (subList.Count > 0)
                {
                    tempBuilder.Remove(tempBuilder.Length - 1, 1);
                }
                return tempBuilder.ToString();
            }
            catch (Exception)
            {
                return "";

            }


        }
    }
}
