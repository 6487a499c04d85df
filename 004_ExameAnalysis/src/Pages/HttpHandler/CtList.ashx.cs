/*
 * Answers form posts that add, edit, page through and delete Ct records, all through
 * CtBLL.Instance. ProcessRequest first requires an account in session, then picks a handler from
 * the posted action value. Each handler writes a plain-text status code or an array literal.
 * Exceptions inside a handler are caught and turned into a fixed reply, so callers tell outcomes
 * apart by the text alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// Implementing IRequiresSessionState is what gives ProcessRequest a populated context.Session;
    /// without it the session lookup would have no session to read.
    /// </summary>
    public class CtList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo acc = (AccountInfo)context.Session["AccountInfo"];
            // Without a session account the request throws, carrying a readable message in
            // Data["msg"] that quotes Session.Timeout, e.g. '20' minutes for a 20-minute timeout.
            // Only paths ending in /Login.aspx are exempt.
            if (acc == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            // Action names match case-sensitively, so deletion needs exactly 'Delete'. An unknown
            // or missing action leaves the response empty.
            if ("add".Equals(action))
            {
                SaveCt(context);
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
                DeleteCt(context);
            }
        }

        /// <summary>
        /// Writes the BLL's result code for a non-blank name, '1' for a blank or missing name, and
        /// '2' if the add throws.
        /// </summary>
        private void SaveCt(HttpContext context)
        {
            string ctname = context.Request.Form["ctname"];
            try
            {
                if (!string.IsNullOrWhiteSpace(ctname))
                {
                    int re;
                    CtBLL.Instance.Add(new CtInfo(ctname), out re);
                    context.Response.Write(Convert.ToString(re));
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception )
            {
                context.Response.Write("2");
            }
        }

        private void Edit(HttpContext context)
        {
            Guid guid;
            string ctname = context.Request.Form["ctname"];
            try
            {
                // Both a non-blank name and a parsable ctid are required. Failing either writes
                // '1', and an exception writes '2'.
                if (!string.IsNullOrWhiteSpace(ctname)&&Guid.TryParse(context.Request.Form["ctid"],out guid))
                {
                    int re;
                    CtBLL.Instance.Edit(new CtInfo(guid,ctname), out re);
                    context.Response.Write(Convert.ToString(re));
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }

        private void GetPagedList(HttpContext context)
        {
            int pageIndex, pageSize;
            try
            {
                // Missing or non-numeric paging values throw into the catch below, so bad input
                // and a failed fetch both reply '[]'.
                if (int.TryParse(context.Request.Form["pageIndex"], out pageIndex) && int.TryParse(context.Request.Form["pageSize"], out pageSize))
                {
                    CtBLL bll = CtBLL.Instance;
                    IList<CtInfo> ctli = new List<CtInfo>();
                    int recordCount=0;
                    if (bll.GetPagedCtList(ref ctli, pageIndex, pageSize, out recordCount))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (CtInfo item in ctli)
                        {
                            // JavaScriptStringEncode escapes quotes and backslashes in the name,
                            // so it stays inside its single-quoted literal.
                            sb.AppendFormat("['{0}', '{1}'],", item.Ctid, HttpUtility.JavaScriptStringEncode(item.Ctname));
                        }
                        if (ctli.Count > 0)
                        {
                            // This drops the trailing comma after the last row, so two rows give
                            // [['id1', 'A'],['id2', 'B']]. An empty page skips the trim and
                            // returns [].
                            sb.Remove(sb.Length - 1, 1);
                        }
                        sb.Append("]");
                        context.Response.Write(sb.ToString());
                    }
                    else
                    {
                        throw new ArgumentException("数据访问异常");
                    }
                }
                else
                {
                    throw new ArgumentException("参数不正确");
                }
            }
            catch (Exception )
            {
                context.Response.Write("[]");
            }
        }

        private void DeleteCt(HttpContext context)
        {
           
            try
            {
                string s = context.Request.Form["ctids"];
                // Empty entries are discarded, so 'a,,b,' yields two ids. A single malformed id,
                // or a missing ctids field, ends in the catch and writes '3'.
                string[] sids = s.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                Guid[] ids=new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++)
                {
                    ids[i] = Guid.Parse(sids[i]);
                }
                int re;
                CtBLL.Instance.Delete(ids,out re);
                context.Response.Write(re);
               
            }
            catch (Exception)
            {
                context.Response.Write("3");
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a fresh handler for each request.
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
