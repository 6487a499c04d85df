/*
 * Builds the option markup for the exam selector in ExamOpts. It takes the exams of the current
 * academic year (BasePage.Ayinfo.Ayid) and removes those whose grade is outside the grades granted
 * to the logged-in user's role. The account comes from the "AccountInfo" session entry that Login
 * sets. Each option carries the exam id, major and grade in its value, and the exam's name, type
 * and major in its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;
using BLL;
using System.Text;

namespace ExameAnalysis.Pages.QuickReports
{
    public class AvgratioScoreReport : BasePage.BasePage
    {
        public string ExamOpts { get; set; }
        public string ClassOpts { get; set; }
        public string SubjectOpts { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Runs only on the first load. A postback leaves ExamOpts null on the new page
                // instance.
                BindExam(base.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// Ayid绑定考试
        /// </summary>
        /// <param name="ayid"></param>
        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> list = new List<ExamInfo>();
            int errorcode;
            // If the lookup returns false, ExamOpts is left unset.
            if (ExamBLL.Instance.GetExamByAyid(ayid, list, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");
                // Exams are removed in place, and each removal is followed by index-- so the
                // element shifted into the freed slot is examined next. For example, with three
                // exams where the second is dropped, index runs 0, then 1 (removed, back to 0),
                // then 1 again for the former third, and stops at 2.
                for (int index = 0; index < list.Count; index++)
                {
                    ExamInfo item = list[index];
                    AccountInfo account = (AccountInfo)Session["AccountInfo"];
                    // A SchoolMaster keeps every exam. Roles other than the four handled below
                    // also keep every exam, since no branch removes anything for them.
                    if (!account.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // Each branch collects the distinct grades from that role's permission
                            // list and drops the exam if its Grade is not among them. An empty
                            // permission list therefore removes every exam.
                            IList<int> gradeList = new List<int>();
                            foreach (var gmInfo in account.Permissioninfo.GradeMasterList)
                            {
                                if (!gradeList.Contains(gmInfo.Grade))
                                    gradeList.Add(gmInfo.Grade);
                            }

                            if (!gradeList.Contains(item.Grade))
                            {
                                list.Remove(item);
                                index--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {

                            IList<int> gradeList = new List<int>();

                            foreach (var gsmInfo in account.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!gradeList.Contains(gsmInfo.Grade))
                                    gradeList.Add(gsmInfo.Grade);
                            }
                            if (!gradeList.Contains(item.Grade))
                            {
                                list.Remove(item);
                                index--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> gradeList = new List<int>();

                            foreach (var htInfo in account.Permissioninfo.HeadTeacherList)
                            {
                                if (!gradeList.Contains(htInfo.Grade))
                                    gradeList.Add(htInfo.Grade);
                            }
                            if (!gradeList.Contains(item.Grade))
                            {
                                list.Remove(item);
                                index--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> gradeList = new List<int>();

                            foreach (var ntInfo in account.Permissioninfo.NormalTeacherList)
                            {
                                if (!gradeList.Contains(ntInfo.Grade))
                                    gradeList.Add(ntInfo.Grade);
                            }
                            if (!gradeList.Contains(item.Grade))
                            {
                                list.Remove(item);
                                index--;
                            }
                        }
                    }

                }
                foreach (ExamInfo item in list)
                {
                    // The value is Exid, Major and Grade joined by "|". For example, exam
                    // "Midterm" of type "A", major "Sci", grade 10 gives value "id|Sci|10" and
                    // text "Midterm(A-Sci)". Name, type and major are HTML-encoded, while Exid and
                    // Grade are written as they are.
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", item.Exid, HttpUtility.HtmlEncode(item.Exname), HttpUtility.HtmlEncode(item.Extype), HttpUtility.HtmlEncode(item.Major), item.Grade);
                }
                ExamOpts = sb.ToString();
            }
        }
    }
}
