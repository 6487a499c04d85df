/*
 * Prepares the two selectors of the student score search page on first load. One is an exam
 * drop-down taken from ExamBLL.GetExamsBySaid for the current year and the signed-in user's code.
 * The other is a set of class checkboxes from ClBLL.GetAllClassByStcode for the same user code.
 * The two bind independently, and a failed lookup leaves its property unassigned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// StudentScoreSearch 的摘要说明
    /// </summary>
    public class StudentScoreSearch : BasePage.BasePage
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
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.BindExam(this.Ayinfo.Ayid);
                // This call uses only the user code, not the academic year.
                this.BindClass();
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(Guid ayid)
        {
            IList<ExamInfo> exlist = new List<ExamInfo>();
            // Exams are selected by year and by the signed-in user's code, so the list depends on
            // the account.
            if (ExamBLL.Instance.GetExamsBySaid(ayid, this.Accountinfo.Userinfo.UserCode, ref exlist))
            {
                StringBuilder sb = new StringBuilder("");
                foreach (ExamInfo pair in exlist)
                {
                    sb.AppendFormat("<option value='{0}|{3}|{4}'>{1}({2}-{3})</option>", pair.Exid, HttpUtility.HtmlEncode(pair.Exname), HttpUtility.HtmlEncode(pair.Extype), HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }

        /// <summary>
        /// 绑定班级
        /// </summary>
        public void BindClass()
        {
            int errorcode;
            IList<ClassInfo> classlist = new List<ClassInfo>();
            // On failure, errorcode is not inspected here, and ClassOpts stays unassigned.
            if (ClBLL.Instance.GetAllClassByStcode(this.Accountinfo.Userinfo.UserCode, ref classlist, out errorcode))
            {
                StringBuilder sb = new StringBuilder("");
                foreach (ClassInfo pair in classlist)
                {
                    // Every class checkbox starts checked and shares the name chkClass, so all
                    // classes are submitted unless the user unticks some. The label reads
                    // Clname(Ctname|Major), HTML-encoded.
                    sb.AppendFormat("<label><input type='checkbox' name='chkClass' checked='checked' value='{0}' />{1}({2}|{3})</label>", pair.Clid, HttpUtility.HtmlEncode(pair.Clname), HttpUtility.HtmlEncode(pair.Ctinfo.Ctname), HttpUtility.HtmlEncode(pair.Major));
                }
                this.ClassOpts = sb.ToString();
            }
        }
    }
}
