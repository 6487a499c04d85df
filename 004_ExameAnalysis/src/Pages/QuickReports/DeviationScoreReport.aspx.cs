/*
 * On the first request, loads the exams for the base page's current academic year and narrows them
 * to those the logged-in account may see. It then renders the remaining exams as HTML option
 * elements in ExamOpts for the page markup. Filtering uses the account's role and permission lists
 * from Session["AccountInfo"]: each restricted role keeps only exams whose grade appears in its
 * own grade list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.WebUtility;
using Entity;
using System.Text;
using BLL;

namespace ExameAnalysis.Pages.QuickReports
{
    public partial class DeviationScoreReport : BasePage.BasePage
    {
        #region 属性定义

        /// <summary>
        /// 考试选择项
        /// </summary>
        public string ExamOpts { set; get; }

        /// <summary>
        /// 班级选择项
        /// </summary>
        public string ClassOpts { set; get; }

        /// <summary>
        /// 科目选择项
        /// </summary>
        public string SubjectOpts { set; get; }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Exams are bound only once; postbacks leave ExamOpts unset.
            if (!Page.IsPostBack)
            {
                BindExam(Ayinfo.Ayid);
            }
        }

        #region 数据加载

        /// <summary>
        /// 加载考试列表
        /// </summary>
        public void BindExam(Guid ayid)
        {
            //考试数据，根据学年id获取考试列表

            IList<ExamInfo> exams = new List<ExamInfo>();

            int errorcode;

            // The BLL call fills the passed list in place. When it returns false, ExamOpts is
            // never assigned and stays null.
            if (ExamBLL.Instance.GetExamByAyid(ayid, exams, out errorcode))
            {
                StringBuilder examSb = new StringBuilder("");

                //根据当前登陆教师的教学权限过滤考试
                for (int i = 0; i < exams.Count; i++)
                {
                    // An index loop is used rather than foreach because exams is removed from the
                    // list while it is being walked.
                    ExamInfo exam = exams[i];
                    AccountInfo account = (AccountInfo)Session["AccountInfo"];
                    // SchoolMaster keeps every exam, and so does any role not matched below.
                    if (!account.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // Collects the distinct grades the account manages as grade master. An
                            // exam survives only if its grade is one of them.
                            IList<int> gradeList = new List<int>();
                            foreach (GradeMasterInfo gradeMaster in account.Permissioninfo.GradeMasterList)
                            {
                                if (!gradeList.Contains(gradeMaster.Grade))
                                {
                                    gradeList.Add(gradeMaster.Grade);
                                }
                            }
                            if (!gradeList.Contains(exam.Grade))
                            {
                                // Removing shifts later items down by one, so i-- makes the next
                                // pass revisit the same index. For example, with [A,B,C] and i=1,
                                // B is removed, i becomes 0, then 1 again, which now holds C.
                                exams.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            // Same grade check, built from the grade-subject-master permissions.
                            IList<int> gradeList = new List<int>();
                            foreach (GradeSubjectMasterInfo gradeSubjectMaster in account.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!gradeList.Contains(gradeSubjectMaster.Grade))
                                {
                                    gradeList.Add(gradeSubjectMaster.Grade);
                                }
                            }
                            if (!gradeList.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            // Same grade check, built from the head-teacher permissions.
                            IList<int> gradeList = new List<int>();
                            foreach (HeadTeacher headTeacher in account.Permissioninfo.HeadTeacherList)
                            {
                                if(!gradeList.Contains(headTeacher.Grade))
                                {
                                    gradeList.Add(headTeacher.Grade);
                                }
                            }
                            if (!gradeList.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            // Same grade check, built from the normal-teacher permissions.
                            IList<int> gradeList = new List<int>();
                            foreach (NormalTeacher normalTeacher in account.Permissioninfo.NormalTeacherList)
                            {
                                if (!gradeList.Contains(normalTeacher.Grade))
                                {
                                    gradeList.Add(normalTeacher.Grade);
                                }
                            }
                            if (!gradeList.Contains(exam.Grade))
                            {
                                exams.Remove(exam);
                                i--;
                            }
                        }

                    }
                }

                // Each option's value packs "Exid|Major|Grade" for the client to split, and its
                // text shows "Exname(Extype-Major)". Text fields are HTML-encoded; Exid and Grade
                // are written as-is. For example, Major "M" and Grade 2 give the value "id|M|2".
                foreach (ExamInfo exam in exams)
                {
                    examSb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }

                // An empty string results when filtering removes every exam.
                ExamOpts = examSb.ToString();
            }
        }
        #endregion
    }
}
