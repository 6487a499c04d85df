/*
 * Fills the exam dropdown for the rank and percentile change analysis page with only those exams
 * whose grade the current account has permission for. Page_Load calls BindExam once, on the first
 * request, with the base page's academic year id. BindExam fetches the year's exams from ExamBLL,
 * strips exams outside the role's permitted grades, and saves the option markup in ExamOpts.
 * Option values hold just the exam id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BLL;
using Entity;
using System.Text;
using Common;

namespace ExameAnalysis.Pages
{
    public class StudentRankAndPercentileChangeAnalysis : BasePage.BasePage
    {
        public string ExamOpts { get; set; }

        public string ClassOpts { get; set; }

        public string SubjectOpts { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.BindExam(Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// exList is filtered in place before any option is written, so output order matches the
        /// order ExamBLL returned.
        /// </summary>
        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> exList = new List<ExamInfo>();
            int errorcode;
            // A false result skips rendering entirely and leaves ExamOpts untouched; errorcode
            // goes unread.
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, exList, out errorcode))
            {
                StringBuilder htmlopt = new StringBuilder("");
                for (int i = 0; i < exList.Count; i++)
                {
                    ExamInfo ex = exList[i];
                    AccountInfo info = (AccountInfo)Session["AccountInfo"];
                    // No filtering applies to school masters, nor to any role that matches none of
                    // the four branches below.
                    if (info.Roleinfo.RoleType != RoleTypeEnum.SchoolMaster)
                    {
                        if (info.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // Builds the set of distinct grades from the grade-master entries; the
                            // exam remains only if its grade is in that set.
                            IList<int> grList = new List<int>();
                            foreach (GradeMasterInfo grm in info.Permissioninfo.GradeMasterList)
                            {
                                if (!grList.Contains(grm.Grade)) { grList.Add(grm.Grade); }
                            }
                            if (!grList.Contains(ex.Grade))
                            {
                                // The removal slides the next exam into index i, so i goes back
                                // one before continue. For example, with grades [2022, 2023] and
                                // permission {2023}, i=0 removes 2022, i becomes -1, and the
                                // loop's increment lands on 0, where 2023 is checked and kept.
                                exList.Remove(ex);
                                i--;
                                continue;
                            }
                        }
                        else if (info.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))  //学科
                        {
                            // Only the grade of each grade-subject master entry is used for the
                            // test; subjects are ignored.
                            IList<int> grList = new List<int>();
                            foreach (GradeSubjectMasterInfo gsm in info.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!grList.Contains(gsm.Grade))
                                {
                                    grList.Add(gsm.Grade);
                                }
                            }
                            if (!grList.Contains(ex.Grade))
                            {
                                exList.Remove(ex);
                                i--;
                                continue;
                            }
                        }
                        else if (info.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            // For head teachers the allowed grades come from their head-teacher
                            // entries.
                            IList<int> grList = new List<int>();
                            foreach (HeadTeacher ht in info.Permissioninfo.HeadTeacherList)
                            {
                                if (!grList.Contains(ht.Grade))
                                {
                                    grList.Add(ht.Grade);
                                }
                            }
                            if (!grList.Contains(ex.Grade))
                            {
                                exList.Remove(ex);
                                i--;
                                continue;
                            }
                        }
                        else if (info.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            // For normal teachers the allowed grades come from their teacher
                            // entries.
                            IList<int> grList = new List<int>();
                            foreach (NormalTeacher nt in info.Permissioninfo.NormalTeacherList)
                            {
                                if (!grList.Contains(nt.Grade))
                                {
                                    grList.Add(nt.Grade);
                                }
                            }
                            if (!grList.Contains(ex.Grade))
                            {
                                exList.Remove(ex);
                                i--;
                                continue;
                            }
                        }
                    }
                }
                foreach (ExamInfo ex in exList)
                {
                    // Each option's value is just the exam id, and its text is name(type-major)
                    // with those parts HTML-encoded; the grade argument does not appear in the
                    // result.
                    htmlopt.AppendFormat("<option value='{0}'>{1}({2}-{3})</option>",
                                                    ex.Exid, HttpUtility.HtmlEncode(ex.Exname), HttpUtility.HtmlEncode(ex.Extype), HttpUtility.HtmlEncode(ex.Major), ex.Grade);
                }
                ExamOpts = htmlopt.ToString();
            }
        }
    }
}
