/*
 * AJAX endpoint for score calculation. After the session check, action GetScoreCalculateInfoByExid
 * returns an exam's per-subject calculation status as a JavaScript array literal. Action Calculate
 * runs the statistics for one subject and returns its error code. Both read exid from the form. A
 * parse failure or exception yields "[]" or "1" respectively.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using BLL;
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
            if ("GetScoreCalculateInfoByExid".Equals(action))
            {
                GetScoreCalculateInfoByExid(context);
            }
            else if ("Calculate".Equals(action))
            {
                Calculate(context);
            }
        }

        /// <summary>
        /// 考试各科目（单科、组合科目）的计算信息：[subid, 科目, 类型, 参考人数, 已登分人数, 状态, 最后计算时间]
        /// </summary>
        private void GetScoreCalculateInfoByExid(HttpContext context)
        {
            try
            {
                // Guid.Parse throws on a missing or malformed exid, and the response becomes "[]".
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                IList<CalsubInfo> list = new List<CalsubInfo>();
                int errorcode;
                // Builds the array by hand. Each row is seven single-quoted strings, ['subid',
                // 'name', 'type', 'takein', 'input', 'status', 'time'], with a comma after each
                // row.
                StringBuilder sb = new StringBuilder("[");
                if (ExamBLL.Instance.GetScoreCalculateInfoByExid(ref list, exid, out errorcode))
                {
                    foreach (CalsubInfo info in list)
                    {
                        // Only the subject name is passed through JavaScriptStringEncode, so a
                        // quote in a name cannot end the literal early. A LastCalTime without a
                        // value is written as ''.
                        sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}'],", info.Subinfo.Subid, HttpUtility.JavaScriptStringEncode(info.Subinfo.Subname), info.SubType,
                            info.TakeinNum, info.InputNum, info.Status, info.LastCalTime.HasValue ? info.LastCalTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
                    }
                    // Removes the comma after the last row. E.g. two rows give "[[…],[…]]". An
                    // empty list, or a lookup that returns false, gives "[]".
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

        /// <summary>
        /// 计算一个科目的成绩统计：subid 为空 GUID 时按 subname 计算组合科目；写出错误码（0 成功）
        /// </summary>
        private void Calculate(HttpContext context)
        {
            try
            {
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                // A missing or malformed subid throws, and the response is "1".
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                int errorcode;
                if (subid == Guid.Empty)
                    ExamBLL.Instance.CalculateCompositesubjectScore(exid, context.Request.Form["subname"], out errorcode);
                else
                    ExamBLL.Instance.CalculateSubjectScore(exid, subid, out errorcode);
                // Writes the errorcode set by whichever calculation ran.
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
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
