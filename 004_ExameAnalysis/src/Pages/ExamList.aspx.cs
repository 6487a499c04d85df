/*
 * Builds the initial view of the exam list for one grade. The grade comes from the query string or
 * the current year. It selects the grade dropdown entry and GradeName, and it filters the first
 * page of this academic year's exams bound to Repeater1, with the total in RecordCount. The
 * class-type and exam-type option lists are built from the base page's ClassType and ExamType
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class ExamList : BasePage.BasePage
    {
        public string GradeOpt { get; set; }

        public string GrOptions { get; set; }

        public int RecordCount { get; set; }

        public string GradeName { get; set; }
        public int Grade { get; set; }

        public string ClasstypeOptions { get; set; }

        public string ExamtypeOptions { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {

            int grade;

            if (!this.Page.IsPostBack)
            {
                // A missing or non-numeric grade, e.g. ?grade=x, falls back to Ayinfo.Ayyear.
                if (!int.TryParse(Request.QueryString["grade"], out grade))
                {
                    grade = this.Ayinfo.Ayyear;
                }
                this.Grade = grade;
                GrOptions = "<option value=''>---选择年级---</option>";


                IList<GradeInfo> gradeList = BLL.GradeBLL.Instance.Generate(this.Ayinfo.Ayyear);
                foreach (var gd in gradeList)
                {
                    // The option whose Year equals the chosen grade is marked selected.
                    GrOptions = GrOptions + "<option value='" + gd.Year + "' " + (gd.Year == grade ? "selected='selected'" : "") + " >" + gd.GradeName + "</option>";

                }

                foreach (var gd in gradeList)
                {
                    // If no grade matches, GradeName stays null. If several match, the last one
                    // wins.
                    if (gd.Year == grade)
                    {
                        this.GradeName = gd.GradeName;
                    }
                }

                IList<ExamInfo> list = new List<ExamInfo>();
                string examname = "";
                Guid ayid = this.Ayinfo.Ayid;
                int count = 0;

                // Only the first page is loaded here. count is an out value and carries the total
                // for the pager.
                if (BLL.ExamBLL.Instance.GetPagedExam(ref list, 1, PageSize, out count, examname, ayid, grade))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();

                }
                this.RecordCount = count;

                foreach (var ct in ClassType)
                {
                    // ClasstypeOptions starts as null. Concatenating onto null yields just the new
                    // text, so no seeding is needed, and an empty ClassType leaves it null. Each
                    // entry serves as both the value and the label.
                    ClasstypeOptions = ClasstypeOptions + "<option value='" + ct + "'>" + ct + "</option>";
                }
                foreach (var ct in ExamType)
                {
                    ExamtypeOptions = ExamtypeOptions + "<option value='" + ct + "'>" + ct + "</option>";
                }

            }
        }
    }
}
