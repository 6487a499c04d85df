/*
 * Serves the subject-management AJAX calls, answering every request in plain text. Each POST
 * carries an action field that routes to add, paged listing, edit or delete. Before routing, a
 * missing AccountInfo in session raises a SystemException whose Data["msg"] holds a timeout
 * message, and the request stops there. Add, edit and delete reply with a numeric status code from
 * SubBLL, while listing replies with a JavaScript-style array literal, a pipe, and the total
 * record count. Each operation catches its own exceptions and writes a fixed failure reply instead
 * of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// 学科管理
    /// </summary>
    public class SubList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo acc = (AccountInfo)context.Session["AccountInfo"];
            // The check is skipped only when the request path ends with /Login.aspx;
            // Session.Timeout is in minutes, so the message reads, for example, "20" minutes.
            if (acc == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            // Action matching is case-sensitive ("Delete" is capitalised, the others are not); a
            // missing or unknown action writes nothing, so the client gets an empty body.
            string action = context.Request.Form["action"];
            if ("add".Equals(action))
            {
                SaveSub(context);
            }
            else if ("getpaged".Equals(action))
            {
                GetPagedList(context);
            }
            else if ("edit".Equals(action))
            {
                Edit(context);
            }
            else if ("Delete".Equals(action))
            {
                DeleteSub(context);
            }
        }

        /// <summary>
        /// 添加学科：0 成功，1 名称已存在，2 失败或参数不正确
        /// </summary>
        private void SaveSub(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            decimal fullscore;
            try
            {
                // A whitespace-only name is rejected, and fullscore is parsed with the server's
                // current culture.
                if (!string.IsNullOrWhiteSpace(subname) && decimal.TryParse(context.Request.Form["fullscore"], out fullscore))
                {
                    int re;
                    SubBLL.Instance.Add(new SubInfo(subname, fullscore), out re);
                    context.Response.Write(Convert.ToString(re));
                }
                else
                {
                    context.Response.Write("2");
                }
            }
            catch (Exception)
            {
                // Any exception from Add is reported as "2", the same code as bad input, so the
                // client cannot tell the two apart.
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// 修改学科：0 成功，1 名称已存在，2 失败或参数不正确
        /// </summary>
        private void Edit(HttpContext context)
        {
            Guid guid;
            decimal fullscore;
            string subname = context.Request.Form["subname"];
            try
            {
                // All three fields must be valid; the && short-circuits, so a blank name skips
                // both parses.
                if (!string.IsNullOrWhiteSpace(subname) && Guid.TryParse(context.Request.Form["subid"], out guid)
                    && decimal.TryParse(context.Request.Form["fullscore"], out fullscore))
                {
                    int re;
                    SubBLL.Instance.Edit(new SubInfo(guid, subname, fullscore), out re);
                    context.Response.Write(Convert.ToString(re));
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
        /// 分页：[['subid', 'subname', 'fullscore'],…]|记录总数
        /// </summary>
        private void GetPagedList(HttpContext context)
        {
            int pageIndex, pageSize;
            try
            {
                // No range check is made here; any pair of integers goes straight to GetPagedList.
                if (int.TryParse(context.Request.Form["pageIndex"], out pageIndex) && int.TryParse(context.Request.Form["pageSize"], out pageSize))
                {
                    IList<SubInfo> subli = new List<SubInfo>();
                    int recordCount;
                    if (SubBLL.Instance.GetPagedList(ref subli, pageIndex, pageSize, out recordCount))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (SubInfo item in subli)
                        {
                            // Subname is JavaScript-encoded because it sits inside single quotes
                            // in the literal; Subid and Fullscore are written as their ToString
                            // output.
                            sb.AppendFormat("['{0}', '{1}', '{2}'],", item.Subid, HttpUtility.JavaScriptStringEncode(item.Subname), item.Fullscore);
                        }
                        // Drops the trailing comma, but only when at least one row was written, so
                        // an empty page stays "[".
                        if (subli.Count > 0)
                        {
                            sb.Remove(sb.Length - 1, 1);
                        }
                        // Two rows with 7 in total give "[['id1', 'A', '100'],['id2', 'B',
                        // '150']]|7"; no rows give "[]|" followed by the count.
                        sb.Append("]|").Append(recordCount);
                        context.Response.Write(sb.ToString());
                    }
                    else
                    {
                        throw new ArgumentException("数据访问异常");
                    }
                }
                else
                {
                    // Both thrown exceptions are caught just below and become "[]|0", an empty
                    // page with a zero total.
                    throw new ArgumentException("参数不正确");
                }
            }
            catch (Exception)
            {
                context.Response.Write("[]|0");
            }
        }

        /// <summary>
        /// 删除学科：0 成功，1 考试或组合科目中有此学科，2 已为班级安排此学科的教师，3 失败
        /// </summary>
        private void DeleteSub(HttpContext context)
        {
            try
            {
                string s = context.Request.Form["subids"];
                // RemoveEmptyEntries makes "a,,b," yield two ids; a missing subids field makes
                // Split throw, which the catch turns into "3".
                string[] sids = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] ids = new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++)
                {
                    // One malformed GUID aborts the whole request before SubBLL.Delete is called,
                    // so nothing is deleted.
                    ids[i] = Guid.Parse(sids[i]);
                }
                int re;
                SubBLL.Instance.Delete(ids, out re);
                context.Response.Write(re);
            }
            catch (Exception)
            {
                context.Response.Write("3");
            }
        }

        public bool IsReusable
        {
            get
            {
                // ASP.NET creates a new handler instance for each request rather than reusing one.
                return false;
            }
        }
    }
}
