/*
 * For the logged-in user, lists the exams that ExamBLL.GetExamsBySaid returns for the current Ay
 * and the account's user code. It also builds a single option for the student whose code equals
 * that user code. Both option strings are built on the first GET only and stay null on postbacks
 * or failed lookups.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;
using ExameAnalysis.BasePage;
using BLL;
using System.Text;
namespace ExameAnalysis.Pages
{
    public class StudentScoreTrackingAnalysis : BasePage.BasePage
    {
        public string ExamOpts
        {
            get;
            set;
        }

        public string StidOpts
        {
            get;
            set;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BindExam(Ayinfo.Ayid);
                BindStudent();
            }
        }

        /// <summary>
        /// 绑定考试列表
        /// </summary>
        /// <param name="ayid"></param>
        public void BindExam(Guid ayid)
        {

            IList<ExamInfo> examList = new List<ExamInfo>();
            if (ExamBLL.Instance.GetExamsBySaid(ayid, Accountinfo.Userinfo.UserCode,ref examList))
            {
                StringBuilder examOpts = new StringBuilder("");
                foreach (ExamInfo exam in examList)
                {
                    // Each option's value is only the Exid; the text is exname(extype-major) with
                    // every part HTML-encoded.
                    examOpts.AppendFormat("<option value='{0}'>{1}({2}-{3})</option>", exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }
                this.ExamOpts = examOpts.ToString();
            }
        }

        /// <summary>
        /// 绑定学生
        /// </summary>
        public void BindStudent()
        {

            StuInfo stuinfo = new StuInfo();
            // Looks up the student by the account's UserCode. When no student is found, StidOpts
            // stays null.
            if (StuBLL.Instance.GetStudentByCode(Accountinfo.Userinfo.UserCode, ref stuinfo))
            {
                StringBuilder stuOpts = new StringBuilder("");
                // Gives one option with value Stid and text (code)name; for example, code 001 and
                // name 张三 give (001)张三.
                stuOpts.AppendFormat("<option value='{0}'>({1}){2}</option>", stuinfo.Stid, HttpUtility.HtmlEncode(stuinfo.Stcode), HttpUtility.HtmlEncode(stuinfo.Stname));
                this.StidOpts = stuOpts.ToString();
            }
        }
    }
}
