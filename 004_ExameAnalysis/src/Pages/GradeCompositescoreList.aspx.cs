/*
 * Builds the HTML option list of the current academic year's exams, filtered by the signed-in
 * account's role. Page_Load calls BindExam only on the first request and passes Ayinfo.Ayid from
 * the base page. BindExam loads the exams through ExamBLL, removes those outside the account's
 * permitted grades and leaves the markup in ExamOpts for the page to render.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Entity;
using System.Collections.Generic;
using Common;
using System.Text;

namespace ExameAnalysis.Pages
{
    public class GradeCompositescoreList : ExameAnalysis.BasePage.BasePage
    {
        /// <summary>
        /// Holds the option markup built by BindExam. It stays null before BindExam runs and when
        /// the exam lookup reports failure.
        /// </summary>
        public String ExamOpts
        {
            get;
            set;
        }
        public String SubjectOpts {
            get;
            set;
        }
        public String ClassOpts
        {
            get;
            set;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // A new page instance serves each request, so on a postback ExamOpts is not
                // rebuilt and stays null.
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// Fills ExamOpts from the exams of the given academic year. When GetExamByAyid returns
        /// false, nothing is built and ExamOpts keeps its previous value.
        /// </summary>
        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> examlist = new List<ExamInfo>();
            int errorcode;
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, examlist, out errorcode))
            {
                StringBuilder sbf = new StringBuilder("");

                // The list is filtered in place. Removing the exam at index i shifts the next exam
                // into i, so i-- makes the loop look at that index again. Example: with exams for
                // grades 1, 2 and 3 and a grade master of grade 2, the grade 1 exam is removed at
                // i = 0, i drops to -1 and then returns to 0, and the loop now sees the grade 2
                // exam.
                for (int i = 0; i < examlist.Count; i++)
                {
                    ExamInfo exam = examlist[i];
                    AccountInfo account = (AccountInfo)this.Session["AccountInfo"];
                    // School masters keep every exam. The four roles tested below keep only exams
                    // whose grade appears in their own permission entries. Any other role matches
                    // no branch and also keeps every exam.
                    if (!account.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            // The grades are collected again for each exam. Only membership
                            // matters to the Contains test, so the duplicate check just keeps the
                            // list short.
                            IList<Int32> gradelist = new List<Int32>();
                            foreach (GradeMasterInfo master in account.Permissioninfo.GradeMasterList)
                            {
                                if (!gradelist.Contains(master.Grade))
                                {
                                    gradelist.Add(master.Grade);
                                }
                            }
                            if (!gradelist.Contains(exam.Grade))
                            {
                                examlist.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            // This is the same grade test, built from the account's grade-subject
                            // master entries.
                            IList<Int32> gradelist = new List<Int32>();
                            foreach (GradeSubjectMasterInfo master in account.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!gradelist.Contains(master.Grade))
                                {
                                    gradelist.Add(master.Grade);
                                }
                            }
                            if (!gradelist.Contains(exam.Grade))
                            {
                                examlist.Remove(exam);
                                i--;
                            }
                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            // This is the same grade test, built from the account's head teacher
                            // entries.
                            IList<Int32> gradelist = new List<Int32>();
                            foreach (HeadTeacher master in account.Permissioninfo.HeadTeacherList)
                            {
                                if (!gradelist.Contains(master.Grade))
                                {
                                    gradelist.Add(master.Grade);
                                }
                            }
                            if (!gradelist.Contains(exam.Grade))
                            {
                                examlist.Remove(exam);
                                i--;
                            }

                        }
                        else if (account.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            // This is the same grade test, built from the account's normal teacher
                            // entries.
                            IList<Int32> gradelist = new List<Int32>();
                            foreach (NormalTeacher master in account.Permissioninfo.NormalTeacherList)
                            {
                                if (!gradelist.Contains(master.Grade))
                                {
                                    gradelist.Add(master.Grade);
                                }
                            }
                            if (!gradelist.Contains(exam.Grade))
                            {
                                examlist.Remove(exam);
                                i--;
                            }

                        }
                    }

                }

                // Each option's value joins exam id, major and grade with '|', and its text reads
                // name(type-major). Name, type and major are HTML-encoded; the id and grade are
                // written as they are. Example: an exam of grade 3 with major X gets the value
                // '<id>|X|3'.
                foreach (ExamInfo ex in examlist)
                {
                    sbf.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", ex.Exid, HttpUtility.HtmlEncode(ex.Exname), HttpUtility.HtmlEncode(ex.Extype),HttpUtility.HtmlEncode(ex.Major),ex.Grade);
                }
                this.ExamOpts = sbf.ToString();
            }
        }
    }
}
