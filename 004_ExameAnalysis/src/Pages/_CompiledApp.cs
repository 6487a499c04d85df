namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// DefaultToHeadTeacher 的摘要说明
    /// </summary>
    public class DefaultToHeadTeacher : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.IsPostBack == false))
            {
                Entity.AccountInfo ment = ((Entity.AccountInfo)(Session["AccountInfo"]));
                if ((ment == null))
                {
                    this.Response.Redirect("/Login.aspx");
                    return;
                }
                Entity.RoleTypeEnum roleType = ment.Roleinfo.RoleType;
                if ((roleType != Entity.RoleTypeEnum.HeadTeacher))
                {
                    this.Response.Redirect("/Login.aspx", true);
                }
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// ClassTrackingAnalysis 的摘要说明
    /// </summary>
    public class ClassTrackingAnalysis : ExameAnalysis.BasePage.BasePage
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
        /// 科目选项
        /// </summary>
        public string SubjectOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(System.Guid ayid)
        {
            System.Collections.Generic.IList<Entity.ExamInfo> exlist = new System.Collections.Generic.List<Entity.ExamInfo>();
            int recordCount;
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, exlist, out recordCount))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                for (int i = 0; (i < exlist.Count); i = (i + 1))
                {
                    Entity.ExamInfo item = exlist[i];
                    Entity.AccountInfo ment = ((Entity.AccountInfo)(Session["AccountInfo"]));
                    if ((ment == null))
                    {
                        this.Response.Redirect("/Login.aspx");
                    }
                    if ((ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.SchoolMaster) == false))
                    {
                        if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeMasterInfo info in ment.Permissioninfo.GradeMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeSubjectMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeSubjectMasterInfo info in ment.Permissioninfo.GradeSubjectMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.HeadTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.HeadTeacher info in ment.Permissioninfo.HeadTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.NormalTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.NormalTeacher info in ment.Permissioninfo.NormalTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                    }
                }
                foreach (Entity.ExamInfo pair in exlist)
                {
                    sb.AppendFormat("<option value=\'{0}\'>{1}({2}-{3})</option>", pair.Exid, System.Web.HttpUtility.HtmlEncode(pair.Exname), System.Web.HttpUtility.HtmlEncode(pair.Extype), System.Web.HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// ClassComplexscoreList 的摘要说明
    /// </summary>
    public class ClassComplexscoreList : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.IsPostBack == false))
            {
                Entity.AccountInfo ment = ((Entity.AccountInfo)(Session["AccountInfo"]));
                if ((ment == null))
                {
                    this.Response.Redirect("/Login.aspx");
                }
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// ClassAcademicYearScoreReport 的摘要说明
    /// </summary>
    public class ClassAcademicYearScoreReport : ExameAnalysis.BasePage.BasePage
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
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                // 初始化年级学年
                this.Year = ((this.Ayinfo == null) 
                            ? 0 
                            : this.Ayinfo.Ayyear);
                this.GrOptions = "<option value=\'\'>---选择年级---</option>";
                string cgrade = this.Request.QueryString["cgrade"];
                this.Grade = System.Web.HttpUtility.HtmlEncode(cgrade);
                System.Collections.Generic.IList<Entity.GradeInfo> gList = BLL.GradeBLL.Instance.Generate(this.Year);
                for (int i = 0; (i < gList.Count); i = (i + 1))
                {
                    Entity.GradeInfo item = gList[i];
                    Entity.AccountInfo ment = ((Entity.AccountInfo)(Session["AccountInfo"]));
                    if ((ment == null))
                    {
                        this.Response.Redirect("/Login.aspx");
                    }
                    if ((ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.SchoolMaster) == false))
                    {
                        if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeMasterInfo info in ment.Permissioninfo.GradeMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Year) == false))
                            {
                                gList.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeSubjectMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeSubjectMasterInfo info in ment.Permissioninfo.GradeSubjectMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Year) == false))
                            {
                                gList.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.HeadTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.HeadTeacher info in ment.Permissioninfo.HeadTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Year) == false))
                            {
                                gList.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.NormalTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.NormalTeacher info in ment.Permissioninfo.NormalTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Year) == false))
                            {
                                gList.Remove(item);
                                i = (i - 1);
                            }
                        }
                    }
                }
                foreach (Entity.GradeInfo item in gList)
                {
                    this.GrOptions = (this.GrOptions + "<option value=\'" 
                                + (item.Year + ("\' >" + (item.GradeName + "</option>"))));
                }
            }
        }
    }
}

