/*
 * Serves the exam-management screens over form posts. It dispatches on the action field to
 * routines that create, edit, delete and page exams, choose participating classes and students,
 * generate examinee numbers, and load, save and track score entry. Each routine calls ExamBLL,
 * ClBLL or SubBLL and writes plain text: a numeric status code, or an array literal with
 * single-quoted items, sometimes several joined by "|". Every action routine catches all
 * exceptions and writes a fixed fallback in the same shape as a success reply. An account must be
 * in session before any action runs.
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
    /// 考试的摘要说明
    /// </summary>
    public class ExamList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo accountInfo = (AccountInfo)context.Session["AccountInfo"];
            // A request whose path ends with /Login.aspx may pass without an account. Any other
            // request without one throws before dispatch, with a message naming the session
            // timeout in minutes.
            if (accountInfo == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            // Action names are compared case-sensitively, for example "Delete" but "add" and
            // "edit". An unknown or missing action writes an empty body.
            if ("GetClassListByExid".Equals(action))
            {
                GetClassListByExid(context);
            }
            else if ("GetSubListByExid".Equals(action))
            {
                GetSubListByExid(context);
            }
            else if ("add".Equals(action))
            {
                AddExam(context);
            }
            else if ("edit".Equals(action))
            {
                EditExam(context);
            }
            else if ("Delete".Equals(action))
            {
                DeleteExam(context);
            }
            else if ("getpaged".Equals(action))
            {
                GetPagedExam(context);
            }
            //设置参考班级
            else if ("GetClassSettingByExid".Equals(action))
            {
                GetClassSettingByExid(context);
            }
            else if ("AddClassesByExid".Equals(action))
            {
                AddClassesByExid(context);
            }
            //参考学生
            else if ("InitExamstudents".Equals(action))
            {
                InitExamstudents(context);
            }
            else if ("GetStudentsByExid".Equals(action))
            {
                GetStudentsByExid(context);
            }
            else if ("QuitExam".Equals(action) || "JoinExam".Equals(action))
            {
                QuitOrJoinExam(context, action);
            }
            else if ("DeleteAllExamstuByExid".Equals(action))
            {
                DeleteAllExamstuByExid(context);
            }
            //生成考号
            else if ("GetExamByGrade".Equals(action))
            {
                GetExamByGrade(context);
            }
            else if ("GenerateExamineeNumber".Equals(action))
            {
                GenerateExamineeNumber(context);
            }
            //成绩录入
            else if ("GetScoreTable".Equals(action))
            {
                GetScoreTable(context);
            }
            else if ("SaveScore".Equals(action))
            {
                SaveScore(context);
            }
            //录入进度
            else if ("GetScoreInputProgressByEsid".Equals(action))
            {
                GetScoreInputProgressByEsid(context);
            }
        }

        /// <summary>
        /// 参加考试的班级：[['clid','clname'],...]
        /// </summary>
        private void GetClassListByExid(HttpContext context)
        {
            try
            {
                ExamInfo examInfo = new ExamInfo();
                IList<ClassInfo> unjoinedList = new List<ClassInfo>();
                IList<ClassInfo> joinedList = new List<ClassInfo>();
                int errorcode;
                StringBuilder sb = new StringBuilder("[");
                // Both lookups must succeed before anything is appended. GetExamById fills
                // examInfo, which GetListByExid then uses to split classes into unjoined and
                // joined lists. Only the joined list is written here. If either lookup fails, the
                // reply is just [].
                if (ExamBLL.Instance.GetExamById(Guid.Parse(context.Request.Form["exid"]), ref examInfo)
                    && ClBLL.Instance.GetListByExid(examInfo, ref unjoinedList, ref joinedList, out errorcode))
                {
                    foreach (ClassInfo info in joinedList)
                    {
                        // JavaScriptStringEncode escapes quotes and backslashes in the class name,
                        // so a name containing ' cannot end its item early.
                        sb.AppendFormat("['{0}', '{1}'],", info.Clid, HttpUtility.JavaScriptStringEncode(info.Clname));
                    }
                    // Every entry ends with a comma, so the last comma is removed once something
                    // was written. For example, two classes give ['a', 'X'],['b', 'Y'] between the
                    // brackets. With no classes the reply is [].
                    if (joinedList.Count > 0)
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
        /// 考试的科目：[['subid','subname','fullscore'],...]
        /// </summary>
        private void GetSubListByExid(HttpContext context)
        {
            try
            {
                IList<SubInfo> list = new List<SubInfo>();
                StringBuilder sb = new StringBuilder("[");
                if (SubBLL.Instance.GetSubByExid(ref list, Guid.Parse(context.Request.Form["exid"]), false))
                {
                    foreach (SubInfo info in list)
                    {
                        // Fullscore is written in its default string form inside quotes, so the
                        // client receives it as text.
                        sb.AppendFormat("['{0}', '{1}', '{2}'],", info.Subid, HttpUtility.JavaScriptStringEncode(info.Subname), info.Fullscore);
                    }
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
        /// 考试表单：开始、结束日期可空，占总评比例与禁止登分（1禁止）不填时由数据层取默认值
        /// </summary>
        private ExamInfo ReadExam(HttpContext context)
        {
            ExamInfo examInfo = new ExamInfo();
            // A missing exname field makes Trim throw, and the calling action's catch writes its
            // failure code. A name of only spaces trims to empty and is rejected by the length
            // check below.
            examInfo.Exname = context.Request.Form["exname"].Trim();
            examInfo.Extype = context.Request.Form["extype"];
            DateTime date;
            // Missing or unparseable dates leave Exsdate and Exedate unassigned. GetPagedExam
            // later writes unset dates as empty items.
            if (DateTime.TryParse(context.Request.Form["exsdate"], out date)) examInfo.Exsdate = date;
            if (DateTime.TryParse(context.Request.Form["exedate"], out date)) examInfo.Exedate = date;
            decimal percentage;
            // Percentage and ForbiddenStatus are assigned only when they parse; otherwise ExamInfo
            // keeps its initial values.
            if (decimal.TryParse(context.Request.Form["percentage"], out percentage)) examInfo.Percentage = percentage;
            int forbiddenstatus;
            if (int.TryParse(context.Request.Form["forbiddenstatus"], out forbiddenstatus)) examInfo.ForbiddenStatus = forbiddenstatus;
            if (examInfo.Exname.Length == 0) throw new ArgumentException("考试名称不能为空");
            return examInfo;
        }

        /// <summary>
        /// 新增考试：0成功，1同年级同专业已有同名考试，2失败
        /// </summary>
        private void AddExam(HttpContext context)
        {
            try
            {
                ExamInfo examInfo = ReadExam(context);
                // Academic year, grade and major are read only for new exams. Guid.Parse and
                // int.Parse throw on missing or bad values, and the catch writes "2".
                examInfo.Ayinfo.Ayid = Guid.Parse(context.Request.Form["ayid"]);
                examInfo.Grade = int.Parse(context.Request.Form["grade"]);
                examInfo.Major = context.Request.Form["major"];
                int errorcode;
                ExamBLL.Instance.Add(examInfo, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// 修改考试：0成功，1失败
        /// </summary>
        private void EditExam(HttpContext context)
        {
            try
            {
                ExamInfo examInfo = ReadExam(context);
                // Only exid is added to the fields from ReadExam, so an edit sends no ayid, grade
                // or major to Update.
                examInfo.Exid = Guid.Parse(context.Request.Form["exid"]);
                int errorcode;
                ExamBLL.Instance.Update(examInfo, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 删除考试（cp_deleteexam）：exids以逗号分隔
        /// </summary>
        private void DeleteExam(HttpContext context)
        {
            try
            {
                // Empty entries from stray commas are dropped. A missing exids field or any
                // non-Guid entry throws before Delete is called, and "1" is written.
                string[] ids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] exidArr = new Guid[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    exidArr[i] = Guid.Parse(ids[i]);
                }
                int errorcode;
                ExamBLL.Instance.Delete(exidArr, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 分页查询考试：[['exid','exname','extype','major','grade','开始日期','结束日期','percentage','forbiddenstatus'],...]|记录数
        /// </summary>
        private void GetPagedExam(HttpContext context)
        {
            try
            {
                // pageIndex and pageSize are required integers and throw when missing. grade is
                // optional and is passed as null when absent or not numeric.
                int pageIndex = int.Parse(context.Request.Form["pageIndex"]);
                int pageSize = int.Parse(context.Request.Form["pageSize"]);
                int grade;
                int? gr = null;
                if (int.TryParse(context.Request.Form["grade"], out grade)) gr = grade;
                IList<ExamInfo> list = new List<ExamInfo>();
                int recordCount;
                if (!ExamBLL.Instance.GetPagedExam(ref list, pageIndex, pageSize, out recordCount, context.Request.Form["exname"],
                    Guid.Parse(context.Request.Form["ayid"]), gr))
                {
                    // A false return becomes an exception, so the catch writes "[]|0" instead of a
                    // half-built array.
                    throw new ArgumentException("数据访问异常");
                }
                StringBuilder sb = new StringBuilder("[");
                foreach (ExamInfo info in list)
                {
                    // Each row has nine items in fixed order. Dates use yyyy-MM-dd, and a missing
                    // date becomes an empty item so the positions stay aligned. Only the exam name
                    // is escaped.
                    sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}'],", info.Exid, HttpUtility.JavaScriptStringEncode(info.Exname), info.Extype, info.Major, info.Grade,
                        info.Exsdate.HasValue ? info.Exsdate.Value.ToString("yyyy-MM-dd") : "", info.Exedate.HasValue ? info.Exedate.Value.ToString("yyyy-MM-dd") : "",
                        info.Percentage, info.ForbiddenStatus);
                }
                if (list.Count > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                sb.Append("]");
                // The out recordCount follows the array after "|". For example, three rows with
                // recordCount 45 give [...]|45.
                context.Response.Write(sb.ToString() + "|" + recordCount);
            }
            catch (Exception)
            {
                context.Response.Write("[]|0");
            }
        }

        /// <summary>
        /// Turns a class list into [['clid','clname','ctname'],...], escaping the class name and
        /// Ctinfo.Ctname for single quotes. An empty list gives [].
        /// </summary>
        private static string ClassArray(IList<ClassInfo> list)
        {
            StringBuilder sb = new StringBuilder("[");
            foreach (ClassInfo info in list)
            {
                sb.AppendFormat("['{0}', '{1}', '{2}'],", info.Clid, HttpUtility.JavaScriptStringEncode(info.Clname), HttpUtility.JavaScriptStringEncode(info.Ctinfo.Ctname));
            }
            if (list.Count > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.Append("]").ToString();
        }

        /// <summary>
        /// 同年级同专业的班级：[['clid','clname','ctname'],...未参考]|[...参考]
        /// </summary>
        private void GetClassSettingByExid(HttpContext context)
        {
            try
            {
                ExamInfo examInfo = new ExamInfo();
                IList<ClassInfo> unjoinedList = new List<ClassInfo>();
                IList<ClassInfo> joinedList = new List<ClassInfo>();
                int errorcode;
                // Unlike GetClassListByExid, a failed lookup here throws, so the fallback "[]|[]"
                // still has both halves.
                if (!ExamBLL.Instance.GetExamById(Guid.Parse(context.Request.Form["exid"]), ref examInfo)
                    || !ClBLL.Instance.GetListByExid(examInfo, ref unjoinedList, ref joinedList, out errorcode))
                {
                    throw new ArgumentException("数据访问异常");
                }
                // Unjoined classes come first and joined classes second, separated by "|".
                context.Response.Write(ClassArray(unjoinedList) + "|" + ClassArray(joinedList));
            }
            catch (Exception)
            {
                context.Response.Write("[]|[]");
            }
        }

        /// <summary>
        /// 指定参考班级：clids以逗号分隔；0成功，1失败
        /// </summary>
        private void AddClassesByExid(HttpContext context)
        {
            try
            {
                // Empty entries are dropped. A missing clids field or any non-Guid entry throws,
                // and "1" is written without calling ExamBLL.
                string[] ids = context.Request.Form["clids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] clidArr = new Guid[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    clidArr[i] = Guid.Parse(ids[i]);
                }
                int errorcode;
                // A missing or malformed exid throws here and also gives "1".
                ExamBLL.Instance.AddClassesByExid(Guid.Parse(context.Request.Form["exid"]), clidArr, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 按参考班级重新生成参考学生：0成功，1失败
        /// </summary>
        private void InitExamstudents(HttpContext context)
        {
            try
            {
                int errorcode;
                // Only exid is passed on; ExamBLL rebuilds the participants, and its out code is
                // written back.
                ExamBLL.Instance.InitExamstudents(Guid.Parse(context.Request.Form["exid"]), out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// Builds one eight-item row per participant, taking class, code, name and sex from Stuinfo
        /// and room, seat and examinee number from the participant record. Every text item is
        /// escaped for single quotes, and an empty list gives [].
        /// </summary>
        private static string ExamstuArray(IList<ExamstuInfo> list)
        {
            StringBuilder sb = new StringBuilder("[");
            foreach (ExamstuInfo info in list)
            {
                sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'],", info.Stuinfo.Stid, HttpUtility.JavaScriptStringEncode(info.Stuinfo.Clinfo.Clname), HttpUtility.JavaScriptStringEncode(info.Stuinfo.Stcode),
                    HttpUtility.JavaScriptStringEncode(info.Stuinfo.Stname), HttpUtility.JavaScriptStringEncode(info.Stuinfo.Sex), HttpUtility.JavaScriptStringEncode(info.Roomnum), HttpUtility.JavaScriptStringEncode(info.Seatnum), HttpUtility.JavaScriptStringEncode(info.Examnum));
            }
            if (list.Count > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.Append("]").ToString();
        }

        /// <summary>
        /// 参考学生（clid为空时全部班级）：[['stid','clname','stcode','stname','sex','roomnum','seatnum','examnum'],...参考]|[...退出考试]
        /// </summary>
        private void GetStudentsByExid(HttpContext context)
        {
            try
            {
                IList<ExamstuInfo> joinedList = new List<ExamstuInfo>();
                IList<ExamstuInfo> quitList = new List<ExamstuInfo>();
                int errorcode;
                // clid is passed as the raw form string, so a missing or empty value reaches
                // ExamBLL unparsed.
                if (!ExamBLL.Instance.GetStudentsByExid(Guid.Parse(context.Request.Form["exid"]), context.Request.Form["clid"], ref joinedList, ref quitList, out errorcode))
                {
                    throw new ArgumentException("数据访问异常");
                }
                // Participants come first and students who quit second, each half built by
                // ExamstuArray.
                context.Response.Write(ExamstuArray(joinedList) + "|" + ExamstuArray(quitList));
            }
            catch (Exception)
            {
                context.Response.Write("[]|[]");
            }
        }

        /// <summary>
        /// 学生退出或参加考试：stids以逗号分隔；0成功，1失败
        /// </summary>
        private void QuitOrJoinExam(HttpContext context, string action)
        {
            try
            {
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                // Student ids stay strings. They are split on commas with empty entries dropped
                // and passed on without Guid parsing. A missing stids field throws and gives "1".
                string[] stidArr = context.Request.Form["stids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int errorcode;
                // Dispatch sends only QuitExam or JoinExam here, so every other value is handled
                // as a join.
                if ("QuitExam".Equals(action))
                {
                    ExamBLL.Instance.QuitExam(exid, stidArr, out errorcode);
                }
                else
                {
                    ExamBLL.Instance.JoinExam(exid, stidArr, out errorcode);
                }
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 清空参考学生：0成功，1失败
        /// </summary>
        private void DeleteAllExamstuByExid(HttpContext context)
        {
            try
            {
                int errorcode;
                // A missing or malformed exid throws before the call, giving "1".
                ExamBLL.Instance.DeleteAllExamstuByExid(Guid.Parse(context.Request.Form["exid"]), out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 同年级同专业的其他考试（生成考号时的参照考试）：[['exid','exname'],...]
        /// </summary>
        private void GetExamByGrade(HttpContext context)
        {
            try
            {
                IList<ExamInfo> list = new List<ExamInfo>();
                StringBuilder sb = new StringBuilder("[");
                // The exid of the current exam is passed to ExamBLL to find the other exams. A
                // false return leaves the reply as [].
                if (ExamBLL.Instance.GetExamByGrade(ref list, Guid.Parse(context.Request.Form["exid"])))
                {
                    foreach (ExamInfo info in list)
                    {
                        sb.AppendFormat("['{0}', '{1}'],", info.Exid, HttpUtility.JavaScriptStringEncode(info.Exname));
                    }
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
        /// 生成考号（cp_GenerateExamineeNumber）：按参照考试subname的成绩排座；0成功，1考场人数不在1-99，3没有参考学生，4考场超过99个，2失败
        /// </summary>
        private void GenerateExamineeNumber(HttpContext context)
        {
            try
            {
                Guid refexid;
                // A missing or invalid refexid becomes Guid.Empty, and a null subname or prefix
                // becomes an empty string. roomcapacity is required; if it is not a number,
                // int.Parse throws and "2" is written.
                if (!Guid.TryParse(context.Request.Form["refexid"], out refexid)) refexid = Guid.Empty;
                int errorcode;
                ExamBLL.Instance.GenerateExamineeNumber(refexid, Guid.Parse(context.Request.Form["exid"]), context.Request.Form["subname"] ?? "",
                    int.Parse(context.Request.Form["roomcapacity"]), context.Request.Form["prefix"] ?? "", out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("2");
            }
        }

        /// <summary>
        /// 班级某科的参考学生成绩单：录入方式|满分|[['stid','stcode','stname','score','isabsent',[['大题','小题','题型','题分','得分'],...]],...]
        /// 录入方式0总分，1小题分（小题分时各题得分列于每个学生之后）
        /// </summary>
        private void GetScoreTable(HttpContext context)
        {
            try
            {
                // exid may arrive with extra parts after "|"; only the text before the first "|"
                // is parsed. For example, "id|name" uses id.
                Guid exid = Guid.Parse(context.Request.Form["exid"].Split('|')[0]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                decimal fullscore;
                int errorcode;
                // The subject's input type decides which table is fetched. Question mode loads
                // per-question scores for each student; any other value uses the total-score
                // table. fullscore comes back as an out value and is sent to the client.
                int inputtype = ExamBLL.Instance.GetInputtypeByEsid(exid, subid, out fullscore, out errorcode);
                IList<ScoreInfo> list = new List<ScoreInfo>();
                bool ok = inputtype == (int)InputtypeEnum.question
                    ? ExamBLL.Instance.GetExamstuQuestionScoreTable(ref list, exid, clid, subid, out errorcode)
                    : ExamBLL.Instance.GetExamstuScoreTable(ref list, exid, clid, subid, out errorcode);
                if (!ok)
                {
                    throw new ArgumentException("数据访问异常");
                }
                StringBuilder sb = new StringBuilder("[");
                foreach (ScoreInfo info in list)
                {
                    // A null Score formats as an empty string inside its quotes. Each student row
                    // then opens a nested array for its question scores.
                    sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', [", info.Stuinfo.Stid, HttpUtility.JavaScriptStringEncode(info.Stuinfo.Stcode), HttpUtility.JavaScriptStringEncode(info.Stuinfo.Stname), info.Score, info.IsAbsent);
                    foreach (QuesscoreInfo qs in info.QsList)
                    {
                        sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}'],", qs.PrimaryQuesSeq, qs.SubQuesSeq, HttpUtility.JavaScriptStringEncode(qs.QuesType), qs.QuesScore, qs.Score);
                    }
                    // When a student has no question scores, the nested array stays empty as [].
                    // Its trailing comma is removed only when at least one question was written.
                    if (info.QsList.Count > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    // This closes the nested array and the student row, adding the comma that is
                    // trimmed after the last student.
                    sb.Append("]],");
                }
                if (list.Count > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }
                sb.Append("]");
                // The reply is inputtype|fullscore|array, for example 1|100|[...]. The fallback
                // 0|0|[] keeps the same three parts.
                context.Response.Write(inputtype + "|" + fullscore + "|" + sb.ToString());
            }
            catch (Exception)
            {
                context.Response.Write("0|0|[]");
            }
        }

        /// <summary>
        /// 保存班级某科成绩：data为以$分隔的“学号|是否缺考(1缺考)|分数”，小题分时“分数”为按题目顺序以逗号分隔的各题得分。
        /// 只保存该班参考学生（退出考试的学生和不认识的学号跳过）；0成功，1失败
        /// </summary>
        private void SaveScore(HttpContext context)
        {
            try
            {
                Guid exid = Guid.Parse(context.Request.Form["exid"].Split('|')[0]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
                // Rows are keyed by their first field, and a repeated key keeps the last row. For
                // example, S01|0|85$S02|1| maps S01 to [S01, 0, 85] and S02 to [S02, 1, ""].
                foreach (string row in context.Request.Form["data"].Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] fields = row.Split('|');
                    rows[fields[0]] = fields;
                }
                decimal fullscore;
                int errorcode;
                // The input type and the score table are fetched again, so only students that
                // ExamBLL returns for this exam, class and subject can be saved. Their Stcode
                // values are matched against the posted keys.
                bool question = ExamBLL.Instance.GetInputtypeByEsid(exid, subid, out fullscore, out errorcode) == (int)InputtypeEnum.question;
                IList<ScoreInfo> list = new List<ScoreInfo>();
                bool ok = question
                    ? ExamBLL.Instance.GetExamstuQuestionScoreTable(ref list, exid, clid, subid, out errorcode)
                    : ExamBLL.Instance.GetExamstuScoreTable(ref list, exid, clid, subid, out errorcode);
                if (!ok)
                {
                    throw new ArgumentException("数据访问异常");
                }
                IList<ScoreInfo> saveList = new List<ScoreInfo>();
                foreach (ScoreInfo info in list)
                {
                    string[] fields;
                    // A student with no row in data is left out of saveList. A posted code that
                    // matches no student is ignored.
                    if (!rows.TryGetValue(info.Stuinfo.Stcode, out fields))
                    {
                        continue;
                    }
                    info.Subinfo.Subid = subid;
                    // Only the text 1 marks a student as absent; any other value counts as
                    // present. Score is cleared first, so a total-mode row that is absent or
                    // unparseable is saved with a null score.
                    info.IsAbsent = "1".Equals(fields[1]) ? (int)AbsenceEnum.yes : (int)AbsenceEnum.no;
                    info.Score = null;
                    decimal score;
                    if (question)
                    {
                        //未填的题目不保存
                        string[] scores = fields[2].Split(',');
                        // Each third field must exist; a row with fewer than three fields throws,
                        // and the whole save writes 1. Scores are matched to QsList by position,
                        // up to the shorter of the two. Blank or unparseable entries are dropped.
                        // For example, three questions with "5,,3" keep questions 1 and 3 with
                        // scores 5 and 3.
                        IList<QuesscoreInfo> qsList = new List<QuesscoreInfo>();
                        for (int i = 0; i < info.QsList.Count && i < scores.Length; i++)
                        {
                            if (decimal.TryParse(scores[i], out score))
                            {
                                info.QsList[i].Score = score;
                                qsList.Add(info.QsList[i]);
                            }
                        }
                        info.QsList = qsList;
                        // A present student with no usable question score is skipped. An absent
                        // student is still saved, even with an empty question list.
                        if (info.IsAbsent == (int)AbsenceEnum.no && qsList.Count == 0)
                        {
                            continue;
                        }
                    }
                    else if (info.IsAbsent == (int)AbsenceEnum.no && decimal.TryParse(fields[2], out score))
                    {
                        // In total mode, a score is stored only for a present student whose third
                        // field is numeric; otherwise it stays null.
                        info.Score = score;
                    }
                    saveList.Add(info);
                }
                // The flag set earlier picks the save call, so the save uses the same mode that
                // loaded the table.
                if (question)
                {
                    ExamBLL.Instance.SaveExamstuQuestionScore(saveList, out errorcode);
                }
                else
                {
                    ExamBLL.Instance.SaveExamstuScore(saveList, out errorcode);
                }
                // The save's out code is written as the reply, and an exception anywhere above
                // writes 1.
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");
            }
        }

        /// <summary>
        /// 某科各班录入进度：[['clid','clname','班级人数','不参考人数','参考人数','缺考人数','已录人数','进度%'],...]
        /// </summary>
        private void GetScoreInputProgressByEsid(HttpContext context)
        {
            try
            {
                IList<SiProgressInfo> list = new List<SiProgressInfo>();
                int errorcode;
                StringBuilder sb = new StringBuilder("[");
                // As in score entry, only the part of exid before the first "|" is parsed. A false
                // return leaves the reply as [].
                if (ExamBLL.Instance.GetScoreInputProgressByEsid(ref list, Guid.Parse(context.Request.Form["exid"].Split('|')[0]),
                    Guid.Parse(context.Request.Form["subid"]), out errorcode))
                {
                    foreach (SiProgressInfo info in list)
                    {
                        // Counts are written as they come, and ScoreInputProgress is rounded to
                        // one decimal, so 66.66 becomes 66.7.
                        sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'],", info.Clinfo.Clid, HttpUtility.JavaScriptStringEncode(info.Clinfo.Clname), info.TotalNum, info.GiveupNum,
                            info.TakeinNum, info.AbsentNum, info.InputNum, Math.Round(info.ScoreInputProgress, 1));
                    }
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
