/*
 * Prepares the rank and percentile change page for the signed-in student. On the initial request
 * it fills ExamOpts with the current academic year's exams looked up by the user's code. It fills
 * StidOpts with a single option for the student whose code equals that user code. Each list stays
 * null if its BLL lookup returns false.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class StudentScoreRankAndPercentileChangeAnalysis : BasePage.BasePage
    {
        public string ExamOpts { get; set; }

        public string StidOpts { get; set; }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                this.BindExam(this.Ayinfo.Ayid);
                this.BindStudent();
            }
        }


        /// <summary>
        /// 绑定考试列表
        /// </summary>
        /// <param name="ayid"></param>
        public void BindExam(Guid ayid)
        {

            IList<ExamInfo> examList = new List<ExamInfo>();
            // Exams are selected by academic year and the account's user code, not by grade
            // permissions.
            if (BLL.ExamBLL.Instance.GetExamsBySaid(ayid,this.Accountinfo.Userinfo.UserCode, ref examList))
            {
                StringBuilder tempBuilder = new StringBuilder("");
                foreach (ExamInfo exam in examList)
                {
                    // The option value is the bare Exid. The text is name(type-major), with each
                    // part HTML-encoded.
                    tempBuilder.AppendFormat("<option value='{0}'>{1}({2}-{3})</option>",
                        exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }
                this.ExamOpts = tempBuilder.ToString();
            }
        }


        /// <summary>
        /// 绑定学生
        /// </summary>
        public void BindStudent()
        {
            StuInfo student = new StuInfo();
            if (BLL.StuBLL.Instance.GetStudentByCode(this.Accountinfo.Userinfo.UserCode, ref student))
            {
                StringBuilder tempBuilder = new StringBuilder("");
                // Writes exactly one option, with value Stid and text (code)name.
                tempBuilder.AppendFormat("<option value='{0}'>({1}){2}</option>", student.Stid, HttpUtility.HtmlEncode(student.Stcode), HttpUtility.HtmlEncode(student.Stname));
                this.StidOpts = tempBuilder.ToString();
            }
        }

    }
}
