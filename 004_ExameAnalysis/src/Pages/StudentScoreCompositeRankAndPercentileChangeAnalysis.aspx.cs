/*
 * Fills two option lists for the signed-in student: the exams GetExamsBySaid returns for the
 * current academic year and the student's user code, and one option for the student found by that
 * code. No role filtering is done here. Each list stays null when its lookup returns false.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using System.Text;
using Entity;
using BLL;

namespace ExameAnalysis.Pages
{
    public partial class StudentScoreCompositeRankAndPercentileChangeAnalysis : BasePage.BasePage
    {
        public string ExamOpts { get; set; }
        public string StidOpts { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.BindExam(this.Ayinfo.Ayid);
                this.BindStudent();
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> exams = new List<ExamInfo>();
            // The account's user code, not the role permissions, selects which exams are listed.
            if (ExamBLL.Instance.GetExamsBySaid(ayid, this.Accountinfo.Userinfo.UserCode, ref exams))
            {
                StringBuilder sb = new StringBuilder("");
                foreach (ExamInfo exam in exams)
                {
                    // The value is the exam id; the label is name(type-major), with each part
                    // HTML-encoded.
                    sb.AppendFormat("<option value='{0}'>{1}({2}-{3})</option>", exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }

        public void BindStudent() 
        {
            StuInfo stu = new StuInfo();
            if (StuBLL.Instance.GetStudentByCode(this.Accountinfo.Userinfo.UserCode, ref stu)) 
            {
                StringBuilder sb = new StringBuilder("");
                // A single option, valued with the student id and labelled "(code)name", both
                // encoded.
                sb.AppendFormat("<option value='{0}'>({1}){2}</option>", stu.Stid, HttpUtility.HtmlEncode(stu.Stcode), HttpUtility.HtmlEncode(stu.Stname));
                this.StidOpts = sb.ToString();
            }
        }
    }
}
