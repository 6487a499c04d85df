/*
 * An ASP.NET handler that serves AJAX posts for student records, student login accounts and class
 * transfers. ProcessRequest first requires a logged-in AccountInfo in the session. It then
 * dispatches on the posted "action" field to one private method. That method reads further form
 * fields, calls the StuBLL singleton and writes a plain-text reply. Paged queries reply with a
 * JavaScript-style array of single-quoted rows, then "|" and the total record count, or "[]|0" on
 * failure; write operations reply with short numeric status codes. Each private method catches its
 * own exceptions and turns them into one of these replies.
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
    /// 学生、学生账户与学生转班
    /// </summary>
    public class StuList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            // The session account is checked here and later handed to ShiftClass, which records
            // its UserId as the operator of a transfer.
            AccountInfo acc = (AccountInfo)context.Session["AccountInfo"];
            // A missing session is rejected unless the request path ends with "/Login.aspx"; the
            // request is then aborted by throwing rather than by writing a reply.
            if (acc == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                // Data["msg"] carries a user-facing message built from the session timeout in
                // minutes, e.g. a timeout of 20 yields "您在20分钟内未使用过系统…".
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            // Actions are compared case-sensitively, so "Delete" and "delete" differ; a missing or
            // unknown action matches no branch and the response body stays empty.
            string action = context.Request.Form["action"];
            if ("add".Equals(action))
            {
                SaveStu(context);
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
                DeleteStu(context);
            }
            //学生帐户
            else if ("GetPagedAccount".Equals(action))
            {
                GetPagedAccount(context);
            }
            else if ("GenerateAccount".Equals(action) || "ResetAccount".Equals(action) || "LockAccount".Equals(action) || "UnLockAccount".Equals(action))
            {
                // These four account actions share one method, which branches on the action name
                // again to pick the StuBLL call.
                SetAccount(context, action);
            }
            //学生转班
            else if ("ShiftClass".Equals(action))
            {
                ShiftClass(context, acc);
            }
            else if ("GetPagedShiftClass".Equals(action))
            {
                GetPagedShiftClass(context);
            }
        }

        /// <summary>
        /// 从表单读取学生信息，缺少字段时抛出异常
        /// </summary>
        private StuInfo ReadStu(HttpContext context)
        {
            // A missing text field makes Form return null and Trim throw. Null status, startyear
            // or grade become 0 through Convert.ToInt32, but non-numeric text throws. Guid.Parse
            // throws on a missing or malformed clid. Callers catch all of these and reply "2".
            StuInfo stu = new StuInfo();
            stu.Stcode = context.Request.Form["stcode"].Trim();
            stu.Stname = context.Request.Form["stname"].Trim();
            stu.Sex = context.Request.Form["sex"].Trim();
            stu.Tel = context.Request.Form["tel"].Trim();
            stu.Addr = context.Request.Form["addr"].Trim();
            stu.Remark = context.Request.Form["remark"].Trim();
            stu.Status = Convert.ToInt32(context.Request.Form["status"]);
            stu.Startyear = Convert.ToInt32(context.Request.Form["startyear"]);
            stu.Grade = Convert.ToInt32(context.Request.Form["grade"]);
            stu.Clinfo.Clid = Guid.Parse(context.Request.Form["clid"]);
            int seq;
            // seq and birthday are optional: empty or unparsable input leaves the property at
            // whatever StuInfo already holds.
            if (int.TryParse(context.Request.Form["seq"], out seq))
            {
                stu.Seq = seq;
            }
            DateTime birthday;
            if (DateTime.TryParse(context.Request.Form["birthday"], out birthday))
            {
                stu.Birthday = birthday;
            }
            return stu;
        }

        private void SaveStu(HttpContext context)
        {
            try
            {
                StuInfo stu = ReadStu(context);
                // Trimming happened in ReadStu, so a code or name of only spaces counts as blank
                // here and is rejected with "2" without calling the BLL.
                if (!string.IsNullOrWhiteSpace(stu.Stcode) && !string.IsNullOrWhiteSpace(stu.Stname))
                {
                    int re;
                    // The BLL sets re and its decimal text is the reply; the handler's own
                    // validation and parse failures reply "2".
                    StuBLL.Instance.Add(stu, out re);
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

        private void Edit(HttpContext context)
        {
            try
            {
                StuInfo stu = ReadStu(context);
                // Edit needs stid on top of the ReadStu fields. It does not repeat SaveStu's blank
                // check, so a blank code or name is passed to Update as it is.
                stu.Stid = Guid.Parse(context.Request.Form["stid"]);
                int re;
                StuBLL.Instance.Update(stu, out re);
                context.Response.Write(Convert.ToString(re));
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// 分页学生：[['stid','stcode','stname','sex','birthday','startyear','在校|离校','seq','tel','addr','clid','clname','remark'],…]|记录数
        /// </summary>
        private void GetPagedList(HttpContext context)
        {
            int pageIndex, pageSize, grade;
            try
            {
                // All three integers must parse, or an ArgumentException is thrown and caught into
                // "[]|0". The stcode, stname and clid filters are passed raw and may be null.
                if (int.TryParse(context.Request.Form["pageIndex"], out pageIndex) && int.TryParse(context.Request.Form["pageSize"], out pageSize)
                    && int.TryParse(context.Request.Form["grade"], out grade))
                {
                    IList<StuInfo> list = new List<StuInfo>();
                    int recordCount;
                    // The list is filled through ref, and the boolean reports whether the data
                    // access succeeded; false is turned into the same "[]|0" reply.
                    if (StuBLL.Instance.GetPagedStudent(ref list, pageIndex, pageSize, out recordCount, context.Request.Form["stcode"],
                        context.Request.Form["stname"], grade, context.Request.Form["clid"]))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (StuInfo st in list)
                        {
                            // Text fields are JavaScript-string-encoded because each value sits
                            // inside single quotes, so a quote in a name cannot end the literal.
                            // Guids, integers and formatted dates are written unencoded. Birthday
                            // and seq become '' when null, and status shows 在校 only for the enable
                            // value.
                            sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}', '{11}', '{12}'],",
                                st.Stid, HttpUtility.JavaScriptStringEncode(st.Stcode), HttpUtility.JavaScriptStringEncode(st.Stname), HttpUtility.JavaScriptStringEncode(st.Sex), st.Birthday.HasValue ? st.Birthday.Value.ToString("yyyy-MM-dd") : "",
                                st.Startyear, st.Status == (int)StatusEnum.enable ? "在校" : "离校", st.Seq.HasValue ? Convert.ToString(st.Seq.Value) : "",
                                HttpUtility.JavaScriptStringEncode(st.Tel), HttpUtility.JavaScriptStringEncode(st.Addr), st.Clinfo.Clid, HttpUtility.JavaScriptStringEncode(st.Clinfo.Clname), HttpUtility.JavaScriptStringEncode(st.Remark));
                        }
                        if (list.Count > 0)
                        {
                            // Each row ends with a comma, so the last one is dropped: "[[a],[b],"
                            // becomes "[[a],[b]". An empty list skips this, so the reply is "[]".
                            sb.Remove(sb.Length - 1, 1);
                        }
                        sb.Append("]");
                        // A two-row page of a 57-row result looks like "[[…],[…]]|57".
                        context.Response.Write(sb.ToString() + "|" + Convert.ToString(recordCount));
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
            catch (Exception)
            {
                // Failure uses the same shape as an empty result, so the client reads it as zero
                // rows.
                context.Response.Write("[]" + "|" + "0");
            }
        }

        private void DeleteStu(HttpContext context)
        {
            try
            {
                // Ids come comma-separated with empty entries dropped, so "a,,b," yields two. A
                // missing field or any malformed Guid throws before the BLL is called, so nothing
                // is deleted and "2" is written.
                string[] sids = context.Request.Form["stids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] ids = new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++)
                {
                    ids[i] = Guid.Parse(sids[i]);
                }
                int re;
                StuBLL.Instance.Delete(ids, out re);
                // The integer is written through Write(object), giving the same decimal text as
                // the other replies.
                context.Response.Write(re);
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// 所选学生（stcodes）的帐户：生成（默认密码）、重设密码、锁定、解锁；写出 0 成功，1 失败
        /// </summary>
        private void SetAccount(HttpContext context, string action)
        {
            try
            {
                // Student codes are comma-separated like the ids in DeleteStu. A missing field
                // throws and is caught as "1".
                string[] stcodes = context.Request.Form["stcodes"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                bool ok;
                // Only generation reads generatetype (null becomes 0) and preaccount, which must
                // be present because it is trimmed.
                if ("GenerateAccount".Equals(action))
                    ok = StuBLL.Instance.GenerateBatchAccount(Convert.ToInt32(context.Request.Form["generatetype"]), context.Request.Form["preaccount"].Trim(), stcodes);
                else if ("ResetAccount".Equals(action))
                    ok = StuBLL.Instance.ResetPassword(stcodes);
                else
                    ok = StuBLL.Instance.SetLockStatus(stcodes, "LockAccount".Equals(action) ? (int)LockStatusEnum.Locked : (int)LockStatusEnum.UnLocked);
                // Every BLL call here returns only success or failure, which maps to "0" or "1".
                context.Response.Write(ok ? "0" : "1");
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 分页学生帐户：[['userid','usercode','username','已分配|未分配','未锁定|已锁定|','createdate','lastlogin'],…]|记录数
        /// </summary>
        private void GetPagedAccount(HttpContext context)
        {
            int pageIndex, pageSize, grade;
            int assignStatus, lockStatus;//分配状态，锁定状态
            try
            {
                // All five integers must parse, including the assignment and lock filters; the
                // text filters stay optional.
                if (int.TryParse(context.Request.Form["pageIndex"], out pageIndex) && int.TryParse(context.Request.Form["pageSize"], out pageSize)
                    && int.TryParse(context.Request.Form["grade"], out grade)
                    && int.TryParse(context.Request.Form["assignStatus"], out assignStatus) && int.TryParse(context.Request.Form["lockStatus"], out lockStatus))
                {
                    IList<AccountInfo> list = new List<AccountInfo>();
                    int recordCount;
                    if (StuBLL.Instance.GetPagedStudentAccount(ref list, pageIndex, pageSize, out recordCount, context.Request.Form["stcode"],
                        context.Request.Form["stname"], grade, context.Request.Form["clid"], lockStatus, assignStatus))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (AccountInfo account in list)
                        {
                            // Assignment is derived from whether UserId is blank. Lock state has
                            // three outcomes: UnLocked gives 未锁定, Locked gives 已锁定, and null or
                            // any other value gives ''. The creation date is date-only, while the
                            // last login keeps the time.
                            sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}'],",
                                HttpUtility.JavaScriptStringEncode(account.Userinfo.UserId),
                                HttpUtility.JavaScriptStringEncode(account.Userinfo.UserCode),
                                HttpUtility.JavaScriptStringEncode(account.Userinfo.UserName),
                                String.IsNullOrWhiteSpace(account.Userinfo.UserId) ? "未分配" : "已分配",
                                (account.Userinfo.IsLockedOut.HasValue && account.Userinfo.IsLockedOut == (int)LockStatusEnum.UnLocked) ? "未锁定" : ((account.Userinfo.IsLockedOut.HasValue && account.Userinfo.IsLockedOut == (int)LockStatusEnum.Locked) ? "已锁定" : ""),
                                account.Userinfo.CreateDateTime.HasValue ? account.Userinfo.CreateDateTime.Value.ToString("yyyy-MM-dd") : "",
                                account.Userinfo.LastLoginDateTime.HasValue ? account.Userinfo.LastLoginDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
                        }
                        if (list.Count > 0)
                        {
                            sb.Remove(sb.Length - 1, 1);
                        }
                        sb.Append("]");
                        context.Response.Write(sb.ToString() + "|" + Convert.ToString(recordCount));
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
            catch (Exception)
            {
                context.Response.Write("[]" + "|" + "0");
            }
        }

        /// <summary>
        /// 所选学生转到目的班级，记下操作人账号
        /// </summary>
        private void ShiftClass(HttpContext context, AccountInfo acc)
        {
            try
            {
                // ayid and clid are required Guids; a missing remark makes Trim throw. Any of
                // these failures, like a bad student id, ends in "1" before the BLL call.
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                string remark = context.Request.Form["remark"].Trim();
                string[] sids = context.Request.Form["stids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] ids = new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++)
                {
                    ids[i] = Guid.Parse(sids[i]);
                }
                int count;
                // The operator id comes from the session account checked in ProcessRequest. The
                // moved count is not used, so the client only learns success ("0") or failure
                // ("1").
                if (StuBLL.Instance.ShiftClass(ayid, ids, clid, acc.Userinfo.UserId, remark, out count))
                {
                    context.Response.Write("0");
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
        /// 分页转班记录：[['stcode','stname','ayname','term','shifttime','sourcegrade','sourceclname','destinationgrade','destinationclname','usercode','remark'],…]|记录数
        /// </summary>
        private void GetPagedShiftClass(HttpContext context)
        {
            int pageIndex, pageSize;
            try
            {
                // Only the paging integers are required here; the stcode and stname filters may be
                // absent.
                if (int.TryParse(context.Request.Form["pageIndex"], out pageIndex) && int.TryParse(context.Request.Form["pageSize"], out pageSize))
                {
                    IList<ShiftClassInfo> list = new List<ShiftClassInfo>();
                    int recordCount;
                    if (StuBLL.Instance.GetPagedShiftClassStudent(ref list, pageIndex, pageSize, out recordCount, context.Request.Form["stcode"], context.Request.Form["stname"]))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (ShiftClassInfo sc in list)
                        {
                            // Term and the source and destination grades are written unencoded,
                            // and the shift time keeps seconds. Every text field is encoded for
                            // the same single-quote reason as in GetPagedList.
                            sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}'],",
                                HttpUtility.JavaScriptStringEncode(sc.Stcode), HttpUtility.JavaScriptStringEncode(sc.Stname), HttpUtility.JavaScriptStringEncode(sc.Ayname), sc.Term, sc.ShiftTime.ToString("yyyy-MM-dd HH:mm:ss"),
                                sc.SourceGrade, HttpUtility.JavaScriptStringEncode(sc.SourceClname), sc.DestinationGrade, HttpUtility.JavaScriptStringEncode(sc.DestinationClname), HttpUtility.JavaScriptStringEncode(sc.Usercode), HttpUtility.JavaScriptStringEncode(sc.Remark));
                        }
                        if (list.Count > 0)
                        {
                            sb.Remove(sb.Length - 1, 1);
                        }
                        sb.Append("]");
                        context.Response.Write(sb.ToString() + "|" + Convert.ToString(recordCount));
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
            catch (Exception)
            {
                context.Response.Write("[]" + "|" + "0");
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a fresh handler for each request instead of reusing
        /// one across requests.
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
