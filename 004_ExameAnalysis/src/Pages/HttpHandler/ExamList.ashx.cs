using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// 考试的摘要说明
    /// </summary>
    public class ExamList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo accountInfo = (AccountInfo)context.Session["AccountInfo"];
            if (accountInfo == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            if ("GetClassListByExid".Equals(action))
            {
                GetClassListByExid(context);
            }
            else if ("GetSubListByExid".Equals(action))
            {
                GetSubListByExid(context);
            }
        }

        /// <summary>
        /// 参加考试的班级：[['clid','clname'],...]
        /// </summary>
        private void GetClassListByExid(HttpContext context)
        {
            try
            {
                ExamInfo examInfo = new ExamInfo();
                IList<ClassInfo> list1 = new List<ClassInfo>();
                IList<ClassInfo> list2 = new List<ClassInfo>();
                int errorcode;
                StringBuilder sb = new StringBuilder("[");
                if (ExamBLL.Instance.GetExamById(Guid.Parse(context.Request.Form["exid"]), ref examInfo)
                    && ClBLL.Instance.GetListByExid(examInfo, ref list1, ref list2, out errorcode))
                {
                    foreach (ClassInfo info in list2)
                    {
                        sb.AppendFormat("['{0}', '{1}'],", info.Clid, info.Clname);
                    }
                    if (list2.Count > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                }
                sb.Append("]");
                context.Response.Write(sb.ToString());
            }
            catch (Exception)
            {
                context.Response.Write("[]");
            }
        }

        /// <summary>
        /// 考试的科目：[['subid','subname','fullscore'],...]
        /// </summary>
        private void GetSubListByExid(HttpContext context)
        {
            try
            {
                IList<SubInfo> list = new List<SubInfo>();
                StringBuilder sb = new StringBuilder("[");
                if (SubBLL.Instance.GetSubByExid(ref list, Guid.Parse(context.Request.Form["exid"]), false))
                {
                    foreach (SubInfo info in list)
                    {
                        sb.AppendFormat("['{0}', '{1}', '{2}'],", info.Subid, info.Subname, info.Fullscore);
                    }
                    if (list.Count > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                }
                sb.Append("]");
                context.Response.Write(sb.ToString());
            }
            catch (Exception)
            {
                context.Response.Write("[]");
            }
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
