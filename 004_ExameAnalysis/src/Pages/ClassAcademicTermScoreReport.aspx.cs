/*
 * Builds the HTML option list for a grade dropdown. It loads the grades for the current academic
 * year, removes those the signed-in account may not see, and then concatenates one option per
 * remaining grade into GrOptions. A SchoolMaster account sees every grade. GradeMaster,
 * GradeSubjectMaster, HeadTeacher and NormalTeacher accounts keep only grades whose Year matches a
 * Grade in their own permission list. Any other role keeps every grade. The cgrade query value is
 * stored in Grade but takes no part in the filtering.
 */
using System;
using System.Collections.Generic;
using BLL;
using Entity;

namespace ExameAnalysis.Pages
{
    public class ClassAcademicTermScoreReport : BasePage.BasePage
    {
        public int Year { set; get; }
        public string CtOptions { get; set; }
        public string GrOptions { get; set; }
        public string GradeName { get; set; }
        public string Grade { get; set; }
        public string SimpleGradeName { get; set; }
        public string TcOpt { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // Ayinfo comes from the base page; when it is null, the year passed to
                // GradeBLL.Generate is 0.
                Year = Ayinfo == null ? 0 : Ayinfo.Ayyear;
                // The first option has an empty value, so the dropdown starts with no grade
                // chosen.
                GrOptions = "<option value=''>---选择年级---</option>";
                Grade = Request.QueryString["cgrade"];
                IList<GradeInfo> list = GradeBLL.Instance.Generate(Year);
                // Items are removed from the list while it is being indexed, so after a removal i
                // is decremented and the next ++i revisits the same slot, which now holds the
                // following grade. Example: grades with Year 7 and 8 and permitted grades {8}. At
                // i=0 the Year 7 grade is removed and i goes to -1, then back to 0. The Year 8
                // grade now sits at slot 0 and is kept.
                for (int i = 0; i < list.Count; ++i)
                {
                    GradeInfo item = list[i];
                    AccountInfo accountinfo = (AccountInfo)Session["AccountInfo"];
                    // Response.Redirect with one argument ends the response, so nothing below runs
                    // without a session account.
                    if (accountinfo == null) Response.Redirect("/Login.aspx");
                    if (!accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.SchoolMaster))
                    {
                        if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeMaster))
                        {
                            IList<int> glist = new List<int>();
                            // Collects the distinct Grade values from the account's
                            // GradeMasterList; each of the other role branches builds the same
                            // kind of set from its own list.
                            foreach (GradeMasterInfo gradeInfo in accountinfo.Permissioninfo.GradeMasterList)
                            {
                                if (!glist.Contains(gradeInfo.Grade)) glist.Add(gradeInfo.Grade);
                            }
                            if (!glist.Contains(item.Year))
                            {
                                list.Remove(item);
                                --i;
                            }
                        }
                        else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.GradeSubjectMaster))
                        {
                            IList<int> glist = new List<int>();
                            foreach (GradeSubjectMasterInfo gradeSubjectMasterInfo in accountinfo.Permissioninfo.GradeSubjectMasterList)
                            {
                                if (!glist.Contains(gradeSubjectMasterInfo.Grade)) glist.Add(gradeSubjectMasterInfo.Grade);
                            }
                            if (!glist.Contains(item.Year))
                            {
                                list.Remove(item);
                                --i;
                            }
                        }
                        else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.HeadTeacher))
                        {
                            IList<int> glist = new List<int>();
                            foreach (HeadTeacher teacher in accountinfo.Permissioninfo.HeadTeacherList)
                            {
                                if (!glist.Contains(teacher.Grade)) glist.Add(teacher.Grade);
                            }
                            if (!glist.Contains(item.Year))
                            {
                                list.Remove(item);
                                --i;
                            }
                        }
                        else if (accountinfo.Roleinfo.RoleType.Equals(RoleTypeEnum.NormalTeacher))
                        {
                            IList<int> glist = new List<int>();
                            foreach (NormalTeacher teacher in accountinfo.Permissioninfo.NormalTeacherList)
                            {
                                if (!glist.Contains(teacher.Grade)) glist.Add(teacher.Grade);
                            }
                            if (!glist.Contains(item.Year))
                            {
                                list.Remove(item);
                                --i;
                            }
                        }
                    }
                }

                foreach (var item in list)
                {
                    GrOptions = GrOptions + "<option value='" + item.Year + "' >" + item.GradeName + "</option>";
                }
            }
        }
    }
}
