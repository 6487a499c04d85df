/*
 * Builds the HTML option list of exams for the current academic year and narrows it to what the
 * logged-in account may see. BindExam loads the exams, then walks them and removes each exam whose
 * grade is outside the account's permitted grades. The permitted grades come from the permission
 * list that matches the account's role. It then encodes each remaining exam into an option element
 * and stores the markup in ExamOpts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using ExameAnalysis.BasePage;
using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public class ClassScoreList : BasePage.BasePage
    {
        /// <summary>
        /// Holds ready-made option markup; it stays null if the exam lookup fails.
        /// </summary>
        public String ExamOpts
        {
            get;
            set;
        }

        public String ClassOpts
        {
            get;
            set;
        }

        public String SubjectOpts
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Ayinfo comes from the base page and supplies the academic year whose exams are
                // listed.
                BindExam(Ayinfo.Ayid);
            }
        }

        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> lists = new List<ExamInfo>();
            int errorcode;

            // Options are built only when the lookup succeeds; an empty result gives an empty
            // string, and no session check runs.
            if (ExamBLL.Instance.GetExamByAyid(ayid, lists, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");

                for (int i = 0; i < lists.Count; i++)
                {
                    ExamInfo exam = lists[i];

                    // The account is reread from the session on every iteration. If it is missing,
                    // the redirect ends the response before ai is dereferenced.
                    AccountInfo ai = (AccountInfo)Session["AccountInfo"];

                    if (ai == null)
                    {
                        Response.Redirect("/Login.aspx");
                    }
                    // A SchoolMaster keeps every exam. A role matching none of the four branches
                    // below also keeps every exam, because nothing removes it.
                    if (!ai.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (ai.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // Collects the distinct grades of this role's permission entries. For
                            // example, entries for grades 10, 10 and 11 give the set {10, 11}.
                            IList<Int32> li = new List<int>();

                            foreach (GradeMasterInfo item in ai.Permissioninfo.GradeMasterList)
                            {
                                if (!li.Contains(item.Grade))
                                {
                                    li.Add(item.Grade);
                                }
                            }

                            // Removing the current item shifts later items left, so i is stepped
                            // back. With [A, B, C], removing A at i = 0 sets i to -1, and the
                            // loop's increment lands on B at index 0.
                            if (!li.Contains(exam.Grade))
                            {
                                lists.Remove(exam);
                                i--;
                            }
                        }
                        else if (ai.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            // A grade-subject master is filtered by grade only; the subject in
                            // each entry plays no part here.
                            IList<Int32> li = new List<int>();

                            foreach (GradeSubjectMasterInfo item in ai.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!li.Contains(item.Grade))
                                {
                                    li.Add(item.Grade);
                                }
                            }

                            if (!li.Contains(exam.Grade))
                            {
                                lists.Remove(exam);
                                i--;
                            }
                        }
                        else if (ai.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            // Head teachers and normal teachers are filtered the same way, each
                            // from its own permission list.
                            IList<Int32> li = new List<int>();

                            foreach (HeadTeacher h in ai.Permissioninfo.HeadTeacherList)
                            {
                                if (!li.Contains(h.Grade))
                                {
                                    li.Add(h.Grade);
                                }
                            }

                            if (!li.Contains(exam.Grade))
                            {
                                lists.Remove(exam);
                                i--;
                            }
                        }
                        else if (ai.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<Int32> li = new List<int>();

                            foreach (NormalTeacher n in ai.Permissioninfo.NormalTeacherList)
                            {
                                if (!li.Contains(n.Grade))
                                {
                                    li.Add(n.Grade);
                                }
                            }

                            if (!li.Contains(exam.Grade))
                            {
                                lists.Remove(exam);
                                i--;
                            }
                        }
                    }
                }

                // At this point, the list holds only exams the role may see.
                foreach (ExamInfo item in lists)
                {
                    // The option value joins Exid, Major and Grade with '|', so the client must
                    // split on that character. The text reads as name(type-major), for example
                    // Midterm(Monthly-Science). Every part is HTML-encoded before insertion.
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>",
                        HttpUtility.HtmlEncode(Convert.ToString(item.Exid)),
                        HttpUtility.HtmlEncode(item.Exname),
                        HttpUtility.HtmlEncode(item.Extype),
                        HttpUtility.HtmlEncode(item.Major),
                        HttpUtility.HtmlEncode(Convert.ToString(item.Grade))
                        );
                }

                this.ExamOpts = sb.ToString();
            }
        }
    }
}
