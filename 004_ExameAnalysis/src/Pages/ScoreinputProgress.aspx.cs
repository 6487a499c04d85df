/*
 * Fills the exam dropdown for the score-input progress page from the current Ay's exams. Exams
 * outside the grades the logged-in role may see are removed, and all remaining exams are listed
 * regardless of status. ExamOpts receives the option HTML on the first GET only; on postbacks, or
 * when ExamBLL reports failure, it stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using Entity;
using BLL;
using System.Text;
namespace ExameAnalysis.Pages
{
    public class ScoreinputProgress : BasePage.BasePage
    {
        public string ExamOpts
        {
            get;
            set;
        }

        public string ClassOpts
        {
            get;
            set;
        }

        public string SubjectOpts
        {
            get;
            set;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Ayinfo comes from the HttpRuntime cache through BasePage.
                BindExam(Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// 绑定考试列表
        /// </summary>
        /// <param name="ayid"></param>
        public void BindExam(Guid ayid)
        {

            IList<ExamInfo> examList = new List<ExamInfo>();
            int errorcode;
            if (ExamBLL.Instance.GetExamByAyid(ayid, examList,out errorcode))
            {
                StringBuilder examOpts = new StringBuilder("");
                for (int i = 0; i < examList.Count; i++)
                {
                    ExamInfo examInfo=examList[i];
                    AccountInfo accountInfo = (AccountInfo)Session["AccountInfo"];
                    // Response.Redirect(string) ends the response, so a missing account is never
                    // dereferenced below. The check runs only when the exam list is non-empty.
                    if (accountInfo == null ) {
                        Response.Redirect("/Login.aspx");
                    }
                    // A SchoolMaster keeps every exam. The four listed roles keep only exams whose
                    // Grade appears in their own permission list, and other role types keep
                    // everything.
                    if (!accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            IList<int> graList = new List<int>();
                            // Gathers the role's grades without duplicates. For example,
                            // HeadTeacher-style entries for 2011 and 2012 keep exams of those two
                            // grades and drop a grade-2013 exam.
                            foreach (GradeMasterInfo gradeMasterInfo in accountInfo.Permissioninfo.GradeMasterList)
                            {
                                if (!graList.Contains(gradeMasterInfo.Grade))
                                {
                                    graList.Add(gradeMasterInfo.Grade);
                                }
                            }
                            if (!graList.Contains(examInfo.Grade))
                            {
                                examList.Remove(examInfo);
                                // After removal, the next exam has moved into slot i, so i is
                                // decremented to check that slot again. Otherwise every exam after
                                // a removed one would be skipped.
                                i--;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            IList<int> graList = new List<int>();
                            foreach (GradeSubjectMasterInfo gradeSubjectMasterInfo in accountInfo.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!graList.Contains(gradeSubjectMasterInfo.Grade))
                                {
                                    graList.Add(gradeSubjectMasterInfo.Grade);
                                }
                            }
                            if (!graList.Contains(examInfo.Grade))
                            {
                                examList.Remove(examInfo);
                                i--;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> graList = new List<int>();
                            foreach (HeadTeacher headTeacher in accountInfo.Permissioninfo.HeadTeacherList)
                            {
                                if (!graList.Contains(headTeacher.Grade))
                                {
                                    graList.Add(headTeacher.Grade);
                                }
                            }
                            if (!graList.Contains(examInfo.Grade))
                            {
                                examList.Remove(examInfo);
                                i--;
                            }
                        }
                        else if (accountInfo.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> graList = new List<int>();
                            foreach (NormalTeacher normalTeacher in accountInfo.Permissioninfo.NormalTeacherList)
                            {
                                if (!graList.Contains(normalTeacher.Grade))
                                {
                                    graList.Add(normalTeacher.Grade);
                                }
                            }
                            if (!graList.Contains(examInfo.Grade))
                            {
                                examList.Remove(examInfo);
                                i--;
                            }
                        }
                    }
                }
                foreach (ExamInfo exam in examList)
                {
                    // Produces value exid|major|grade and text exname(extype-major), for example
                    // value '{exid}|文科|2012' with text 期末(统考-文科).
                    examOpts.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }
                this.ExamOpts = examOpts.ToString();
            }
        }
    }
}
