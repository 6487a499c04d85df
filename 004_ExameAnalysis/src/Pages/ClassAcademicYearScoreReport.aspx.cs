/*
 * Builds the grade drop-down for the class academic-year score report on first load. Grades come
 * from GradeBLL for the base page's academic year and are cut down to those the signed-in account
 * may see. They are then concatenated into GrOptions after an empty placeholder option. The cgrade
 * query value is HTML-encoded into Grade for the markup.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// ClassAcademicYearScoreReport 的摘要说明
    /// </summary>
    public class ClassAcademicYearScoreReport : BasePage.BasePage
    {

        /// <summary>
        /// 左侧栏学年
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// CtOptions 的摘要说明
        /// </summary>
        public string CtOptions { get; set; }

        /// <summary>
        /// 年级选项
        /// </summary>
        public string GrOptions { get; set; }

        /// <summary>
        /// 班级年级名
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 班级年级
        /// </summary>
        public string Grade { get; set; }

        /// <summary>
        /// 班级年级名(简)
        /// </summary>
        public string SimpleGradeName { get; set; }

        /// <summary>
        /// TcOpt 的摘要说明
        /// </summary>
        public string TcOpt { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // 初始化年级学年
                this.Year = this.Ayinfo == null ? 0 : this.Ayinfo.Ayyear;
                this.GrOptions = "<option value=''>---选择年级---</option>";
                string cgrade = this.Request.QueryString["cgrade"];
                this.Grade = HttpUtility.HtmlEncode(cgrade);
                // When the base page has no academic year, Year falls back to 0 and Generate
                // receives 0.
                IList<GradeInfo> gList = GradeBLL.Instance.Generate(this.Year);
                for (int i = 0; i < gList.Count; i++)
                {
                    GradeInfo item = gList[i];
                    // The session account is read once per grade inside the loop.
                    // Response.Redirect with only a URL ends the response, so the role checks
                    // below do not run with a null account.
                    AccountInfo ment = (AccountInfo)Session["AccountInfo"];
                    if (ment == null)
                    {
                        this.Response.Redirect("/Login.aspx");
                    }
                    // School masters keep every grade. The four roles tested below keep only
                    // grades whose Year is in their own permission list. Any other role type
                    // leaves the list as it is.
                    if (!ment.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            IList<int> grades = new List<int>();
                            // A grade is added once even if several permission entries name it;
                            // only membership is tested afterwards.
                            foreach (GradeMasterInfo info in ment.Permissioninfo.GradeMasterList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Year))
                            {
                                // Removing shifts later items down one slot, so i is decremented
                                // and the same index is checked again. Example: years 2021, 2022,
                                // 2023 with {2022} permitted. At i=0, 2021 is removed and i goes
                                // to -1 and back to 0, where 2022 stays. At i=1, 2023 is removed
                                // and i goes back to 0. The next pass makes i 1, which equals the
                                // count, so the loop ends with one grade.
                                gList.Remove(item);
                                i--;
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            IList<int> grades = new List<int>();
                            // Same grade filter, using the grade-subject-master permission list.
                            foreach (GradeSubjectMasterInfo info in ment.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Year))
                            {
                                gList.Remove(item);
                                i--;
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> grades = new List<int>();
                            // Same grade filter, using the head-teacher permission list.
                            foreach (HeadTeacher info in ment.Permissioninfo.HeadTeacherList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Year))
                            {
                                gList.Remove(item);
                                i--;
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> grades = new List<int>();
                            // Same grade filter, using the normal-teacher permission list.
                            foreach (NormalTeacher info in ment.Permissioninfo.NormalTeacherList)
                            {
                                if (!grades.Contains(info.Grade))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if (!grades.Contains(item.Year))
                            {
                                gList.Remove(item);
                                i--;
                            }
                        }
                    }
                }
                foreach (GradeInfo item in gList)
                {
                    // Each option's value is the grade Year and its text is GradeName. Options
                    // follow the placeholder, whose empty value stands for no grade chosen.
                    this.GrOptions = this.GrOptions + "<option value='" + item.Year + "' >" + item.GradeName + "</option>";
                }
            }
        }
    }
}
