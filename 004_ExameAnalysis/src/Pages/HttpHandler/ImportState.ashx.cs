/*
 * Answers polling requests about a cached progress string keyed by the cacheid parameter. The
 * queryProcessing action returns the stored string or a default processing message, and
 * removeCache deletes the entry. A request without a session account is rejected with an exception
 * before any action runs.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// ImportState 的摘要说明
    /// </summary>
    public class ImportState : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            //判断是否因为session过期而引起的请求
            Entity.AccountInfo accountinfo = (Entity.AccountInfo)context.Session["AccountInfo"];
            // A path ending in /Login.aspx passes without an account; the message stored in Data
            // includes the session timeout in minutes.
            if (accountinfo == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex = new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw ex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request["action"];
            string cacheId = context.Request["cacheid"];
            if (action != null && action.Equals("queryProcessing"))
            {
                string state = string.Empty;
                // The key is the cacheid value plus "-state", so "abc" gives "abc-state". A
                // missing entry is reported as still processing.
                if (HttpRuntime.Cache[cacheId + "-state"] == null)
                {
                    state = "['processing', '正在处理...']";
                }
                else
                {
                    state = HttpRuntime.Cache[cacheId + "-state"] as string;
                }
                context.Response.Write(state);
                context.Response.End();
            }
            else if (action != null && action.Equals("removeCache"))
            {
                HttpRuntime.Cache.Remove(cacheId + "-state");
                context.Response.Write("");
            }
            else
            {
                context.Response.Write("error");
            }
        }

        /// <summary>
        /// Returning false means ASP.NET does not reuse this handler instance for later requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
