/*
 * AJAX endpoint that adds or updates one exam subject. After the session check, action "addsub"
 * runs SaveSub. SaveSub validates the posted exam id, subject id, full score and names, builds an
 * ExamsubInfo and writes ExamsubBLL's result code. Invalid input or any exception writes "2".
 * Other actions get an empty response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    public class ExamsubList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
            #region 会话验证
            // A missing account throws unless the path ends in /Login.aspx. The timeout in minutes
            // goes into the message in Data["msg"].
            if (account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex = new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw ex;
            }
            #endregion
            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            if ("addsub".Equals(action))
            {
                this.SaveSub(context);
            }
        }

        /// <summary>
        /// 添加或者修改考试科目
        /// </summary>
        /// <param name="context"></param>
        private void SaveSub(HttpContext context)
        {
            Guid exid;
            Guid subid;
            string exname = context.Request.Form["exname"];
            string subname = context.Request.Form["subname"];
            try
            {
                decimal fullscore;
                // All five checks must pass. E.g. fullscore="abc" or a whitespace-only subname
                // goes straight to "2" without touching the BLL. The && chain stops at the first
                // failure.
                if (Guid.TryParse(context.Request.Form["exid"], out exid)
                && Guid.TryParse(context.Request.Form["subid"], out subid)
                && decimal.TryParse(context.Request.Form["fullscore"], out fullscore)
                && !String.IsNullOrWhiteSpace(exname)
                && !String.IsNullOrWhiteSpace(subname))
                {
                    // Sets the exam and subject ids and names, plus the full score, on the nested
                    // objects passed to AddSimple.
                    ExamsubInfo examsub = new ExamsubInfo();
                    examsub.Examinfo.Exid = exid;
                    examsub.Examinfo.Exname = exname;
                    examsub.Subinfo.Subid = subid;
                    examsub.Subinfo.Subname = subname;
                    examsub.Fullscore = fullscore;
                    int result;
                    // result is written back unchanged for the client to interpret.
                    BLL.ExamsubBLL.Instance.AddSimple(examsub, out result);
                    context.Response.Write(Convert.ToString(result));

                }
                else
                {
                    context.Response.Write("2");//异常
                }
            }
            catch (Exception)
            {
                context.Response.Write("2");//异常
            }

        }
        /// <summary>
        /// Returning false keeps ASP.NET from pooling this handler instance across requests.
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
