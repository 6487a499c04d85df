/*
 * Renders the exams of the current academic year as HTML options in ExamOpts, trimmed to what the
 * signed-in role may see. BindExam fetches the exams, drops any whose Grade is not among the
 * grades listed in the account's GradeMaster, GradeSubjectMaster, HeadTeacher or NormalTeacher
 * permissions, and formats the rest. A SchoolMaster account, or any role outside those four, sees
 * all exams.
 */
using System;
using System.Collections.Generic;
using BLL;
using Entity;
using System.Text;

namespace ExameAnalysis.Pages
{
    public class StudentProportionAnalysis : BasePage.BasePage
    {
        public string ExamOpts { set; get; }

        public string ClassOpts { set; get; }

        public string SubjectOpts { set; get; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The academic year id comes from Ayinfo on the base page.
                BindExam(Ayinfo.Ayid);
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> examList = new List<ExamInfo>();
            int errorcode;
            // ExamOpts is written only inside this branch, so a failed lookup leaves it unset.
            if (ExamBLL.Instance.GetExamByAyid(ayid, examList, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");
                // The loop removes items from examList in place; decrementing i after a removal
                // makes the following ++i land on the same slot, which now holds the next exam.
                // With Grades 4, 5 and 4 and permitted grades {4}: slot 0 is kept, Grade 5 at slot
                // 1 is removed, and the second Grade 4 exam is then checked at slot 1 and kept.
                for (int i = 0; i < examList.Count; ++i)
                {
                    ExamInfo item = examList[i];
                    // The session account and the permitted-grade list are fetched and rebuilt on
                    // every iteration.
                    AccountInfo accountInfo = (AccountInfo)Session["AccountInfo"];
                    if (!accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            IList<int> list = new List<int>();
                            foreach (GradeMasterInfo gradeInfo in accountInfo.Permissioninfo.GradeMasterList)
                            {
                                if (!list.Contains(gradeInfo.Grade)) list.Add(gradeInfo.Grade);
                            }
                            if (!list.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                --i;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            // Grade subject masters are limited to the distinct Grade values in
                            // their GradeSubjectMasterList.
                            IList<int> list = new List<int>();
                            foreach (GradeSubjectMasterInfo masterInfo in accountInfo.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!list.Contains(masterInfo.Grade)) list.Add(masterInfo.Grade);
                            }
                            if (!list.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                --i;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> list = new List<int>();
                            foreach (HeadTeacher teacher in accountInfo.Permissioninfo.HeadTeacherList)
                            {
                                if (!list.Contains(teacher.Grade)) list.Add(teacher.Grade);
                            }
                            if (!list.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                --i;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> list = new List<int>();
                            foreach (NormalTeacher teacher in accountInfo.Permissioninfo.NormalTeacherList)
                            {
                                if (!list.Contains(teacher.Grade)) list.Add(teacher.Grade);
                            }
                            if (!list.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                --i;
                            }
                        }
                    }
                }
                foreach (var item in examList)
                {
                    // The value string carries Exid, Major and Grade joined by pipes, and the
                    // visible text is Exname(Extype-Major). Exname, Extype and Major are
                    // HTML-encoded before they are inserted.
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", item.Exid, System.Web.HttpUtility.HtmlEncode(item.Exname), System.Web.HttpUtility.HtmlEncode(item.Extype), System.Web.HttpUtility.HtmlEncode(item.Major), item.Grade);
                }

                ExamOpts = sb.ToString();
            }
        }
    }
}
