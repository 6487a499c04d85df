/*
 * Ajax endpoint for an exam's combined subjects, dispatching on the posted action field. addsub
 * saves a combined subject built from several subjects. GetCompositesubByExid returns the exam's
 * combined subject names. AddBatchLine stores three batch score lines for one combined subject.
 * Each branch writes a plain-text reply and catches its own exceptions, answering them with the
 * same code it uses for bad input. The session check runs first, and an unknown or missing action
 * writes an empty reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Entity;
using BLL;
using System.Text;
namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// IRequiresSessionState makes the session available to ProcessRequest; without it
    /// context.Session would be null and the login check below could not run.
    /// </summary>
    public class CompositesubList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {

            AccountInfo accountInfo = (AccountInfo)context.Session["AccountInfo"];
            // With no account, the handler throws rather than redirecting. The exception's
            // Data["msg"] holds a message with the session timeout in minutes; for example, a
            // 20-minute timeout gives 您在20分钟内….
            if (accountInfo == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            String action = context.Request.Form["action"];
            // The literal comes first in each Equals, so a null action falls through every branch
            // without an exception.
            if ("addsub".Equals(action))
            {
                SaveSub(context);
            }
            else if ("GetCompositesubByExid".Equals(action))
            {
                GetCompositesubByExid(context);
            }
            else if ("AddBatchLine".Equals(action))
            {
                AddBatchLine(context);
            }
        }

        /// <summary>
        /// Replies with the outResult code from CompositesubBLL.AddSimple, or with 2 when any
        /// required field is missing or malformed or any step throws.
        /// </summary>
        private void SaveSub(HttpContext context)
        {
            Guid exid;
            String exname = context.Request.Form["exname"];
            String subStrs = context.Request.Form["subject"];
            String compositesubname = context.Request.Form["compositesubname"];

            try
            {
                Decimal fullscore;
                if (Guid.TryParse(context.Request.Form["exid"], out exid) && Decimal.TryParse(context.Request.Form["compositefullscore"], out fullscore) && !String.IsNullOrWhiteSpace(exname) && !String.IsNullOrWhiteSpace(compositesubname))
                {
                    CompositesubInfo compositesubInfo = new CompositesubInfo();
                    compositesubInfo.Exid = exid;
                    compositesubInfo.Exname = exname;
                    compositesubInfo.Compositefullscore = fullscore;
                    compositesubInfo.Compositesubname = compositesubname;

                    // subject is a comma-separated list of subid|fullscore|subname items. For
                    // example, "{g1}|100|语文,{g2}|150|数学" yields two SubInfo entries with full
                    // scores 100 and 150. A missing subject field, a bad GUID or number, or an
                    // item with fewer than three parts throws and is answered with 2.
                    foreach (String subStr in subStrs.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        String[] strs = subStr.Split(new Char[] { '|' });
                        SubInfo subinfo = new SubInfo();
                        subinfo.Subid = Guid.Parse(strs[0]);
                        subinfo.Subname = strs[2];
                        subinfo.Fullscore = Decimal.Parse(strs[1]);
                        compositesubInfo.Sublist.Add(subinfo);
                    }

                    {
                        int outResult;
                        CompositesubBLL.Instance.AddSimple(compositesubInfo, out outResult);
                        context.Response.Write(Convert.ToString(outResult));
                    }
                }
                else
                {
                    context.Response.Write("2");
                }
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }
        /// <summary>
        /// Returns the names as an array literal with single-quoted items; two combined subjects A
        /// and B give ['A','B']. A missing or bad exid, a failed lookup or an exception all give
        /// [].
        /// </summary>
        public void GetCompositesubByExid(HttpContext context)
        {
            Guid exid;
            try
            {
                exid = Guid.Parse(context.Request.Form["exid"]);
                IList<CompositesubInfo> compositesubInfoList = new List<CompositesubInfo>();
                int totalCount;
                if (CompositesubBLL.Instance.GetCompositesubByExid(ref compositesubInfoList, exid, out totalCount))
                {
                    StringBuilder jsonStr = new StringBuilder("[");
                    foreach (CompositesubInfo compositesubInfo in compositesubInfoList)
                    {
                        // JavaScriptStringEncode escapes quotes and backslashes in the name, so a
                        // name cannot end its quoted item early.
                        jsonStr.AppendFormat("'{0}',", HttpUtility.JavaScriptStringEncode(compositesubInfo.Compositesubname));
                    }
                    // Drops the trailing comma left by the loop. It is skipped for an empty list,
                    // where it would otherwise remove the opening bracket.
                    if (compositesubInfoList.Count > 0)
                    {
                        jsonStr.Remove(jsonStr.Length - 1, 1);
                    }
                    jsonStr.Append("]");
                    context.Response.Write(jsonStr.ToString());
                }
                else
                {
                    context.Response.Write("[]");
                }
            }
            catch (Exception)
            {
                context.Response.Write("[]");
            }
        }
        /// <summary>
        /// 设置组合科目的批次分数线：0成功，1失败
        /// </summary>
        private void AddBatchLine(HttpContext context)
        {
            try
            {
                Guid exid;
                Decimal firstbatchline, secondbatchline, threebatchline;
                String compositesubname = context.Request.Form["compositesubname"];
                // All five fields must be present and parse, with each batch line as a decimal;
                // otherwise the reply is 1 and nothing is stored.
                if (Guid.TryParse(context.Request.Form["exid"], out exid) && !String.IsNullOrWhiteSpace(compositesubname)
                    && Decimal.TryParse(context.Request.Form["firstbatchline"], out firstbatchline)
                    && Decimal.TryParse(context.Request.Form["secondbatchline"], out secondbatchline)
                    && Decimal.TryParse(context.Request.Form["threebatchline"], out threebatchline))
                {
                    CompositesubInfo compositesubInfo = new CompositesubInfo();
                    compositesubInfo.Exid = exid;
                    compositesubInfo.Compositesubname = compositesubname;
                    compositesubInfo.FirstBatchLine = firstbatchline;
                    compositesubInfo.SecondBatchLine = secondbatchline;
                    compositesubInfo.ThreeBatchLine = threebatchline;
                    int outResult;
                    CompositesubBLL.Instance.AddBatchLine(compositesubInfo, out outResult);
                    context.Response.Write(Convert.ToString(outResult));
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception)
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