namespace ExameAnalysis.Pages.ChartPages {
    
    
    /// <summary>
    /// StudentCompositeTrackingAnalysisChart 的摘要说明
    /// </summary>
    public class StudentCompositeTrackingAnalysisChart : System.Web.UI.Page {
        
        /// <summary>
        /// Head1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Exids 的摘要说明
        /// </summary>
        public string Exids { get; set; }
        
        /// <summary>
        /// Stids 的摘要说明
        /// </summary>
        public string Stids { get; set; }
        
        /// <summary>
        /// Subname 的摘要说明
        /// </summary>
        public string Subname { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e) {
            if ((this.Page.IsPostBack == false)) {
                this.Exids = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["exids"]);
                this.Stids = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["stids"]);
                this.Subname = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["subname"]);
            }
        }
    }
}

namespace ExameAnalysis.Pages.ChartPages {
    
    
    /// <summary>
    /// ExamSubjectAnalysisChart 的摘要说明
    /// </summary>
    public class ExamSubjectAnalysisChart : System.Web.UI.Page {
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Ayid 的摘要说明
        /// </summary>
        public string Ayid { get; set; }
        
        /// <summary>
        /// Exid 的摘要说明
        /// </summary>
        public string Exid { get; set; }
        
        /// <summary>
        /// Exname 的摘要说明
        /// </summary>
        public string Exname { get; set; }
        
        /// <summary>
        /// Clids 的摘要说明
        /// </summary>
        public string Clids { get; set; }

        /// <summary>
        /// Subid 的摘要说明
        /// </summary>
        public string Subid { get; set; }
        
        /// <summary>
        /// Subname 的摘要说明
        /// </summary>
        public string Subname { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e) {
            if ((this.Page.IsPostBack == false)) {
                this.Ayid = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["ayid"]);
                this.Exid = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["exid"]);
                this.Exname = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["exname"]);
                this.Clids = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["clids"]);
                this.Subid = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["subid"]);
                this.Subname = System.Web.HttpUtility.HtmlEncode(this.Request.QueryString["subname"]);
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// AyList 的摘要说明
    /// </summary>
    public class AyList1 : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Repeater1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Repeater Repeater1;

        /// <summary>
        /// 记录数量
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// 参考学年选项
        /// </summary>
        public string ReferenceOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                if (((Entity.AccountInfo)(Session["AccountInfo"]) == null))
                {
                    this.Response.Redirect("/Login.aspx");
                }
                System.Collections.Generic.IList<Entity.AyInfo> ayList = new System.Collections.Generic.List<Entity.AyInfo>();
                int recordCount;
                if (BLL.AyBLL.Instance.GetPagedAyList(ref ayList, 1, this.PageSize, out recordCount))
                {
                    this.Repeater1.DataSource = ayList;
                    this.Repeater1.DataBind();
                }
                this.RecordCount = recordCount;
                // 绑定学年，取得学年信息
                System.Collections.Generic.IList<Entity.AyInfo> ayinfos = new System.Collections.Generic.List<Entity.AyInfo>();
                if (BLL.AyBLL.Instance.GetNotCurrentAyList(ref ayinfos))
                {
                    foreach (Entity.AyInfo info in ayinfos)
                    {
                        this.ReferenceOpts = ((((this.ReferenceOpts + "<option value=\'") 
                                    + (info.Ayid + ("\'>" + (System.Web.HttpUtility.HtmlEncode(info.Ayname) + (System.Web.HttpUtility.HtmlEncode(info.Ayterm) + "</option>")))))));
                    }
                }
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// AmysqlLeft 的摘要说明
    /// </summary>
    public class AmysqlLeft : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (((this.IsPostBack == false) 
                        && ((Entity.AccountInfo)(Session["AccountInfo"]) == null)))
            {
                this.Response.Redirect("/Login.aspx");
            }
        }
    }
}

namespace ExameAnalysis {
    
    
    public class SiteMaster : System.Web.UI.MasterPage {
        
