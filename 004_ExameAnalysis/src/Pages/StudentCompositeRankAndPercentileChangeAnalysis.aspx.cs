/*
 * Builds the exam selector for the current academic year, limited to exams whose grade the
 * signed-in role covers. Page_Load calls BindExam only on the first request, passing the base
 * page's year id. BindExam filters the loaded exams in place and stores the encoded options in
 * ExamOpts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using System.Text;
using Entity;
using BLL;

namespace ExameAnalysis.Pages
{
    public partial class StudentCompositeRankAndPercentileChangeAnalysis : BasePage.BasePage
    {
        /// <summary>
        /// Option markup for exams; it stays null when the exam lookup returns false.
        /// </summary>
        public string ExamOpts { get; set; }
        public string ClassOpts { get; set; }
        public string SubjectOpts { get; set; }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> exams = new List<ExamInfo>();
            int errorcode;
            // The list is filled by the business layer, and options are produced only on success.
            if (ExamBLL.Instance.GetExamByAyid(ayid, exams, out errorcode))
            {
                #region 角色权限控制可选考试
                StringBuilder sb = new StringBuilder("");
                // Removing an exam shifts the rest down, so i is reduced to revisit the same slot.
                // With [A, B, C], removing B at i = 1 makes i 0, and the next pass reads C at
                // index 1.
                for (int i = 0; i < exams.Count; i++)
                {
                    ExamInfo exam = exams[i];
                    //控制角色可见考试
                    AccountInfo accountinfo = (AccountInfo)Session["AccountInfo"];
                    // The session account is dereferenced without a check, so the page needs a
                    // signed-in account. Students, and roles matching no branch below, keep every
                    // exam.
                    if (!accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.Student))
                    {
                        if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            IList<int> grlist = new List<int>();
                            foreach (GradeMasterInfo gradeinfo in accountinfo.Permissioninfo.GradeMasterList)
                            {
                                // Each permitted grade is listed once; exams of other grades are
                                // removed.
                                if (!grlist.Contains(gradeinfo.Grade)) grlist.Add(gradeinfo.Grade);
                            }
                            if (!grlist.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }
                        else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            IList<int> grslist = new List<int>();
                            foreach (GradeSubjectMasterInfo grsinfo in accountinfo.Permissioninfo.GradeSubjectMasterList)
                            {
                                // Grades are taken from the grade-subject-master entries.
                                if (!grslist.Contains(grsinfo.Grade)) grslist.Add(grsinfo.Grade);
                            }
                            if (!grslist.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }
                        else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> ctlist = new List<int>();
                            foreach (HeadTeacher cginfo in accountinfo.Permissioninfo.HeadTeacherList)
                            {
                                // Grades are taken from the head-teacher entries.
                                if (!ctlist.Contains(cginfo.Grade)) ctlist.Add(cginfo.Grade);
                            }
                            if (!ctlist.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }
                        else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> ntlist = new List<int>();
                            foreach (NormalTeacher ntinfo in accountinfo.Permissioninfo.NormalTeacherList)
                            {
                                // Grades are taken from the normal-teacher entries.
                                if (!ntlist.Contains(ntinfo.Grade)) ntlist.Add(ntinfo.Grade);
                            }
                            if (!ntlist.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }
                    }
                }
                #endregion
                foreach (ExamInfo exam in exams)
                {
                    // The option value is the exam id; the label is the encoded name followed by
                    // type and major in parentheses.
                    sb.AppendFormat("<option value='{0}'>{1}({2}-{3})</option>", exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }
    }
}
