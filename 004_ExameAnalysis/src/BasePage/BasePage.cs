/*
 * Base class for the site's pages. Before the page lifecycle starts, it sends any request with no
 * logged-in account in session to the login page. It also exposes lookups that derived pages
 * share. The current AyInfo and the two type lists are kept in the application-wide HttpRuntime
 * cache, so one load serves every user until the entry is evicted. The type lists are read from
 * XML files under ~/Config and cached with a file dependency, so editing a file refreshes its list
 * on the next access.
 */
using System;
using System.Web;
using System.Web.UI;
using BLL;
using Entity;
using System.Xml;
using System.Configuration;
using System.Web.Caching;


namespace ExameAnalysis.BasePage
{
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// 自学年
        /// </summary>
        public AyInfo Ayinfo
        {
            get {
                // Read-through cache: the first access after start or eviction calls AyBLL and
                // stores the result under "AyInfo". A null result is not stored, so the lookup is
                // retried on every access until one succeeds.
                AyInfo ayinfo= (AyInfo)HttpRuntime.Cache["AyInfo"];
                if (ayinfo == null) {
                    ayinfo = AyBLL.Instance.GetCurrentAyinfo();
                    if (ayinfo != null) HttpRuntime.Cache["AyInfo"] = ayinfo;
                }
                return ayinfo;
            }
        }
        /// <summary>
        /// 一次要显示的记录数 
        /// </summary>
        public int PageSize
        {
            get { 
                int ps = 10;
                // Parsed from the PageSize appSettings entry on every access; nothing is cached.
                int.TryParse(ConfigurationManager.AppSettings["PageSize"], out ps);

                return ps;
            }
        }
        /// <summary>
        /// 试卷类型
        /// </summary>
        public string[] ClassType
        {
            get
            {
                // Same read-through pattern as Ayinfo, keyed "ClassType". The array is one
                // instance shared by all requests, so callers must not modify its elements.
                string[] aryclasstype = (string[])HttpRuntime.Cache["ClassType"];
                if (aryclasstype == null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Server.MapPath("~/Config/Web.ClassType.config"));
                    XmlNode objRootNode = doc.DocumentElement;
                    //根据XML结构得到相应的值
                    XmlNodeList objClassTypeNodes = objRootNode.SelectNodes("/ClassType/type");
                    aryclasstype = new string[objClassTypeNodes.Count];
                    for (int i = 0; i < objClassTypeNodes.Count; i++)
                    {
                        aryclasstype[i] = objClassTypeNodes[i].InnerText.Trim();
                    }
                    HttpRuntime.Cache["ClassType"] = aryclasstype;
                    CacheDependency fileDependency = new CacheDependency(Server.MapPath("~/Config/Web.ClassType.config"));
                    // Insert replaces the entry just set by the indexer with one tied to the
                    // config file. A change to the file then evicts the list, and the next access
                    // reloads it.
                    HttpRuntime.Cache.Insert("ClassType", aryclasstype, fileDependency);
                }
                return aryclasstype;
            }
        }

        /// <summary>
        /// 考试类型
        /// </summary>
        public string[] ExamType
        {
            get {
                // Same pattern as ClassType, but read from Web.ExamType.config's /ExamType/type
                // elements and cached under "ExamType".
                string[] examtype = (string[])HttpRuntime.Cache["ExamType"];
                if (examtype == null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Server.MapPath("~/Config/Web.ExamType.config"));
                    XmlNode objRootNode = doc.DocumentElement;
                    //根据XML结构得到相应的值
                    XmlNodeList objExamTypeNodes = objRootNode.SelectNodes("/ExamType/type");
                    examtype = new string[objExamTypeNodes.Count];
                    for (int i = 0; i < objExamTypeNodes.Count; i++)
                    {
                        examtype[i] = objExamTypeNodes[i].InnerText.Trim();
                    }
                    HttpRuntime.Cache["ExamType"] = examtype;
                    CacheDependency fileDependency = new CacheDependency(Server.MapPath("~/Config/Web.ExamType.config"));
                    HttpRuntime.Cache.Insert("ExamType", examtype, fileDependency);
                }
                return examtype;
            }
        }

        public AccountInfo Accountinfo
        {
            get
            {
                // Null when no one is logged in. OnPreInit redirects such requests away from every
                // page except Login.aspx before Page_Load runs.
                return (AccountInfo)Session["AccountInfo"];
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            // This runs before any other page event. With endResponse true, the redirect ends the
            // request. Login.aspx is matched by path suffix and exempted, otherwise the login page
            // would keep redirecting to itself.
            Entity.AccountInfo accountinfo= (Entity.AccountInfo)Session["AccountInfo"];
            if (accountinfo == null && !Request.Url.AbsolutePath.EndsWith("/Login.aspx")) {
                Response.Redirect("/Login.aspx", true);
            }
            base.OnPreInit(e);
        }

        private void CheckRegistration()
        {


            System.Collections.Specialized.NameValueCollection config = ConfigurationManager.GetSection("RegistratorConfiguration") as System.Collections.Specialized.NameValueCollection;
            String RegistrationCode = config["RegistrationCode"];
            Common.SoftReg.SoftReg sr = new Common.SoftReg.SoftReg();


            if (sr.getRNum() == null || !Common.Encrypt.EncryptStringHelper.EncryptStringBySHA1(sr.getRNum() + "wc").Equals(RegistrationCode))
            {
                Response.Redirect("~/RegisterSoft.aspx", true);
            }

        }
    }
}
