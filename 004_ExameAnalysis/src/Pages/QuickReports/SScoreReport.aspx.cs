/*
 * Produces the exam option list for the base page's academic year, keeping only exams the session
 * account's role permits. Page_Load runs BindExam once, on the first request. BindExam fetches the
 * year's exams and strips each one whose grade is missing from the account's permission grades. It
 * then renders the survivors into ExamOpts as option tags, reading the account from
 * Session["AccountInfo"] on every pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using ExameAnalysis.BasePage;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.QuickReports
{
    public partial class SScoreReport : ExameAnalysis.BasePage.BasePage
    {
        /// <summary>
        /// Holds the rendered exam options, and stays null if the exam query reports failure.
        /// </summary>
        public string ExamOpts { get; set; }
        public string ClassOpts { get; set; }
        public string SubjectOpts { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {              
                BindExam(base.Ayinfo.Ayid);
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> examIL = new List<ExamInfo>();
            int errorcode;
            // When this returns false the method ends without rendering, so ExamOpts keeps
            // whatever it held.
            if (ExamBLL.Instance.GetExamByAyid(ayid, examIL, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");
                // The index is managed by hand because matching exams are deleted from examIL
                // inside the loop.
                for (int i = 0; i < examIL.Count; i++)
                {
                    ExamInfo exam = examIL[i];
                     AccountInfo acc = (AccountInfo)Session["AccountInfo"];
                     // School masters bypass filtering entirely. The four named roles compare
                     // against their own permission lists, and any other role reaches none of the
                     // branches and keeps every exam.
                     if (!acc.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                     {
                         if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                         {
                             // This collects each distinct grade the grade master covers, e.g.
                             // three entries in grades 11, 11 and 12 give [11, 12]. An exam in
                             // grade 10 would then be removed.
                             IList<int> gradeli = new List<int>();
                             foreach (var item in acc.Permissioninfo.GradeMasterList)
                             {
                                 if (!gradeli.Contains(item.Grade))//年级相同的多个班级情况
                                 {
                                     gradeli.Add(item.Grade);
                                 }
                             }
                             if (!gradeli.Contains(exam.Grade))
                             {
                                 examIL.Remove(exam);
                                 // After a removal the following exam occupies index i, so
                                 // decrementing here lets the loop's increment revisit that same
                                 // index instead of jumping past it.
                                 i--;
                             }
                         }
                         else if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                         {
                             IList<int> gradeli = new List<int>();
                             foreach (var item in acc.Permissioninfo.GradeSubjectMasterList)
                             {
                                 if (!gradeli.Contains(item.Grade))//年级相同的多个班级情况
                                 {
                                     gradeli.Add(item.Grade);
                                 }
                             }
                             if (!gradeli.Contains(exam.Grade))
                             {
                                 examIL.Remove(exam);
                                 i--;
                             }
                         }
                         else if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                         {
                             IList<int> gradeli = new List<int>();
                             foreach (var item in acc.Permissioninfo.HeadTeacherList)
                             {
                                 if (!gradeli.Contains(item.Grade))//年级相同的多个班级情况
                                 {
                                     gradeli.Add(item.Grade);
                                 }
                             }
                             if (!gradeli.Contains(exam.Grade))
                             {
                                 examIL.Remove(exam);
                                 i--;
                             }
                         }
                         else if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                         {
                             IList<int> gradeli = new List<int>();
                             foreach (var item in acc.Permissioninfo.NormalTeacherList)
                             {
                                 if (!gradeli.Contains(item.Grade))//年级相同的多个班级情况
                                 {
                                     gradeli.Add(item.Grade);
                                 }
                             }
                             if (!gradeli.Contains(exam.Grade))
                             {
                                 examIL.Remove(exam);
                                 i--;
                             }
                         }
                     }
                }
                foreach (ExamInfo item in examIL)
                {
                    // Each option carries 'exid|major|grade' as its value and 'name(type-major)'
                    // as its text. A grade 8 exam named Quiz, type Weekly, major Math gives
                    // 'exid|Math|8' and 'Quiz(Weekly-Math)'.
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", item.Exid, HttpUtility.HtmlEncode(item.Exname),HttpUtility.HtmlEncode(item.Extype),HttpUtility.HtmlEncode(item.Major),item.Grade);
                }
               
                ExamOpts = sb.ToString();
            }
        }
    }
}
