/*
 * Shows the classes of one grade for the current academic year, and builds an option list of every
 * CtInfo record. The cgrade query value picks the grade and derives the cohort year from the
 * academic year. Classes of that year are loaded, reduced to those the account's role permits, and
 * bound to Repeater1.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using BLL;
using Entity;
using System.Text;

namespace ExameAnalysis.Pages
{
    public partial class HeadTcList : BasePage.BasePage
    {
        /// <summary>
        /// The cohort year is the academic year for the first grade, one less for G2 and two less
        /// for G3.
        /// </summary>
        public int Year { get; set; }
        public string CtOptions { get; set; }
        public string GradeName { get; set; }
        public string Grade { get; set; }
        public string SimpleGradeName { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                var cg = Request.QueryString["cgrade"];
                this.Grade = cg;
                // Without Ayinfo the year becomes 0 and the class query gets an empty Guid.
                this.Year = this.Ayinfo == null ? 0 : this.Ayinfo.Ayyear;
                this.GradeName = "高一年级<font color='gray'>(" + this.Year + "级)</font>";
                this.SimpleGradeName = "高一";
                // Any cgrade other than G2 or G3, including none, keeps the first-grade labels.
                // For example, Ayyear 2020 with G3 gives Year 2018 and the label 高三年级(2018级).
                if ("G2".Equals(cg))
                {
                    this.SimpleGradeName = "高二";
                    this.Year = this.Year - 1;
                    this.GradeName = "高二年级<font color='gray'>(" + this.Year + "级)</font>";
                }
                else if ("G3".Equals(cg))
                {
                    this.SimpleGradeName = "高三";
                    this.Year = this.Year - 2;
                    this.GradeName = "高三年级<font color='gray'>(" + this.Year + "级)</font>";
                }

                IList<ClassInfo> clsList = new List<ClassInfo>();
                ClBLL.Instance.GetList(ref clsList, Year, this.Ayinfo == null ? Guid.Empty : this.Ayinfo.Ayid);

                #region 班级权限控制
                IList<ClassInfo> clslist_accroot = new List<ClassInfo>();
                AccountInfo acc = (AccountInfo)Session["AccountInfo"];
                // acc is used without a null check, so a session account is required. Each branch
                // keeps a class whose Year equals the Grade of one of the role's permission
                // entries; roles outside these four see the full list.
                if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                {
                    foreach (GradeMasterInfo groleinfo in acc.Permissioninfo.GradeMasterList)
                    {
                        foreach (ClassInfo classinfo in clsList)
                        {
                            if (classinfo.Year.Equals(groleinfo.Grade)) clslist_accroot.Add(classinfo);
                        }
                    }
                    clsList = clslist_accroot;
                }
                else if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                {
                    foreach (GradeSubjectMasterInfo gradesubinfo in acc.Permissioninfo.GradeSubjectMasterList)
                    {
                        foreach (ClassInfo classinfo in clsList)
                        {
                            if (classinfo.Year.Equals(gradesubinfo.Grade)) clslist_accroot.Add(classinfo);
                        }
                    }
                    clsList = clslist_accroot;
                }
                else if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                {
                    foreach (NormalTeacher ntinfo in acc.Permissioninfo.NormalTeacherList)
                    {
                        foreach (ClassInfo classinfo in clsList)
                        {
                            // This branch adds each class at most once, even when several
                            // permission entries share a grade.
                            if (classinfo.Year.Equals(ntinfo.Grade) && !clslist_accroot.Contains(classinfo)) clslist_accroot.Add(classinfo);
                        }
                    }
                    clsList = clslist_accroot;
                }
                else if (acc.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                {
                    foreach (HeadTeacher ctinfo in acc.Permissioninfo.HeadTeacherList)
                    {
                        foreach (ClassInfo classinfo in clsList)
                        {
                            if (classinfo.Year.Equals(ctinfo.Grade)) clslist_accroot.Add(classinfo);
                        }
                    }
                    clsList = clslist_accroot;
                }
                #endregion

                // The repeater gets the filtered list, or the unfiltered one for other roles.
                this.Repeater1.DataSource = clsList;
                this.Repeater1.DataBind();


                IList<CtInfo> ctList = new List<CtInfo>();
                // The CtInfo list is not filtered by role. Each entry becomes an option valued
                // with its Ctid and labelled with its encoded name.
                CtBLL.Instance.GetCtList(ref ctList);
                StringBuilder sb = new StringBuilder("");
                foreach (CtInfo ctInfo in ctList)
                {
                    sb.AppendFormat("<option value='{0}'>{1}</option>", ctInfo.Ctid, HttpUtility.HtmlEncode(ctInfo.Ctname));
                }
                this.CtOptions = sb.ToString();
            }
        }
    }
}