        /// <summary>
        /// HeadContent 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        
        /// <summary>
        /// MasterPageScriptManager 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.ScriptManager MasterPageScriptManager;
        
        /// <summary>
        /// HeadLoginView 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.LoginView HeadLoginView;
        
        /// <summary>
        /// HeadHomeLink 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlAnchor HeadHomeLink;
        
        /// <summary>
        /// HeadAboutLink 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlAnchor HeadAboutLink;
        
        /// <summary>
        /// MainContent 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// T1 的摘要说明
    /// </summary>
    public class T1 : System.Web.UI.Page {
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e) {
            Common.Loggers.Logger.LogError("测试生成错误信息");
            Common.Loggers.Logger.Debug("测试生成调试信息");
            Common.Loggers.Logger.LogInfo("测试生成日志记录信息");
            try {
                decimal d = new decimal(5);
                decimal f = new decimal(5) / (5 - d); 
            }
            catch(System.Exception ex) {
                Common.Loggers.Logger.LogError(ex.Source + "              " + ex.Message + "              " + ex.StackTrace);
                throw;
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// StudentScoreSearch 的摘要说明
    /// </summary>
    public class StudentScoreSearch : ExameAnalysis.BasePage.BasePage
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
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                this.BindExam(this.Ayinfo.Ayid);
                this.BindClass();
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(System.Guid ayid)
        {
            System.Collections.Generic.IList<Entity.ExamInfo> exlist = new System.Collections.Generic.List<Entity.ExamInfo>();
            if (BLL.ExamBLL.Instance.GetExamsBySaid(ayid, this.Accountinfo.Userinfo.UserCode, ref exlist))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                foreach (Entity.ExamInfo pair in exlist)
                {
                    sb.AppendFormat("<option value=\'{0}|{3}|{4}\'>{1}({2}-{3})</option>", pair.Exid, System.Web.HttpUtility.HtmlEncode(pair.Exname), System.Web.HttpUtility.HtmlEncode(pair.Extype), System.Web.HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }

        /// <summary>
        /// 绑定班级
        /// </summary>
        public void BindClass()
        {
            int recordCount;
            System.Collections.Generic.IList<Entity.ClassInfo> classlist = new System.Collections.Generic.List<Entity.ClassInfo>();
            if (BLL.ClBLL.Instance.GetAllClassByStcode(this.Accountinfo.Userinfo.UserCode, ref classlist, out recordCount))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                foreach (Entity.ClassInfo pair in classlist)
                {
                    sb.AppendFormat("<label><input type=\'checkbox\' name=\'chkClass\' checked=\'checked\' value=\'{0}\' />{1}({2}|{3})</label>", pair.Clid, System.Web.HttpUtility.HtmlEncode(pair.Clname), System.Web.HttpUtility.HtmlEncode(pair.Ctinfo.Ctname), System.Web.HttpUtility.HtmlEncode(pair.Major));
                }
                this.ClassOpts = sb.ToString();
            }
        }
    }
}

namespace ExameAnalysis.Pages.QuickReports {
    
    
    /// <summary>
    /// PercentileScoreReport 的摘要说明
    /// </summary>
    public class PercentileScoreReport : ExameAnalysis.BasePage.BasePage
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
        /// 科目选项
        /// </summary>
        public string SubjectOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(System.Guid ayid)
        {
            System.Collections.Generic.IList<Entity.ExamInfo> exlist = new System.Collections.Generic.List<Entity.ExamInfo>();
            int recordCount;
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, exlist, out recordCount))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                for (int i = 0; (i < exlist.Count); i = (i + 1))
                {
                    Entity.ExamInfo item = exlist[i];
                    Entity.AccountInfo ment = ((Entity.AccountInfo)(Session["AccountInfo"]));
                    if ((ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.SchoolMaster) == false))
                    {
                        if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeMasterInfo info in ment.Permissioninfo.GradeMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeSubjectMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeSubjectMasterInfo info in ment.Permissioninfo.GradeSubjectMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.HeadTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.HeadTeacher info in ment.Permissioninfo.HeadTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.NormalTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.NormalTeacher info in ment.Permissioninfo.NormalTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                    }
                }
                foreach (Entity.ExamInfo pair in exlist)
                {
                    sb.AppendFormat("<option value=\'{0}|{3}|{4}\'>{1}({2}-{3})</option>", pair.Exid, System.Web.HttpUtility.HtmlEncode(pair.Exname), System.Web.HttpUtility.HtmlEncode(pair.Extype), System.Web.HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// NoticeList 的摘要说明
    /// </summary>
    public class NoticeList : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Repeater1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Repeater Repeater1;
        
        /// <summary>
        /// RecordCount 的摘要说明
        /// </summary>
        public int RecordCount { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                System.Collections.Generic.IList<Entity.NoticeInfo> holderModelList = new System.Collections.Generic.List<Entity.NoticeInfo>();
                int recordCount = 0;
                BLL.NoticeBLL.Instance.GetPagedNoticeList(ref holderModelList, 1, this.PageSize, out recordCount);
                this.RecordCount = recordCount;
                this.Repeater1.DataSource = holderModelList;
                this.Repeater1.DataBind();
            }
        }
    }
}

namespace ExameAnalysis.Pages.IframePages {
    
    
    /// <summary>
    /// ExportClassCompositeScoreReport 的摘要说明
    /// </summary>
    public class ExportClassCompositeScoreReport : System.Web.UI.Page {
        
