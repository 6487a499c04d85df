/*
 * AJAX endpoint for system setup. Action SetSchoolType writes the posted strategy into the
 * GradeStrategyClass entry of ~/Config/Web.AppSettings.config and creates roles for the grade list
 * through GenerateRoles. It then unloads the AppDomain so the application restarts with the new
 * setting. It writes "0" on success and "1" if any step throws.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Entity;
using System.Xml;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// 系统配置ashx的摘要说明
    /// </summary>
    public class Setup : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            #region 会话验证
            AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
            // A missing account throws unless the path ends in /Login.aspx. The message in
            // Data["msg"] includes the session timeout in minutes.
            if (account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex = new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw ex;
            }

            #endregion

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            if ("SetSchoolType".Equals(action))
            {
                SetSchoolType(context);
            }
        }

        /// <summary>
        /// 设定学校类型
        /// </summary>
        /// <param name="context"></param>
        private void SetSchoolType(HttpContext context)
        {
            try
            {
                string strategy = context.Request.Form["strategy"];
                #region 写入配置文件
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(context.Server.MapPath("~/Config/Web.AppSettings.config"));
                XmlNode rootNode = xmlDoc.DocumentElement;
                // The XPath is absolute from the document root. If the entry or its value
                // attribute is missing, this throws before anything is written, so the file is
                // unchanged and the answer is "1".
                XmlNode gradeStrategyClassNode = rootNode.SelectSingleNode("/appSettings/add[@key='GradeStrategyClass']");
                gradeStrategyClassNode.Attributes["value"].Value = strategy;

                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                // Overwrites the same file with indented XML. Close releases the file handle
                // before the roles step and the restart.
                XmlWriter xmlWriter = XmlWriter.Create(context.Server.MapPath("~/Config/Web.AppSettings.config"), xmlWriterSettings);
                xmlDoc.Save(xmlWriter);
                xmlWriter.Flush();
                xmlWriter.Close(); 
                #endregion
                // Roles are generated after the file is saved. A failure here therefore leaves the
                // new strategy on disk but skips the restart and answers "1".
                IList<GradeInfo> gradeList = BLL.GradeBLL.Instance.Generate(2014);
                GenerateRoles(gradeList);
                HttpRuntime.UnloadAppDomain();//重启应用，新的学校类型才生效（Mono 不会重新读取改写后的配置文件）
                context.Response.Write("0");//成功
            }
            catch (Exception)
            {
                context.Response.Write("1");//异常
            }
        }

        /// <summary>
        /// Builds one school-leader role plus one grade-master role per grade, named "&lt;grade
        /// name&gt;-年级组长", and adds them in a single batch. E.g. three grades give four roles.
        /// </summary>
        private void GenerateRoles(IList<GradeInfo> gradeList)
        {
            IList<RoleInfo> tempList = new List<RoleInfo>();

            RoleInfo roleInfo = new RoleInfo();
            roleInfo.RoleName = "校领导";
            roleInfo.RoleType = RoleTypeEnum.SchoolMaster;
            tempList.Add(roleInfo);

            foreach (GradeInfo grade in gradeList)
            {
                 // A new RoleInfo is created on each pass so that every list entry is a separate
                 // object, not one instance renamed repeatedly.
                 roleInfo = new RoleInfo();
                 roleInfo.RoleType = RoleTypeEnum.GradeMaster;
                 roleInfo.RoleName = grade.GradeName + "-年级组长";
                 tempList.Add(roleInfo);
            }
            int errorcode = 0;
            BLL.RoleBLL.Instance.AddBatch(tempList, out errorcode);


        }



        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
