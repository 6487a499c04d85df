/*
 * Builds the exam drop-down markup for the score distribution report page on first load, showing
 * only exams whose grade the signed-in role covers. Page_Load hands the current academic year's id
 * from Ayinfo to BindExam. BindExam loads that year's exams, removes in place those outside the
 * account's permitted grades, and renders the rest as option elements into ExamOpts. Grade
 * masters, grade subject masters, head teachers and normal teachers are filtered; school masters
 * and any other role see every exam.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.QuickReports {
    
    
    /// <summary>
    /// ScoreDistributionReport 的摘要说明
    /// </summary>
    public class ScoreDistributionReport : BasePage.BasePage
    {

        /// <summary>
        /// 考试选项
        /// </summary>
        public string ExamOpts { get; set; }

        /// <summary>
        /// 班级选项
        /// </summary>
        public string ClassOpts { get; set; }

        /// <summary>
        /// 科目选项
        /// </summary>
        public string SubjectOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request binds; on a postback ExamOpts stays unset for that response.
            if (!this.Page.IsPostBack)
            {
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> exlist = new List<ExamInfo>();
            int errorcode;
            // If GetExamByAyid reports failure, no markup is built and ExamOpts is left
            // unassigned.
            if (ExamBLL.Instance.GetExamByAyid(ayid, exlist, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");
                // Items are removed inside the loop, so the index is managed by hand rather than
                // with a foreach, which would throw on modification.
                for (int i = 0; i < exlist.Count; i++)
                {
                    ExamInfo item = exlist[i];
                    // The session account is fetched on each pass; its RoleType picks the
                    // filtering branch.
                    AccountInfo ment = (AccountInfo)Session["AccountInfo"];
                    if (!ment.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // Gathers the unique grades from the grade-master permissions,
                            // recomputed for each exam.
                            IList<int> grades = new List<int>();
                            foreach (GradeMasterInfo info in ment.Permissioninfo.GradeMasterList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Grade))
                            {
                                exlist.Remove(item);
                                // Decrementing i makes the next pass read the same position, where
                                // the following exam has shifted. Allowed {12} with X(12), Y(9),
                                // Z(12): Y goes at index 1, i returns to 1 on the next pass, and Z
                                // is examined.
                                i--;
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            // Identical grade check, drawn from the grade-subject-master
                            // permissions.
                            IList<int> grades = new List<int>();
                            foreach (GradeSubjectMasterInfo info in ment.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Grade))
                            {
                                exlist.Remove(item);
                                i--;
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            // Identical grade check, drawn from the head-teacher permissions.
                            IList<int> grades = new List<int>();
                            foreach (HeadTeacher info in ment.Permissioninfo.HeadTeacherList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Grade))
                            {
                                exlist.Remove(item);
                                i--;
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            // Identical grade check, drawn from the normal-teacher permissions.
                            IList<int> grades = new List<int>();
                            foreach (NormalTeacher info in ment.Permissioninfo.NormalTeacherList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Grade))
                            {
                                exlist.Remove(item);
                                i--;
                            }
                        }
                    }
                }
                foreach (ExamInfo pair in exlist)
                {
                    // The value joins Exid, Major and Grade with pipes, and the text shows name,
                    // type and major. Exname "Final", Extype "Term", Major "Arts" and Grade 2020
                    // give value "id|Arts|2020" and text "Final(Term-Arts)", with text fields
                    // HTML-encoded.
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", pair.Exid, HttpUtility.HtmlEncode(pair.Exname), HttpUtility.HtmlEncode(pair.Extype), HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }
    }
}