        /// <summary>
        /// Head1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// Ayid 的摘要说明
        /// </summary>
        public string Ayid { get; set; }
        
        /// <summary>
        /// Year 的摘要说明
        /// </summary>
        public string Year { get; set; }
        
        /// <summary>
        /// Exname 的摘要说明
        /// </summary>
        public string Exname { get; set; }
        
        /// <summary>
        /// Exid 的摘要说明
        /// </summary>
        public string Exid { get; set; }
        
        /// <summary>
        /// Subname 的摘要说明
        /// </summary>
        public string Subname { get; set; }
        
        /// <summary>
        /// Subid 的摘要说明
        /// </summary>
        public string Subid { get; set; }
        
        /// <summary>
        /// Clid 的摘要说明
        /// </summary>
        public string Clid { get; set; }
        
        /// <summary>
        /// Clname 的摘要说明
        /// </summary>
        public string Clname { get; set; }
        
        /// <summary>
        /// Kpi 的摘要说明
        /// </summary>
        public string Kpi { get; set; }
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e) {
            if ((this.Page.IsPostBack == false)) {
                this.Ayid = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["ayid"]);
                this.Year = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["year"]);
                this.Exname = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["exname"]);
                this.Exid = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["exid"]);
                this.Subid = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["subid"]);
                this.Subname = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["subname"]);
                this.Clid = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["clid"]);
                this.Clname = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["clname"]);
                this.Kpi = System.Web.HttpUtility.HtmlEncode(this.Context.Request.QueryString["kpi"]);
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// GradeComplexscoreList 的摘要说明
    /// </summary>
    public class GradeComplexscoreList : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// AmysqlTag 的摘要说明
    /// </summary>
    public class AmysqlTag : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (((this.IsPostBack == false) 
                        && ((Entity.AccountInfo)(Session["AccountInfo"]) == null)))
            {
                this.Response.Redirect("/Login.aspx");
            }
        }
    }
}

