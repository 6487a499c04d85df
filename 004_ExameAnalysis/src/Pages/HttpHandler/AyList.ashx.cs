/*
 * Serves AJAX actions on AyInfo records, dispatching on the posted action value to add, page,
 * edit, delete or upgrade them through AyBLL. Every request first requires an AccountInfo in
 * session. The write actions reply with a plain-text errorcode from the BLL, or with a fixed local
 * code when input parsing fails. The paged list replies with JavaScript-style array text.
 */
using System;
using System.Web;
using Common.Loggers;
using Entity;
using System.Text;
using BLL;
using System.Collections.Generic;
using Common;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// 学年管理
    /// </summary>
    public class AyList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
            // An expired session is raised as an exception rather than sent as a reply. Its
            // Data["msg"] entry carries a user-facing text that includes the session timeout in
            // minutes. Paths ending in /Login.aspx are let through.
            if (account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex = new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw ex;
            }

            context.Response.ContentType = "text/plain";

            string action = context.Request.Form["action"];
            // Action names are matched case-sensitively, and unknown actions write nothing.
            if ("add".Equals(action))
                SaveAy(context);
            else if ("getpaged".Equals(action))
                GetPagedList(context);
            else if ("edit".Equals(action))
                EditAy(context);
            else if ("Delete".Equals(action))
                DeleteAy(context);
            else if ("Upgrade".Equals(action))
                Upgrade(context);
        }

        public void SaveAy(HttpContext context)
        {
            int ayyear;
            string ayname = context.Request.Form["ayname"];
            string isupgrade = context.Request.Form["isupgrade"];

            // The year must parse and the name must be non-blank, otherwise 2 is written. ayterm
            // is passed as sent, possibly null, and isupgrade counts as true only when it is
            // exactly "1".
            if (int.TryParse(context.Request.Form["ayyear"], out ayyear) && !string.IsNullOrWhiteSpace(ayname))
            {
                string ayterm = context.Request.Form["ayterm"];
                AyInfo ai = new AyInfo(ayyear, ayname, ayterm);

                int errorcode;
                AyBLL.Instance.Add(ai, isupgrade == "1", out errorcode);

                context.Response.Write(Convert.ToString(errorcode));
            }
            else
                context.Response.Write("2");
        }

        private void EditAy(HttpContext context)
        {
            Guid ayid;
            int iscurrent;
            string ayname = context.Request.Form["ayname"];

            // Request["ayid"] searches the query string, form, cookies and server variables, while
            // the other fields come from the form only. If any check fails, nothing is written.
            if (Guid.TryParse(context.Request["ayid"], out ayid)
                && int.TryParse(context.Request.Form["iscurrent"], out iscurrent)
                && !string.IsNullOrWhiteSpace(ayname))
            {
                AyInfo ai = new AyInfo();
                ai.Ayid = ayid;
                ai.Ayname = ayname;
                ai.Iscurrent = iscurrent;

                int errorcode;
                if (AyBLL.Instance.Edit(ai, out errorcode))
                {
                    // The "AyInfo" entry is removed from HttpRuntime.Cache only when this year is
                    // set current; edits that leave iscurrent at 0 keep the cached entry.
                    if (iscurrent == 1)
                    {
                        HttpRuntime.Cache.Remove("AyInfo");
                    }

                    context.Response.Write(Convert.ToString(errorcode));
                }
                else
                    context.Response.Write("1");
            }
        }

        public void GetPagedList(HttpContext context)
        {
            int pageIndex, pageSize, recordCount = 0;

            try
            {
                if (int.TryParse(context.Request.Form["pageIndex"], out pageIndex)
                    && int.TryParse(context.Request.Form["pageSize"], out pageSize))
                {
                    AyBLL bll = AyBLL.Instance;
                    IList<AyInfo> aiList = new List<AyInfo>();
                    if (bll.GetPagedAyList(ref aiList, pageIndex, pageSize, out recordCount))
                    {
                        // Each row becomes five single-quoted strings, and only the name is
                        // escaped with JavaScriptStringEncode. For example, two rows give [['id1',
                        // '2020', 'n1', 't1', '1'],['id2', ...]] once the trailing comma is cut.
                        StringBuilder json = new StringBuilder("[");

                        foreach (AyInfo ai in aiList)
                        {
                            json.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}'],",
                                                ai.Ayid,
                                                ai.Ayyear,
                                                HttpUtility.JavaScriptStringEncode(ai.Ayname),
                                                ai.Ayterm,
                                                ai.Iscurrent);
                        }

                        // The guard stops an empty list from losing its opening bracket, so zero
                        // rows yield [].
                        if (aiList.Count > 0)
                            json.Remove(json.Length - 1, 1);

                        json.Append("]");

                        context.Response.Write(json.ToString());

                    }
                    else
                        throw new ArgumentException("数据访问异常");
                }
                else
                    throw new ArgumentException("参数不正确");
            }
            catch (Exception ex)
            {
                // Bad paging parameters, a failed BLL call and any other error all collapse to an
                // empty array.
                context.Response.Write("[]");
            }
        }

        private void DeleteAy(HttpContext context)
        {
            try
            {
                string ayidCol = context.Request.Form["ayids"];
                // Empty entries are dropped, so "a,,b," yields two ids. A null field or any
                // unparsable id throws and is answered with 2.
                string[] ayidArr = ayidCol.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                Guid[] ayids = new Guid[ayidArr.Length];
                for (int i = 0; i < ayidArr.Length; i++)
                {
                    ayids[i] = Guid.Parse(ayidArr[i]);
                }

                int errorcode;
                AyBLL.Instance.DeleteAy(ayids, out errorcode);

                context.Response.Write(errorcode);
            }
            catch (Exception ex)
            {
                context.Response.Write("2");
            }
        }

        private void Upgrade(HttpContext context)
        {
            try
            {
                // A missing or malformed referenceayid throws in Guid.Parse and is answered with
                // 3.
                Guid ayid = Guid.Parse(context.Request.Form["referenceayid"]);

                int errorcode;
                AyBLL.Instance.UpgradeAy(ayid, out errorcode);

                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception ex)
            {
                context.Response.Write("3");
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
