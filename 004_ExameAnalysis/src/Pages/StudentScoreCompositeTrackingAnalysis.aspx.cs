/*
 * Fills two drop-downs for the account's user code. The exams come from GetExamsBySaid for the
 * base page's academic year, and the student is the single record matching that code. Page_Load
 * runs both binds only on the first request, and either string stays null when its lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using ExameAnalysis.BasePage;
using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class StudentScoreCompositeTrackingAnalysis : ExameAnalysis.BasePage.BasePage
    {
        public string ExamOpts { get; set; }
        public string StidOpts { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BindExam(base.Ayinfo.Ayid);
                BindStudent();
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> examIL = new List<ExamInfo>();
            if (ExamBLL.Instance.GetExamsBySaid(ayid, Accountinfo.Userinfo.UserCode, ref examIL))
            {
                StringBuilder sb = new StringBuilder("");
                foreach (ExamInfo item in examIL)
                {
                    // The option value is only the exam id, and the text reads
                    // Exname(Extype-Major), e.g. 'Midterm(Unit-Science)'.
                    sb.AppendFormat("<option value='{0}'>{1}({2}-{3})</option>", item.Exid, HttpUtility.HtmlEncode(item.Exname),HttpUtility.HtmlEncode(item.Extype),HttpUtility.HtmlEncode(item.Major),item.Grade);
                }
               
                ExamOpts = sb.ToString();
            }
        }

        public void BindStudent()
        {
            StuInfo stu = new StuInfo();
            if (StuBLL.Instance.GetStudentByCode(Accountinfo.Userinfo.UserCode,ref stu))
            {
                StringBuilder sb = new StringBuilder("");
                // Produces exactly one option whose text is the code in parentheses followed by
                // the name, e.g. '(S001)' then the encoded name.
                sb.AppendFormat("<option value='{0}'>({1}){2}</option>", stu.Stid,HttpUtility.HtmlEncode(stu.Stcode),HttpUtility.HtmlEncode(stu.Stname));              
                StidOpts = sb.ToString();
            }
        }
    }
}
