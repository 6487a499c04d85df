/*
 * Prepares the exam drop-down for a quick report page, on the first GET only. Exams of the current
 * Ayinfo year are loaded and trimmed to the grades the signed-in role is scoped to. The remaining
 * exams are rendered into ExamOpts as option markup. School masters, and role types other than the
 * four checked, keep every exam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using ExameAnalysis.BasePage;
using Entity;
using BLL;

namespace ExameAnalysis.Pages.QuickReports
{
    public partial class PercentileDistributionReport : BasePage.BasePage
    {
        public string ExamOpts { get; set; }
        public string ClassOpts { get; set; }
        public string SubjectOpts { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BindExam(Ayinfo.Ayid);
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> examList = new List<ExamInfo>();
            int errorcode;
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, examList, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");

                // The list is filtered in place while indexing forward. After Remove, the next
                // exam shifts into slot i, so i-- makes the loop's i++ revisit that slot. For
                // example, with grades [2019, 2020] and a grade master of 2020: at i=0 the 2019
                // exam is removed and i becomes -1, then 0. The 2020 exam, now at index 0, is
                // checked and kept.
                for (int i = 0; i < examList.Count; i++)
                {
                    ExamInfo item = examList[i];

                    // The account is read from session once per exam, and the grade set is rebuilt
                    // from its permission list on each pass.
                    AccountInfo accountInfo = (AccountInfo)Session["AccountInfo"];

                    // Each non-master branch differs only in which permission list supplies the
                    // grades: GradeMasterList, GradeSubjectMasterList, HeadTeacherList or
                    // NormalTeacherList. An exam stays when its Grade appears in that list.
                    if (!accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            IList<int> gradeCol = new List<int>();

                            foreach (GradeMasterInfo gradeInfo in accountInfo.Permissioninfo.GradeMasterList)
                            {
                                if (!gradeCol.Contains(gradeInfo.Grade))
                                    gradeCol.Add(gradeInfo.Grade);
                            }

                            if (!gradeCol.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                i--;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            IList<int> gradeCol = new List<int>();

                            foreach (GradeSubjectMasterInfo gradeInfo in accountInfo.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!gradeCol.Contains(gradeInfo.Grade))
                                    gradeCol.Add(gradeInfo.Grade);
                            }

                            if (!gradeCol.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                i--;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> gradeCol = new List<int>();

                            foreach (HeadTeacher gradeInfo in accountInfo.Permissioninfo.HeadTeacherList)
                            {
                                if (!gradeCol.Contains(gradeInfo.Grade))
                                    gradeCol.Add(gradeInfo.Grade);
                            }

                            if (!gradeCol.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                i--;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> gradeCol = new List<int>();

                            foreach (NormalTeacher gradeInfo in accountInfo.Permissioninfo.NormalTeacherList)
                            {
                                if (!gradeCol.Contains(gradeInfo.Grade))
                                    gradeCol.Add(gradeInfo.Grade);
                            }

                            if (!gradeCol.Contains(item.Grade))
                            {
                                examList.Remove(item);
                                i--;
                            }
                        }
                    }
                }

                foreach (ExamInfo item in examList)
                {
                    // The option value packs Exid, Major and Grade as id|major|grade for the
                    // client to split, while the text shows name(type-major). Exname, Extype and
                    // Major are HTML-encoded.
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>",item.Exid,HttpUtility.HtmlEncode(item.Exname),HttpUtility.HtmlEncode(item.Extype),HttpUtility.HtmlEncode(item.Major),item.Grade);
                }

                // If GetExamByAyid fails, ExamOpts is never assigned.
                ExamOpts = sb.ToString();
            }
        }
    }
}
