/*
 * Builds the data for a class-list page, on the first GET only. The class rows are bound to
 * Repeater1, and several HTML option-list strings are exposed as properties for the markup to
 * emit: grades, Ct items, teachers and class types. The grade year comes from the query string or
 * defaults to the current Ayinfo year. That year decides both which grade option is selected and
 * which classes are loaded. Nothing is rebuilt on postback, so the string properties stay unset
 * then.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using ExameAnalysis.BasePage;
using Entity;
using BLL;

namespace ExameAnalysis.Pages
{
    public partial class ClassList : BasePage.BasePage
    {
        public string CtOptions { get; set; }
        public string GrOptions { get; set; }
        public string GradeName { get; set; }
        public int Grade { get; set; }
        public string SimpleGradeName { get; set; }
        public string TcOpt { get; set; }
        public string ClasstypeOptions { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                AccountInfo account = (AccountInfo)Session["AccountInfo"];

                // Without a logged-in account in session the user is sent to the login page;
                // Redirect with a single URL ends the response by default.
                if (account == null)
                    Response.Redirect("/Login.aspx");

                int year;
                // A missing or non-numeric grade falls back to Ayinfo.Ayyear; for example,
                // ?grade=abc with Ayyear 2021 gives year 2021.
                if (!int.TryParse(Request.QueryString["grade"], out year))
                    year = Ayinfo.Ayyear;

                this.Grade = year;

                GrOptions = "<option value=''>---选择年级---</option>";
                // Grades are generated from the current year, not the requested one, so the list
                // stays the same whichever grade is selected.
                IList<GradeInfo> Grades = GradeBLL.Instance.Generate(Ayinfo.Ayyear);
                foreach (GradeInfo gi in Grades)
                {
                    GrOptions += "<option value='" + gi.Year + "' " + (gi.Year == year ? "selected='selected'" : "") + " >" + gi.GradeName + "</option>";
                }

                foreach (GradeInfo gi in Grades)
                {
                    // If several grades share the year, the last match wins; if none match,
                    // GradeName stays null.
                    if (gi.Year == year)
                        GradeName = gi.GradeName;
                }

                {
                    IList<ClassInfo> clList = new List<ClassInfo>();
                    ClBLL.Instance.GetList(ref clList, year, this.Ayinfo.Ayid);
                    this.Repeater1.DataSource = clList;
                    this.Repeater1.DataBind();
                    
                    IList<CtInfo> ctList = new List<CtInfo>();
                    CtBLL.Instance.GetCtList(ref ctList);
                    StringBuilder sb = new StringBuilder("");

                    foreach (CtInfo item in ctList)
                    {
                        sb.AppendFormat("<option value='{0}'>{1}</option>", item.Ctid, HttpUtility.HtmlEncode(item.Ctname));
                    }

                    CtOptions = sb.ToString();
                }

                    IList<TcInfo> tcList = new List<TcInfo>();
                    TcBLL.Instance.GetAllTeacher(ref tcList, "");
                    StringBuilder sbT = new StringBuilder("");
                    foreach (TcInfo itemT in tcList)
                    {
                        sbT.AppendFormat("<option value='{0}'>({1}){2}</option>", itemT.Tcid, HttpUtility.HtmlEncode(itemT.Tccode), HttpUtility.HtmlEncode(itemT.Tcname));
                    }
                    TcOpt = sbT.ToString();

                foreach(string item in this.ClassType)
                {
                    ClasstypeOptions += "<option value='" + item + "'>" + item + "</option>";
                }

            }
        }       

    }
}
