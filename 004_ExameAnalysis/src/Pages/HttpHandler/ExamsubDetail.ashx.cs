/*
 * Handles AJAX posts that save the settings of one subject within one exam. ProcessRequest first
 * requires an AccountInfo in the session, then dispatches on the form field action to
 * SaveBasicInfo or AddBatchLine. Both methods parse their form fields and fill an ExamsubInfo
 * keyed by exam id and subject id. They pass it to ExamsubBLL and write back the BLL's error code
 * as plain text, or 1 when parsing or the call fails.
 */
using Common;
using Entity;
using System;
using System.Web;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// ExamsubDetail 的摘要说明
    /// </summary>
    public class ExamsubDetail : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            AccountInfo accountInfo = (AccountInfo)context.Session["AccountInfo"];
            // With no account in the session, a SystemException leaves the handler uncaught unless
            // the request path ends with /Login.aspx. Its Data["msg"] carries the user-facing
            // text.
            if (accountInfo == null)
            {
                if (!context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
                {
                    SystemException reEx = new SystemException("Session已过期，请重新登录!");
                    // Session.Timeout is in minutes, so a 20-minute timeout puts 20 into the
                    // message.
                    reEx.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                    throw reEx;
                }
            }

            context.Response.ContentType = "text/plain";
            // Action names are compared with case-sensitive equality. Any other value, or a
            // missing action, leaves the response body empty.
            string action = context.Request.Form["action"];

            if ("addBasicInfo".Equals(action))
            {
                this.SaveBasicInfo(context);
            }
            else if ("AddBatchLine".Equals(action)) {
                this.AddBatchLine(context);
            }
        }

        /// <summary>
        /// Saves the basic settings of one exam subject. All eleven fields are required, and the
        /// BLL is reached only when every one of them parses.
        /// </summary>
        private void SaveBasicInfo(HttpContext context)
        {
            try
            {
                Guid exid;
                Guid subid;
                //1大题目填分类别2按分数段评分            
                int inputtype;
                //1年级模式2班级模式           
                int inputuser;
                //批阅方式
                int conversionrules;
                DateTime exdate;
                decimal excellent;
                decimal good;
                decimal normal;
                decimal poor;
                decimal fullscore;

                // The && chain stops at the first TryParse that fails, so one missing or malformed
                // field writes 1 and ExamsubBLL.Add is never called. DateTime.TryParse and
                // Decimal.TryParse use the server's current culture, so dates and decimals must be
                // posted in that format.
                if (Guid.TryParse(context.Request.Form["exid"], out exid) && Guid.TryParse(context.Request.Form["subid"], out subid)
                    && Int32.TryParse(context.Request.Form["inputtype"], out inputtype) && Int32.TryParse(context.Request.Form["inputuser"], out inputuser)
                    && Int32.TryParse(context.Request.Form["conversionrules"], out conversionrules)
                           && DateTime.TryParse(context.Request.Form["exdate"], out exdate)
                            && Decimal.TryParse(context.Request.Form["excellent"], out excellent) && Decimal.TryParse(context.Request.Form["good"], out good)
                            && Decimal.TryParse(context.Request.Form["normal"], out normal) && Decimal.TryParse(context.Request.Form["poor"], out poor)
                            && Decimal.TryParse(context.Request.Form["fullscore"], out fullscore))
                {
                    ExamsubInfo examsubinfo = new ExamsubInfo();
                    examsubinfo.Examinfo.Exid = exid;
                    examsubinfo.Subinfo.Subid = subid;
                    //1大题目填分类别2按分数段评分            
                    examsubinfo.Inputtype = inputtype;
                    //1年级模式2班级模式           
                    examsubinfo.Inputuser = inputuser;
                    //批阅方式
                    examsubinfo.Conversionrules = conversionrules;
                    examsubinfo.Exdate = exdate;
                    examsubinfo.Excellent = excellent;
                    examsubinfo.Good = good;
                    examsubinfo.Normal = normal;
                    examsubinfo.Poor = poor;
                    examsubinfo.Fullscore = fullscore;

                    int errorcode;

                    // The return value of Add is not used; the client sees only errorcode, written
                    // as its decimal text.
                    BLL.ExamsubBLL.Instance.Add(examsubinfo, out errorcode);

                    context.Response.Write(Convert.ToString(errorcode));

                }
                else
                {
                    // Rejected input and the exception path below both answer 1, so the client
                    // cannot tell them apart.
                    context.Response.Write("1");
                }

            }
            catch (Exception e)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// Saves the three batch lines of one exam subject. The two ids and the three decimals must
        /// all parse, otherwise 1 is written without calling ExamsubBLL.AddBatchLine.
        /// </summary>
        private void AddBatchLine(HttpContext context)
        {
            try
            {
                Guid exid;
                Guid subid;
                decimal firstbatchline;
                decimal secondbatchline;
                decimal threebatchline;
                if (Guid.TryParse(context.Request.Form["exid"], out exid) && Guid.TryParse(context.Request.Form["subid"], out subid)
                    && Decimal.TryParse(context.Request.Form["firstbatchline"], out firstbatchline) && Decimal.TryParse(context.Request.Form["secondbatchline"], out secondbatchline)
                    && Decimal.TryParse(context.Request.Form["threebatchline"], out threebatchline))
                {
                    ExamsubInfo examsubinfo = new ExamsubInfo();
                    examsubinfo.Examinfo.Exid = exid;
                    examsubinfo.Subinfo.Subid = subid;
                    examsubinfo.FirstBatchLine = firstbatchline;
                    examsubinfo.SecondBatchLine = secondbatchline;
                    examsubinfo.ThreeBatchLine = threebatchline;

                    int errorcode;
                    BLL.ExamsubBLL.Instance.AddBatchLine(examsubinfo, out errorcode);
                    context.Response.Write(Convert.ToString(errorcode));
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception e)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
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
