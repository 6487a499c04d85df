/*
 * Renders the student list page for one grade on the first request. The grade comes from the
 * 'grade' query key, or falls back to the base page's Ayinfo.Ayyear. It drives the selected grade
 * option, the shown grade name, the first page of students bound to Repeater1 with the total in
 * RecordCount, and the class options for that grade and academic year.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BLL;
using Entity;
using System.Text;

namespace ExameAnalysis.Pages
{
    public class StuList : BasePage.BasePage
    {
        protected Repeater Repeater1;

        public int RecordCount { get; set; }
        public string ClassOpt { get; set; }
        public string GradeName { get; set; }
        public int Grade { get; set; }

        public string GrOptions { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            int gr;  //当前年级
            if (!this.Page.IsPostBack)
            {
                // A missing or non-numeric value fails TryParse; for example, ?grade=abc falls
                // back to Ayyear.
                if (!int.TryParse(Request.QueryString["grade"], out gr))
                {
                    gr = Ayinfo.Ayyear;  //.年级
                }
                Grade = gr;
                GrOptions = "<option value=''>---选择年级---</option>";
                IList<GradeInfo> grlist = GradeBLL.Instance.Generate(Ayinfo.Ayyear);
                foreach (GradeInfo g in grlist)
                {
                    // Grades are identified by year, so g.Year serves as both the option value and
                    // the key that marks the current grade selected.
                    GrOptions += "<option value='" + g.Year + "' " + (g.Year == gr ? "selected='selected'" : "") + " >" + g.GradeName + "</option>";
                }
                foreach (GradeInfo g in grlist)
                {
                    // If no generated grade matches, GradeName stays null; if several match, the
                    // last one wins.
                    if (g.Year == gr)
                    {
                        GradeName = g.GradeName;
                    }
                }
                IList<StuInfo> stulist = new List<StuInfo>();
                string stcode = "";
                string stname = "";
                string clid = "";
                int cot;
                // Requests page 1 with the base page's PageSize and empty student code, name and
                // class filters.
                if (BLL.StuBLL.Instance.GetPagedStudent(ref stulist, 1, PageSize, out cot, stcode, stname, gr, clid))
                {
                    Repeater1.DataSource = stulist;
                    Repeater1.DataBind();
                }
                // cot is an out value, so RecordCount is set even when the lookup returns false
                // and the repeater stays unbound.
                RecordCount = cot;

                //班级加载
                IList<ClassInfo> clist = new List<ClassInfo>();
                //班级
                if (BLL.ClBLL.Instance.GetList(ref clist, gr, Ayinfo.Ayid))
                {
                    StringBuilder htmlopt = new StringBuilder("");
                    foreach (ClassInfo cl in clist)
                    {
                        // Each option's value is the class id, and its text joins the HTML-encoded
                        // class name, major and Ctinfo.Ctname.
                        htmlopt.AppendFormat("<option value='{0}'>{1}({2}|{3})</option>",
                                                         cl.Clid, HttpUtility.HtmlEncode(cl.Clname), HttpUtility.HtmlEncode(cl.Major), HttpUtility.HtmlEncode(cl.Ctinfo.Ctname));
                    }
                    ClassOpt = htmlopt.ToString();
                }

            }
        }
    }
}
