/*
 * Serves the AJAX posts of teacher administration: adding, editing, listing and deleting teachers,
 * assigning school, examination, grade and grade-subject masters for an academic year, and
 * generating, resetting, locking and unlocking teacher accounts. ProcessRequest requires a session
 * account, then dispatches on the form field action to one private method. Each method parses its
 * own form fields, calls a TcBLL.Instance method and writes a plain-text answer. Writes answer
 * with a numeric code; reads answer with a JavaScript-style nested array, and the paged reads
 * append '|' and the total count. Each of these methods catches its own exceptions and writes a
 * fallback value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using Common;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// TcList 的摘要说明
    /// </summary>
    public class TcList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            // Without a session account, a SystemException leaves the handler uncaught unless the
            // path ends with /Login.aspx. The message includes Session.Timeout in minutes.
            AccountInfo accountInfo = (AccountInfo)context.Session["AccountInfo"];
            if (accountInfo == null)
            {
                if (!context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
                {
                    SystemException reEx = new SystemException("Session已过期，请重新登录!");
                    reEx.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                    throw reEx;
                }
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];

            // Actions are matched with case-sensitive equality, so 'add' and 'Delete' must be sent
            // with exactly that casing. An unknown or missing action writes nothing.
            if ("add".Equals(action))
            {
                this.AddTc(context);
            }
            else if ("getpaged".Equals(action))
            {
                this.GetPagedList(context);
            }
            else if ("edit".Equals(action))
            {
                this.EditTc(context);
            }
            else if ("GetList".Equals(action))
            {
                this.GetList(context);
            }
            //安排首席教师
            else if ("SaveSchoolMasterSettings".Equals(action))
            {
                this.SaveSchoolMasterSettings(context);
            }
            //安排考试组长
            else if ("SaveExaminationMasterSettings".Equals(action))
            {
                this.SaveExaminationMasterSettings(context);
            }
            //安排年级组长
            else if ("GetCurrentGradeMaster".Equals(action))
            {
                this.GetCurrentGradeMaster(context);
            }
            else if ("SaveGradeMasterSettings".Equals(action))
            {
                this.SaveGradeMasterSettings(context);
            }
            //安排科目组长
            else if ("GetCurrentGradeSubjectMaster".Equals(action))
            {
                this.GetCurrentGradeSubjectMaster(context);
            }
            else if ("SaveGradeSubjectMasterSettings".Equals(action))
            {
                this.SaveGradeSubjectMasterSettings(context);
            }
            //生成教师帐户
            else if ("GetPagedAccount".Equals(action))
            {
                this.GetPagedAccount(context);
            }
            else if ("GenerateTeacherAccount".Equals(action)) 
            {
                this.GenerateTeacherAccount(context);
            }
            else if ("ResetAccount".Equals(action))
            {
                this.ResetAccount(context);
            }
            else if ("UnLockAccount".Equals(action))
            {
                this.UnLockAccount(context);
            }
            else if ("LockAccount".Equals(action))
            {
                this.LockAccount(context);
            }
            else if ("Delete".Equals(action))
            {
                this.DeleteTc(context);
            }
        }

        /// <summary>
        /// 新增一个教师
        /// </summary>
        /// <param name="context"></param>
        private void AddTc(HttpContext context)
        {
            // seq is optional: a missing or non-numeric value leaves Seq null instead of failing
            // the add.
            int seq;
            int? Seq = null;
            try
            {
                if (Int32.TryParse(context.Request.Form["seq"], out seq))
                {
                    Seq = seq;
                }
                // Trim on a missing field throws and lands in the catch, so every text field must
                // be posted, even when it is empty.
                string birthday = context.Request.Form["birthday"].Trim();
                string tccode = context.Request.Form["tccode"].Trim();
                string tcname = context.Request.Form["tcname"].Trim();
                string edulevel = context.Request.Form["edulevel"].Trim();
                string remark = context.Request.Form["remark"].Trim();
                string status = context.Request.Form["status"].Trim();

                // status must be integer text. Convert.ToInt32 throws on 'x' or an empty string,
                // and that answers 2.
                TcInfo tcinfo = new TcInfo();
                tcinfo.Tccode = tccode;
                tcinfo.Tcname = tcname;
                tcinfo.Edulevel = edulevel;
                tcinfo.Remark = remark;
                //级别
                tcinfo.Seq = Seq;
                //状态
                tcinfo.Status = Convert.ToInt32(status);

                DateTime? birthdayDatetime = null;
                DateTime tempDatetime;
                // A blank or unparsable birthday is stored as null instead of rejecting the
                // request.
                if (!String.IsNullOrWhiteSpace(birthday) && DateTime.TryParse(birthday, out tempDatetime))
                {
                    birthdayDatetime = tempDatetime;
                }
                tcinfo.Birthday = birthdayDatetime;

                int errorcode;

                BLL.TcBLL.Instance.Add(tcinfo, out errorcode);

                // The answer is held back 100 ms after the BLL call returns.
                System.Threading.Thread.Sleep(100);
                context.Response.Write(Convert.ToString(errorcode));

            }
            catch (Exception)
            {
                // Failures here answer 2, while EditTc answers 1 for the same kinds of failure.
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// Passes the posted comma-separated user list to SaveSchoolMasterSettings for one academic
        /// year. RemoveEmptyEntries turns an empty string into an empty array. A missing or
        /// malformed ayid makes Guid.Parse throw, which answers 1. The BLL result is written as its
        /// decimal text.
        /// </summary>
        private void SaveSchoolMasterSettings(HttpContext context)
        {
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                String schoolmasteropts = context.Request.Form["schoolmasters"];
                string[] schoolmasters = schoolmasteropts.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                int result;
                BLL.TcBLL.Instance.SaveSchoolMasterSettings(schoolmasters, ayid, out result);
                context.Response.Write(result);
            }
            catch (Exception e)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// This follows the same pattern as SaveSchoolMasterSettings, with the examinationmasters
        /// field and the examination master setting.
        /// </summary>
        private void SaveExaminationMasterSettings(HttpContext context)
        {
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                String examinationMasteropts = context.Request.Form["examinationmasters"];
                string[] examinationMasters = examinationMasteropts.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                int result;
                BLL.TcBLL.Instance.SaveExaminationMasterSettings(examinationMasters, ayid, out result);
                context.Response.Write(result);
            }
            catch (Exception e)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// Returns the grade masters of one grade in one academic year as [['code','name'],...],
        /// with both values JavaScript-string-encoded for the single quotes. A non-numeric grade or
        /// a bad ayid throws and answers [].
        /// </summary>
        private void GetCurrentGradeMaster(HttpContext context)
        {
            try
            {
                int grade = Int32.Parse(context.Request.Form["grade"]);
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                IList<GradeMasterInfo> masterlist = new List<GradeMasterInfo>();
                StringBuilder sb = new StringBuilder("[");
                if (BLL.TcBLL.Instance.GetCurrentGradeMasterList(ref masterlist, ayid, grade))
                {
                    foreach (GradeMasterInfo master in masterlist)
                    {
                        sb.AppendFormat("['{0}','{1}'],", HttpUtility.JavaScriptStringEncode(master.UserCode), HttpUtility.JavaScriptStringEncode(master.UserName));
                    }
                }
                // This removes the trailing comma of the last row; with no rows it is skipped,
                // leaving [].
                if (masterlist.Count > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                sb.Append("]");
                context.Response.Write(sb.ToString());
            }
            catch (Exception e)
            {
                context.Response.Write("[]");
            }
        }

        /// <summary>
        /// This follows the SaveSchoolMasterSettings pattern, scoped to one grade as well as one
        /// academic year. A non-numeric grade answers 1.
        /// </summary>
        private void SaveGradeMasterSettings(HttpContext context)
        {
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                int grade = Int32.Parse(context.Request.Form["grade"]);
                String gradeMasteropts = context.Request.Form["grademasters"];
                string[] grademasters = gradeMasteropts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int result;
                BLL.TcBLL.Instance.SaveGradeMasterSettings(grademasters, ayid, grade,out result);
                context.Response.Write(result);
            }
            catch (Exception e)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// Like GetCurrentGradeMaster, but scoped to a subject as well. grade, ayid and subid must
        /// all parse, otherwise the answer is [].
        /// </summary>
        private void GetCurrentGradeSubjectMaster(HttpContext context)
        {
            try
            {
                int grade = Int32.Parse(context.Request.Form["grade"]);
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                IList<GradeSubjectMasterInfo> masterlist = new List<GradeSubjectMasterInfo>();
                StringBuilder sb = new StringBuilder("[");
                if (BLL.TcBLL.Instance.GetCurrentGradeSubjectMasterList(ref masterlist, ayid, grade, subid))
                {
                    foreach (GradeMasterInfo master in masterlist)
                    {
                        sb.AppendFormat("['{0}','{1}'],", HttpUtility.JavaScriptStringEncode(master.UserCode), HttpUtility.JavaScriptStringEncode(master.UserName));
                    }
                }
                if (masterlist.Count > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                sb.Append("]");
                context.Response.Write(sb.ToString());
            }
            catch (Exception e)
            {
                context.Response.Write("[]");
            }
        }

        /// <summary>
        /// Scoped to one grade and one subject within the academic year. Any field that fails to
        /// parse answers 1 before the BLL is reached.
        /// </summary>
        private void SaveGradeSubjectMasterSettings(HttpContext context)
        {
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                int grade = Int32.Parse(context.Request.Form["grade"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                String gradeSubjectMasteropts = context.Request.Form["gradesubjectmasters"];
                string[] gradeSubjectMasters = gradeSubjectMasteropts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int result;
                BLL.TcBLL.Instance.SaveGradeSubjectMasterSettings(gradeSubjectMasters, ayid, grade, subid, out result);
                context.Response.Write(result);
            }
            catch (Exception e)
            {
                context.Response.Write("1");
            }
        }
        /// <summary>
        /// 编辑教师
        /// </summary>
        /// <param name="context"></param>
        private void EditTc(HttpContext context)
        {
            // Handles fields the same way AddTc does, but requires a valid tcid. An invalid tcid
            // writes 1 without touching the BLL, and every exception also answers 1.
            int seq;
            int? Seq = null;
            try
            {
                Guid tcid;
                if (Guid.TryParse(context.Request.Form["tcid"], out tcid))
                {
                    if (Int32.TryParse(context.Request.Form["seq"], out seq))
                    {
                        Seq = seq;
                    }
                    string birthday = context.Request.Form["birthday"].Trim();
                    string tccode = context.Request.Form["tccode"].Trim();
                    string tcname = context.Request.Form["tcname"].Trim();
                    string edulevel = context.Request.Form["edulevel"].Trim();
                    string remark = context.Request.Form["remark"].Trim();
                    string status = context.Request.Form["status"].Trim();

                    TcInfo tcinfo = new TcInfo();
                    tcinfo.Tcid = tcid;
                    tcinfo.Tccode = tccode;
                    tcinfo.Tcname = tcname;
                    tcinfo.Edulevel = edulevel;
                    tcinfo.Remark = remark;
                    //级别
                    tcinfo.Seq = Seq;
                    //状态
                    tcinfo.Status = Convert.ToInt32(status);

                    DateTime? birthdayDatetime = null;
                    DateTime tempDatetime;
                    if (!String.IsNullOrWhiteSpace(birthday) && DateTime.TryParse(birthday, out tempDatetime))
                    {
                        birthdayDatetime = tempDatetime;
                    }
                    tcinfo.Birthday = birthdayDatetime;

                    int errorcode;

                    BLL.TcBLL.Instance.Update(tcinfo, out errorcode);

                    System.Threading.Thread.Sleep(100);
                    context.Response.Write(Convert.ToString(errorcode));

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
        ///  通过ＡＪＡＸ获取分页数据
        /// </summary>
        /// <param name="context"></param>
        private void GetPagedList(HttpContext context)
        {
            // Both paging numbers must parse, and the three filter fields must be posted because
            // Trim throws on a missing one. Any failure answers []|0, so the client can always
            // split on '|'.
            int pageIndex, pageSize;
            string tccode, tcname, edulevel;
            try
            {
                if (Int32.TryParse(context.Request.Form["pageIndex"], out pageIndex) && Int32.TryParse(context.Request.Form["pageSize"], out pageSize))
                {
                    tccode = context.Request.Form["tccode"].Trim();
                    tcname = context.Request.Form["tcname"].Trim();
                    edulevel = context.Request.Form["edulevel"].Trim();

                    BLL.TcBLL tcBll = BLL.TcBLL.Instance;
                    IList<TcInfo> tclist = new List<TcInfo>();
                    int recordCount = 0;
                    if (tcBll.GetPagedTeacher(ref tclist, pageIndex, pageSize, out recordCount, tccode, tcname, edulevel))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (TcInfo tc in tclist)
                        {
                            // Seven columns per teacher: id, code, name, birthday as yyyy-MM-dd or
                            // empty, education level, a status label and seq or empty. The label
                            // is 在岗 when Status equals StatusEnum.enable and 离岗 for every other
                            // value.
                            sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}'],",tc.Tcid, HttpUtility.JavaScriptStringEncode(tc.Tccode), HttpUtility.JavaScriptStringEncode(tc.Tcname), (tc.Birthday.HasValue ? tc.Birthday.Value.ToString("yyyy-MM-dd") : ""), HttpUtility.JavaScriptStringEncode(tc.Edulevel), ((tc.Status == (int)StatusEnum.enable) ? "在岗" : "离岗"),tc.Seq.HasValue?Convert.ToString(tc.Seq.Value):"");
                        }
                        if (tclist.Count > 0)
                        {
                            sb.Remove(sb.Length - 1, 1);
                        }
                        sb.Append("]");
                        // Example: a page of two rows out of 37 matches gives [[...],[...]]|37.
                        // Here 37 is the recordCount from GetPagedTeacher, not the page size.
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
            catch (Exception ex)
            {
                context.Response.Write("[]" + "|" + "0");
            }
        }

        /// <summary>
        /// An unpaged read with the same filters and row layout as GetPagedList but without the
        /// '|count' suffix; errors answer [].
        /// </summary>
        private void GetList(HttpContext context)
        {
            try
            {
                string tccode = context.Request.Form["tccode"].Trim();
                string tcname = context.Request.Form["tcname"].Trim();
                string edulevel = context.Request.Form["edulevel"].Trim();

                BLL.TcBLL tcBll = BLL.TcBLL.Instance;
                IList<TcInfo> tclist = new List<TcInfo>();

                if (tcBll.GetTeacher(ref tclist, tccode, tcname, edulevel))
                {
                    StringBuilder sb = new StringBuilder("[");
                    foreach (TcInfo tc in tclist)
                    {

                        sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}'],", tc.Tcid, HttpUtility.JavaScriptStringEncode(tc.Tccode), HttpUtility.JavaScriptStringEncode(tc.Tcname), (tc.Birthday.HasValue ? tc.Birthday.Value.ToString("yyyy-MM-dd") : ""), HttpUtility.JavaScriptStringEncode(tc.Edulevel), ((tc.Status == (int)StatusEnum.enable) ? "在岗" : "离岗"), tc.Seq.HasValue ? Convert.ToString(tc.Seq.Value) : "");
                    }
                    if (tclist.Count > 0)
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
            catch (Exception ex)
            {
                context.Response.Write("[]");
            }
        }

        /// <summary>
        ///  通过ＡＪＡＸ获取用户帐户分页数据
        /// </summary>
        /// <param name="context"></param>
        private void GetPagedAccount(HttpContext context)
        {
            // All four numbers must parse. assignStatus and lockStatus are filter codes passed
            // straight to the BLL, which takes lockStatus before assignStatus.
            int pageIndex, pageSize;
            int assignStatus, lockStatus;//分配状态，锁定状态
            string tccode, tcname, edulevel;
            try
            {
                if (Int32.TryParse(context.Request.Form["pageIndex"], out pageIndex) && Int32.TryParse(context.Request.Form["pageSize"], out pageSize)
                    && Int32.TryParse(context.Request.Form["assignStatus"], out assignStatus) && Int32.TryParse(context.Request.Form["lockStatus"], out lockStatus))
                {
                    tccode = context.Request.Form["tccode"].Trim();
                    tcname = context.Request.Form["tcname"].Trim();
                    edulevel = context.Request.Form["edulevel"].Trim();

                    BLL.TcBLL tcBll = BLL.TcBLL.Instance;
                    IList<AccountInfo> tclist = new List<AccountInfo>();
                    int recordCount = 0;
                    if (tcBll.GetPagedTeacherAccount(ref tclist, pageIndex, pageSize, out recordCount, tccode, tcname, edulevel, lockStatus, assignStatus))
                    {
                        StringBuilder sb = new StringBuilder("[");
                        foreach (AccountInfo account in tclist)
                        {
                            // Columns: user id, user code, user name, an assignment label, a lock
                            // label, creation date as yyyy-MM-dd and last login as yyyy-MM-dd
                            // HH:mm:ss. The assignment label is 未分配 when UserId is blank and 已分配
                            // otherwise. The lock label is 未锁定 for LockStatusEnum.UnLocked, 已锁定
                            // for Locked, and empty when IsLockedOut is null or any other value. A
                            // missing date gives an empty column.
                            sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}'],",
                                HttpUtility.JavaScriptStringEncode(account.Userinfo.UserId),
                                HttpUtility.JavaScriptStringEncode(account.Userinfo.UserCode),
                                HttpUtility.JavaScriptStringEncode(account.Userinfo.UserName),
                                String.IsNullOrWhiteSpace(account.Userinfo.UserId) ? "未分配" : "已分配",
                                (account.Userinfo.IsLockedOut.HasValue && account.Userinfo.IsLockedOut == (int)LockStatusEnum.UnLocked) ? "未锁定" : ((account.Userinfo.IsLockedOut.HasValue && account.Userinfo.IsLockedOut == (int)LockStatusEnum.Locked) ? "已锁定" : ""),
                                account.Userinfo.CreateDateTime.HasValue ? account.Userinfo.CreateDateTime.Value.ToString("yyyy-MM-dd") : "",
                                account.Userinfo.LastLoginDateTime.HasValue?account.Userinfo.LastLoginDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"):""
                                );                             
                        }
                        if (tclist.Count > 0)
                        {
                            sb.Remove(sb.Length - 1, 1);
                        }
                        sb.Append("]");
                        // Same suffix as GetPagedList: the rows, then '|' and the total count of
                        // matching accounts.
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
            catch (Exception ex)
            {
                context.Response.Write("[]" + "|" + "0");
            }
        }

        /// <summary>
        /// 生成教师帐户
        /// </summary>
        /// <param name="context"></param>
        private void GenerateTeacherAccount(HttpContext context)
        {
            try
            {
                // Convert.ToInt32 turns a missing generatetype into 0 and throws on non-numeric
                // text. preaccount must be posted because Trim is called on it.
                // GenerateBatchAccount's true or false becomes 0 or 1.
                int generatetype = Convert.ToInt32(context.Request.Form["generatetype"]);
                String preaccount = context.Request.Form["preaccount"].Trim();
                String tccodesOpt = context.Request.Form["tccodes"];
                string[] tccodes = tccodesOpt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (BLL.TcBLL.Instance.GenerateBatchAccount(generatetype,preaccount,tccodes))
                {
                    context.Response.Write("0");
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 重设所选帐号的密码
        /// </summary>
        /// <param name="context"></param>
        private void ResetAccount(HttpContext context)
        {
            try
            {
                // A missing tccodes field makes Split throw and answers 1. An empty string passes
                // an empty array to ResetPassword.
                String tccodesOpt = context.Request.Form["tccodes"];
                string[] tccodes = tccodesOpt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (BLL.TcBLL.Instance.ResetPassword(tccodes))
                {
                    context.Response.Write("0");
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 锁定所选帐号
        /// </summary>
        /// <param name="context"></param>
        private void LockAccount(HttpContext context)
        {
            try
            {
                // Lock and unlock share SetLockStatus and differ only in the LockStatusEnum value
                // they pass; true answers 0 and false answers 1.
                String tccodesOpt = context.Request.Form["tccodes"];
                string[] tccodes = tccodesOpt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (BLL.TcBLL.Instance.SetLockStatus(tccodes, (int)LockStatusEnum.Locked))
                {
                    context.Response.Write("0");
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 解锁所选帐号
        /// </summary>
        /// <param name="context"></param>
        private void UnLockAccount(HttpContext context)
        {
            try
            {
                String tccodesOpt = context.Request.Form["tccodes"];
                string[] tccodes = tccodesOpt.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                // Passes LockStatusEnum.UnLocked for the same comma-separated codes that
                // LockAccount handles.
                if (BLL.TcBLL.Instance.SetLockStatus(tccodes,(int)LockStatusEnum.UnLocked))
                {
                    context.Response.Write("0");
                }
                else
                {
                    context.Response.Write("1");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("1");
            }
        }

        private void DeleteTc(HttpContext context)
        {
            try
            {
                String tcidsOpt = context.Request.Form["tcids"];
                string[] tcids = tcidsOpt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Every id is parsed before Delete is called, so one malformed id aborts the whole
                // batch with 1 and this request deletes nothing. Otherwise the BLL error code is
                // written as its decimal text.
                Guid[] tcGuids = new Guid[tcids.Length];
                for (int i = 0; i < tcids.Length; i++)
                {
                    tcGuids[i] = Guid.Parse(tcids[i]);
                }
                int errorcode;
                BLL.TcBLL.Instance.Delete(tcGuids, out errorcode);
                context.Response.Write(errorcode);
            }
            catch (Exception ex)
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
