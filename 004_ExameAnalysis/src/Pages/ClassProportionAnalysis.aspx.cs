/*
 * Fills the exam dropdown for the class-proportion analysis page with the academic year's exams
 * that the signed-in account may see. BindExam loads the year's exams and looks up the account's
 * role. For the GradeMaster, GradeSubjectMaster, HeadTeacher or NormalTeacher roles it removes
 * every exam whose grade is not among the grades in that role's permission list. It then renders
 * the remaining exams as option tags into ExamOpts. A SchoolMaster, or any role not tested here,
 * keeps every exam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Entity;
using System.Collections;

namespace ExameAnalysis.Pages
{
    public partial class ClassProportionAnalysis : BasePage.BasePage
    {
        public string ExamOpts { get; set; }

        public string ClassOpts { get; set; }

        public string SubjectOpts { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Only the initial request builds the list. On postback ExamOpts stays null.
                this.BindExam(this.Ayinfo.Ayid);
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
            // If the lookup reports failure, nothing is rendered and ExamOpts stays null.
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, examList, out errorcode))
            {
                StringBuilder tempBuilder = new StringBuilder("");
                // An indexed loop is used because exams are removed while scanning. After a
                // Remove, i-- makes the next pass read the same index, which now holds the
                // following exam. E.g. with [A,B,C] and B filtered at i=1, i drops to 0 and then
                // returns to 1, which is now C.
                for (int i = 0; i < examList.Count; i++)
                {
                    ExamInfo exam = examList[i];
                    // The account is re-read from session on each pass. If it is missing, the page
                    // redirects to login, which ends the response.
                    AccountInfo account = (AccountInfo)this.Session["AccountInfo"];
                    if (account == null)
                    {
                        Response.Redirect("/Login.aspx");
                    }
                    if (!account.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // Collects the distinct grades from the grade-master assignments. The
                            // exam stays only if its Grade is in that set, so an account with no
                            // assignments loses every exam.
                            IList<int> grarr = new List<int>();
                            foreach (var gm in account.Permissioninfo.GradeMasterList)
                            {
                                if (!grarr.Contains(gm.Grade))
                                {
                                    grarr.Add(gm.Grade);
                                }
                            }
                            if (!grarr.Contains(exam.Grade))
                            {
                                examList.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            // Applies the same grade filter, using the grade-subject-master
                            // assignments.
                            IList<int> grarr = new List<int>();
                            foreach (var sm in account.Permissioninfo.GradeSubjectMasterList)
                            {

                                if (!grarr.Contains(sm.Grade))
                                {
                                    grarr.Add(sm.Grade);
                                }
                            }
                            if (!grarr.Contains(exam.Grade))
                            {
                                examList.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            // Applies the same grade filter, using the head-teacher assignments.
                            IList<int> grarr = new List<int>();
                            foreach (var ht in account.Permissioninfo.HeadTeacherList)
                            {

                                if (!grarr.Contains(ht.Grade))
                                {
                                    grarr.Add(ht.Grade);
                                }
                            }
                            if (!grarr.Contains(exam.Grade))
                            {
                                examList.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            // Applies the same grade filter, using the normal-teacher assignments.
                            IList<int> grarr = new List<int>();
                            foreach (var nt in account.Permissioninfo.NormalTeacherList)
                            {

                                if (!grarr.Contains(nt.Grade))
                                {
                                    grarr.Add(nt.Grade);
                                }
                            }
                            if (!grarr.Contains(exam.Grade))
                            {
                                examList.Remove(exam);
                                i--;
                            }
                        }
                    }
                }
                foreach (ExamInfo exam in examList)
                {
                    
                    
                    // The option value packs Exid|Major|Grade (placeholders 0, 3 and 4) for the
                    // client to split. The text shows name(type-major). The text fields are
                    // HTML-encoded.
                    tempBuilder.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>",
                        exam.Exid, HttpUtility.HtmlEncode(exam.Exname), HttpUtility.HtmlEncode(exam.Extype), HttpUtility.HtmlEncode(exam.Major), exam.Grade);
                }
                this.ExamOpts = tempBuilder.ToString();
            }
        }
    }
}
