/*
 * Builds the first view of the student-account list for one grade. The grade comes from the query
 * string, or falls back to the current academic year. That grade selects the entry in the grade
 * dropdown and the displayed GradeName, filters the first page of accounts bound to Repeater1, and
 * picks the classes listed in ClassOpt. The markup reads the public properties. They are filled
 * only on the initial request, so on postback they keep their default values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class AssignStudentAccount : BasePage.BasePage
    {
        public string ClassOpt { get; set; }

        public int RecordCount { get; set; }

        public string GrOptions { get; set; }

        public string GradeName { get; set; }

        public int Grade { get; set; }


        protected void Page_Load(object sender, EventArgs e)
        {
            
            int grade;

            if (!this.Page.IsPostBack)
            {
                // With no logged-in account the page redirects to login. Response.Redirect ends
                // the response by default, so the steps below do not run.
                if (!IsPostBack && (AccountInfo)Session["AccountInfo"] == null)
                {
                    Response.Redirect("/Login.aspx");
                }
                // A missing or non-numeric grade, e.g. ?grade=abc, falls back to Ayinfo.Ayyear.
                if (!int.TryParse(Request.QueryString["grade"], out grade))
                {
                    grade = this.Ayinfo.Ayyear;
                }
                this.Grade = grade;
                GrOptions = "<option value=''>---选择年级---</option>";
                IList<GradeInfo> gradeList = BLL.GradeBLL.Instance.Generate(this.Ayinfo.Ayyear);
                foreach (var gd in gradeList)
                {
                    // The option whose Year equals the chosen grade is marked selected, so the
                    // dropdown shows the grade being listed.
                    GrOptions = GrOptions + "<option value='" + gd.Year + "' " + (gd.Year == grade ? "selected='selected'" : "") + " >" + gd.GradeName + "</option>";

                }

                foreach (var gd in gradeList)
                {
                    // If no grade matches, GradeName stays null. If two entries share a year, the
                    // last one wins.
                    if (gd.Year == grade)
                    {
                        this.GradeName = gd.GradeName;
                    }
                }

                IList<AccountInfo> list = new List<AccountInfo>();
                string stcode = "";
                string stname = "";
                string clid = "";
                int count = 0;
                // Loads page 1 of PageSize rows with all lock and assign states. count is an out
                // value and sets RecordCount for the pager even if the call reports failure.
                if (BLL.StuBLL.Instance.GetPagedStudentAccount(ref list, 1, PageSize, out count, stcode, stname, grade, clid, (int)LockStatusEnum.All, (int)AssignStatusEnum.All))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
                this.RecordCount = count;

                IList<ClassInfo> clsList = new List<ClassInfo>();
                // Classes are looked up by grade and academic year. Each option's text is
                // name(major|teacher name), all HTML-encoded, and its value is the Clid.
                if (BLL.ClBLL.Instance.GetList(ref clsList, grade, this.Ayinfo.Ayid))
                {
                    StringBuilder tempBuilder = new StringBuilder("");
                    foreach (ClassInfo cls in clsList)
                    {
                        tempBuilder.AppendFormat("<option value='{0}'>{1}({2}|{3})</option>", cls.Clid, HttpUtility.HtmlEncode(cls.Clname), HttpUtility.HtmlEncode(cls.Major), HttpUtility.HtmlEncode(cls.Ctinfo.Ctname));
                    }
                    this.ClassOpt = tempBuilder.ToString();
                }


            }
        }
    }
}
