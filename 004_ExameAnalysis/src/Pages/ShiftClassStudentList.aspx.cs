/*
 * Lists the first page of shift-class students, limited to the grades the account's role covers.
 * The role's permission entries are reduced to distinct grades and joined into a comma-separated
 * string. That string, page 1, the base page's PageSize and a null year go to the student query,
 * and the total match count goes to RecordCount for paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BLL;
using Entity;
using ExameAnalysis.BasePage;

namespace ExameAnalysis.Pages
{
    public partial class ShiftClassStudentList : BasePage.BasePage
    {
        /// <summary>
        /// Total matching rows across all pages, taken from the query's out count.
        /// </summary>
        public int RecordCount { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                IList<ShiftClassInfo> list = new List<ShiftClassInfo>();
                string grade = "";
                string year = null;
                int totalCount;

                // The account is used without a null check, so a session account is required.
                AccountInfo accountinfo = (AccountInfo)Session["AccountInfo"];
                //班级权限控制
                if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                {
                    IList<int> grlist = new List<int>();
                    foreach (GradeMasterInfo gradeinfo in accountinfo.Permissioninfo.GradeMasterList)
                    {
                        if (!grlist.Contains(gradeinfo.Grade)) grlist.Add(gradeinfo.Grade);
                    }
                    // Duplicates are skipped before joining, so grades 2019, 2019 and 2020 give
                    // "2019,2020".
                    grade = string.Join(",", grlist.Select(p => p.ToString()).ToArray());
                }
                else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                {
                    IList<int> grslist = new List<int>();
                    foreach (GradeSubjectMasterInfo grsinfo in accountinfo.Permissioninfo.GradeSubjectMasterList)
                    {
                        if (!grslist.Contains(grsinfo.Grade)) grslist.Add(grsinfo.Grade);
                    }
                    grade = string.Join(",", grslist.Select(p => p.ToString()).ToArray());
                }
                else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                {
                    IList<int> ctlist = new List<int>();
                    foreach (HeadTeacher cginfo in accountinfo.Permissioninfo.HeadTeacherList)
                    {
                        if (!ctlist.Contains(cginfo.Grade)) ctlist.Add(cginfo.Grade);
                    }
                    grade = string.Join(",", ctlist.Select(p => p.ToString()).ToArray());
                }
                else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                {
                    IList<int> ntlist = new List<int>();
                    foreach (NormalTeacher ntinfo in accountinfo.Permissioninfo.NormalTeacherList)
                    {
                        if (!ntlist.Contains(ntinfo.Grade)) ntlist.Add(ntinfo.Grade);
                    }
                    grade = string.Join(",", ntlist.Select(p => p.ToString()).ToArray());
                }

                // Roles outside the four branches, such as Student, pass grade as an empty string.
                if (StuBLL.Instance.GetPagedShiftClassStudent(ref list, 1, this.PageSize, out totalCount, grade, year))
                {
                    this.Repeater1.DataSource = list;
                    this.Repeater1.DataBind();
                }
                // The out count is assigned even when the query returns false, while the repeater
                // is bound only on success.
                this.RecordCount = totalCount;
            }
        }
    }
}