namespace ExameAnalysis {
    
    
    /// <summary>
    /// Login 的摘要说明
    /// </summary>
    public class Login : ExameAnalysis.BasePage.BasePage {
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// SetSchoolMaster 的摘要说明
    /// </summary>
    public class SetSchoolMaster : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// 校级管理人员选项
        /// </summary>
        public string SchoolMasterOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.IsPostBack == false))
            {
                System.Collections.Generic.IList<Entity.SchoolMasterInfo> smList = new System.Collections.Generic.List<Entity.SchoolMasterInfo>();
                // 取得学校管理人员权限
                if (BLL.TcBLL.Instance.GetCurrentSchoolMasterList(ref smList, this.Ayinfo.Ayid))
                {
                    foreach (Entity.SchoolMasterInfo info in smList)
                    {
                        this.SchoolMasterOpts = (this.SchoolMasterOpts + ("<option value=\'" 
                                    + (System.Web.HttpUtility.HtmlEncode(info.UserCode) + ("\' >(" 
                                        + (System.Web.HttpUtility.HtmlEncode(info.UserCode) + (")" 
                                            + (System.Web.HttpUtility.HtmlEncode(info.UserName) + "</option>")))))));
                    }
                }
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// SetGradeMaster 的摘要说明
    /// </summary>
    public class SetGradeMaster : ExameAnalysis.BasePage.BasePage
    {

        /// <summary>
        /// 年级选项
        /// </summary>
        public string GrOptions { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                this.GrOptions = "<option value=\'\'>---选择年级---</option>";
                System.Collections.Generic.IList<Entity.GradeInfo> gList = BLL.GradeBLL.Instance.Generate(this.Ayinfo.Ayyear);
                foreach (Entity.GradeInfo item in gList)
                {
                    this.GrOptions = (this.GrOptions + "<option value=\'" 
                                + (item.Year + ("\' >" + (item.GradeName + "</option>"))));
                }
            }
        }
    }
}

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// ScoreCalculate 的摘要说明
    /// </summary>
    public class ScoreCalculate : ExameAnalysis.BasePage.BasePage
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
        /// 科目选项
        /// </summary>
        public string SubjectOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(System.Guid ayid)
        {
            System.Collections.Generic.IList<Entity.ExamInfo> exlist = new System.Collections.Generic.List<Entity.ExamInfo>();
            int recordCount;
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, exlist, out recordCount))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                foreach (Entity.ExamInfo pair in exlist)
                {
                    sb.AppendFormat("<option value=\'{0}|{3}|{4}\'>{1}({2}-{3})</option>", pair.Exid, System.Web.HttpUtility.HtmlEncode(pair.Exname), System.Web.HttpUtility.HtmlEncode(pair.Extype), System.Web.HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }
    }
}

namespace ExameAnalysis.Pages.QuickReports {
    
    
    /// <summary>
    /// ScoreDistributionReport 的摘要说明
    /// </summary>
    public class ScoreDistributionReport : ExameAnalysis.BasePage.BasePage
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
        /// 科目选项
        /// </summary>
        public string SubjectOpts { get; set; }

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if ((this.Page.IsPostBack == false))
            {
                this.BindExam(this.Ayinfo.Ayid);
            }
        }

        /// <summary>
        /// 绑定考试
        /// </summary>
        /// <param name="ayid">学年ID</param>
        public void BindExam(System.Guid ayid)
        {
            System.Collections.Generic.IList<Entity.ExamInfo> exlist = new System.Collections.Generic.List<Entity.ExamInfo>();
            int recordCount;
            if (BLL.ExamBLL.Instance.GetExamByAyid(ayid, exlist, out recordCount))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("");
                for (int i = 0; (i < exlist.Count); i = (i + 1))
                {
                    Entity.ExamInfo item = exlist[i];
                    Entity.AccountInfo ment = ((Entity.AccountInfo)(Session["AccountInfo"]));
                    if ((ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.SchoolMaster) == false))
                    {
                        if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeMasterInfo info in ment.Permissioninfo.GradeMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.GradeSubjectMaster))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.GradeSubjectMasterInfo info in ment.Permissioninfo.GradeSubjectMasterList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.HeadTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.HeadTeacher info in ment.Permissioninfo.HeadTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                        else if (ment.Roleinfo.RoleType.Equals(Entity.RoleTypeEnum.NormalTeacher))
                        {
                            System.Collections.Generic.IList<int> grades = new System.Collections.Generic.List<int>();
                            foreach (Entity.NormalTeacher info in ment.Permissioninfo.NormalTeacherList)
                            {
                                if ((grades.Contains(info.Grade) == false))
                                {
                                    grades.Add(info.Grade);
                                }
                            }
                            if ((grades.Contains(item.Grade) == false))
                            {
                                exlist.Remove(item);
                                i = (i - 1);
                            }
                        }
                    }
                }
                foreach (Entity.ExamInfo pair in exlist)
                {
                    sb.AppendFormat("<option value=\'{0}|{3}|{4}\'>{1}({2}-{3})</option>", pair.Exid, System.Web.HttpUtility.HtmlEncode(pair.Exname), System.Web.HttpUtility.HtmlEncode(pair.Extype), System.Web.HttpUtility.HtmlEncode(pair.Major), pair.Grade);
                }
                this.ExamOpts = sb.ToString();
            }
        }
    }
}
