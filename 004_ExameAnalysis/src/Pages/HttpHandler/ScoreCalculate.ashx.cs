using System;
using System.Web;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// 成绩计算ashx的摘要说明
    /// </summary>
    public class ScoreCalculate : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
            #region 会话验证
            if (account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex = new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw ex;
            }
            #endregion
            context.Response.ContentType = "text/plain";
            context.Response.Write("Hello World");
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
