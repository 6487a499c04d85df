/*
 * Answers form posts that add, edit or delete classes, choosing the operation from the action
 * field. It writes a plain-text status code: the out value from ClBLL, or a fixed failure code
 * when input is invalid or something throws. Before any action runs, the request must have an
 * account in session. Without one, it throws a SystemException whose Data["msg"] holds a timeout
 * message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// ClassList 的摘要说明：班级的新增、编辑（含班主任）、删除
    /// </summary>
    public class ClassList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo acc = (AccountInfo)context.Session["AccountInfo"];
            // A request whose path ends with /Login.aspx may pass without an account. Any other
            // request without one is stopped before its action runs.
            if (acc == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                // Session.Timeout is in minutes, so a 20-minute timeout puts 20 into the message.
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            // Action names are compared case-sensitively, so only "Delete" with a capital D
            // reaches DeleteClass. An unknown or missing action writes an empty body.
            if ("add".Equals(action))
            {
                AddClass(context);
            }
            else if ("edit".Equals(action))
            {
                Edit(context);
            }
            else if ("Delete".Equals(action))
            {
                DeleteClass(context);
            }
        }

        /// <summary>
        /// 新增班级（同一年级已有同名班级时不再添加）
        /// </summary>
        private void AddClass(HttpContext context)
        {
            try
            {
                string clname = context.Request.Form["clname"];
                Guid ctid;
                int year, seq;
                // The class needs a non-blank name, a ctid that parses as a Guid, and a numeric
                // year. Otherwise nothing is saved and "1" is written, the same code the catch
                // writes.
                if (!string.IsNullOrWhiteSpace(clname) && Guid.TryParse(context.Request.Form["ctid"], out ctid) && int.TryParse(context.Request.Form["year"], out year))
                {
                    ClassInfo cl = new ClassInfo();
                    cl.Clname = clname.Trim();
                    cl.Ctinfo.Ctid = ctid;
                    cl.Year = year;
                    cl.Major = context.Request.Form["major"];
                    // Seq is optional. When it is missing or not a number, the ClassInfo keeps its
                    // default Seq.
                    if (int.TryParse(context.Request.Form["seq"], out seq))
                    {
                        cl.Seq = seq;
                    }
                    int re;
                    // The single class goes through the batch call as a one-item list, and the out
                    // code is written back unchanged.
                    ClBLL.Instance.AddOrUpdate(new List<ClassInfo> { cl }, out re);
                    context.Response.Write(Convert.ToString(re));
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
        /// 编辑班级，同时设置本学年学期的班主任（tcid 为空则取消班主任）
        /// </summary>
        private void Edit(HttpContext context)
        {
            try
            {
                string clname = context.Request.Form["clname"];
                Guid clid, ctid, ayid, tcid;
                int year, seq;
                // Editing needs clid, ctid and ayid as Guids plus a numeric year. Failure here and
                // any exception below both write "2".
                if (!string.IsNullOrWhiteSpace(clname) && Guid.TryParse(context.Request.Form["clid"], out clid) && Guid.TryParse(context.Request.Form["ctid"], out ctid)
                    && Guid.TryParse(context.Request.Form["ayid"], out ayid) && int.TryParse(context.Request.Form["year"], out year))
                {
                    ClassInfo cl = new ClassInfo();
                    cl.Clid = clid;
                    cl.Clname = clname.Trim();
                    cl.Ctinfo.Ctid = ctid;
                    cl.Year = year;
                    if (int.TryParse(context.Request.Form["seq"], out seq))
                    {
                        cl.Seq = seq;
                    }
                    // A missing or malformed tcid becomes Guid.Empty, which is passed to
                    // ClBLL.Edit together with ayid.
                    if (!Guid.TryParse(context.Request.Form["tcid"], out tcid))
                    {
                        tcid = Guid.Empty;
                    }
                    int re;
                    ClBLL.Instance.Edit(ayid, tcid, cl, out re);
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
        /// 删除班级（有学生或已参加考试的班级不能删除）
        /// </summary>
        private void DeleteClass(HttpContext context)
        {
            try
            {
                string s = context.Request.Form["clids"];
                // Empty pieces are dropped, so "a,,b," gives two entries. A missing clids field,
                // or any piece that is not a Guid, throws, and "2" is written before ClBLL is
                // called.
                string[] sids = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] ids = new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++)
                {
                    ids[i] = Guid.Parse(sids[i]);
                }
                int re;
                ClBLL.Instance.Delete(ids, out re);
                // Writing the int directly outputs its decimal text, the same output
                // Convert.ToString gives in the other actions.
                context.Response.Write(re);
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// Returning false tells ASP.NET not to reuse this handler instance for later requests.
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
