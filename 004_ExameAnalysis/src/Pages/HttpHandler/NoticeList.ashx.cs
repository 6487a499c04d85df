/*
 * Serves AJAX posts for notices: adding one notice, deleting a batch of notices and returning one
 * page of notices. ProcessRequest only dispatches on the form field action. Add and Delete answer
 * with short numeric text, and the page request answers with a JavaScript-style nested array
 * literal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using Entity;
using Common;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// NoticeList 的摘要说明
    /// </summary>
    public class NoticeList : IHttpHandler, System.Web.SessionState.IRequiresSessionState 
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Action names are matched with case-sensitive equality; an unmatched or missing
            // action writes nothing.
            string action = context.Request.Form["action"];

            if ("Add".Equals(action))
            {
                this.Add(context);
            }
            else if ("Delete".Equals(action))
            {
                this.Delete(context);
            }
            else if ("GetPagedNoticeList".Equals(action))
            {
                this.GetPagedNoticeList(context);
            }

        }

        /// <summary>
        /// The author is taken from the signed-in account's UserId, not from the form. A missing
        /// title or remark field, or no account in the session, throws inside the try, and the
        /// client receives 1 instead of the BLL code.
        /// </summary>
        private void Add(HttpContext context) {
            try
            {
                string title = context.Request.Form["title"].Trim();
                string remark = context.Request.Form["remark"].Trim();
                AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
                NoticeInfo notice = new NoticeInfo();
                notice.Title = title;
                notice.Remark = remark;
                notice.UserId = account.Userinfo.UserId;
                int errorcode;
                BLL.NoticeBLL.Instance.Add(notice, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        private void Delete(HttpContext context)
        {
            try
            {
                String noticeidsOpt = context.Request.Form["noticeids"];
                // RemoveEmptyEntries drops blank pieces, so 'a,,b,' yields two ids. Every id is
                // parsed before the BLL call, so one malformed id aborts the whole batch with 1.
                string[] noticeids = noticeidsOpt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] noticeGuids = new Guid[noticeids.Length];
                for (int i = 0; i < noticeids.Length; i++)
                {
                    noticeGuids[i] = Guid.Parse(noticeids[i]);
                }
                if (BLL.NoticeBLL.Instance.Delete(noticeGuids))
                {
                    // 0 is written when NoticeBLL.Delete returns true.
                    context.Response.Write("0");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        ///  通过ＡＪＡＸ获取分页数据
        /// </summary>
        /// <param name="context"></param>
        private void GetPagedNoticeList(HttpContext context)
        {
            int pageIndex, pageSize;
            try
            {
                // Both paging numbers must parse. A parse failure or a false BLL result is turned
                // into an exception, so the single catch answers [] in every failure case.
                if (Int32.TryParse(context.Request.Form["pageIndex"], out pageIndex) && Int32.TryParse(context.Request.Form["pageSize"], out pageSize))
                {
                    BLL.NoticeBLL noticeBll = BLL.NoticeBLL.Instance;
                    IList<NoticeInfo> noticelist = new List<NoticeInfo>();
                    int recordCount = 0;
                    if (noticeBll.GetPagedNoticeList(ref noticelist, pageIndex, pageSize, out recordCount))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (NoticeInfo notice in noticelist)
                        {
                            // Each notice becomes a five-element array: id, title, remark, post
                            // date as yyyy-MM-dd, and user id. JavaScriptStringEncode escapes
                            // quotes, so the text can sit between single quotes.
                            sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}'],", notice.NoticeId, HttpUtility.JavaScriptStringEncode(notice.Title),HttpUtility.JavaScriptStringEncode(notice.Remark),notice.PostDate.ToString("yyyy-MM-dd"),HttpUtility.JavaScriptStringEncode(notice.UserId));
                        }
                        // Every row ends with a comma, and this removes the last one. The step is
                        // skipped for an empty page so the opening bracket is kept. Two rows give
                        // [[...],[...]], and no rows give [].
                        if (noticelist.Count > 0)
                        {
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
            catch (Exception ex)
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
