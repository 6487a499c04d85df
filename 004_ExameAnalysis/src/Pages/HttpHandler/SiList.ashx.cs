/*
 * Serves form posts that save, delete and list Si rows of an exam, keyed either by a subject id or
 * by a composite-subject name, all through SiBLL.Instance. ProcessRequest rejects requests with no
 * session account, then routes by the posted action. The save actions parse a '$'-separated list
 * of '|'-separated records into SiInfo objects and hand the whole list to the BLL in one call. The
 * list actions render two parallel array literals joined by '|'.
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
    public class SiList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            AccountInfo acc = (AccountInfo)context.Session["AccountInfo"];
            // The session rule matches the other handlers: with no account and a path not ending
            // in /Login.aspx, the request throws with a timeout-quoting message in Data["msg"].
            if (acc == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException sex = new SystemException("Session已过期，请重新登录!");
                sex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw sex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            // Action names are case-sensitive, and an unrecognised action leaves the response
            // empty.
            if ("add".Equals(action))
            {
                SaveSi(context);
            }
            else if ("delete".Equals(action))
            {
                DeleteSi(context);
            }
            else if ("addComsub".Equals(action))
            {
                SaveComsubSi(context);
            }
            else if ("deleteComsub".Equals(action))
            {
                DeleteComsubSi(context);
            }
            else if ("GetExamSubjectSi".Equals(action))
            {
                GetList(context);
            }

            else if ("GetExamCompositesubSi".Equals(action))
            {
                GetExamCompositesubSi(context);
            }
        }

        /// <summary>
        /// Deletes by exam, composite-subject name and intype, passing the name on as posted even
        /// when it is missing. A bad exid or intype writes '1' without calling the BLL.
        /// </summary>
        private void DeleteComsubSi(HttpContext context)
        {
            Guid exid;
            string compositesubname = context.Request.Form["compositesubname"];
            try
            {
                int intype;
                if (Guid.TryParse(context.Request.Form["exid"], out exid) && int.TryParse(context.Request.Form["intype"], out intype))
                {
                    if (SiBLL.Instance.DeleteComsub(exid, compositesubname, intype))
                    {
                        context.Response.Write("0");
                    }
                    else
                    {
                        context.Response.Write("1");
                    }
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
        /// The nested checks mean exid, subid and intype must all parse before SiBLL.Delete runs.
        /// The first one to fail writes '1', as do a false result and an exception; success writes
        /// '0'.
        /// </summary>
        private void DeleteSi(HttpContext context)
        {
            try
            {
                Guid exid, subid;
                int intype;

                if (Guid.TryParse(context.Request.Form["exid"], out exid))
                {
                    if (Guid.TryParse(context.Request.Form["subid"], out subid))
                    {
                        if (int.TryParse(context.Request.Form["intype"], out intype))
                        {
                            if (SiBLL.Instance.Delete(exid, subid, intype))
                            {
                                context.Response.Write("0");
                            }
                            else
                            {
                                context.Response.Write("1");
                            }
                        }
                        else
                        {
                            context.Response.Write("1");
                        }
                    }
                    else
                    {
                        context.Response.Write("1");
                    }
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
        /// Uses the same record layout as SaveSi, except the fourth field is a composite-subject
        /// name rather than a subject id, and the list goes to AddOrUpdateComsub.
        /// </summary>
        private void SaveComsubSi(HttpContext context)
        {
            string data = context.Request.Form["data"];
            try
            {
                // For example, 'A|90|100|Math|<exid>|100|1|2' becomes name A, range 90 to 100,
                // composite name Math, full score 100, intype 1 and seq 2. Empty records between
                // '$' separators are skipped.
                string[] datas = data.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                IList<SiInfo> Silist = new List<SiInfo>();
                foreach (var item in datas)
                {
                    string[] temp = item.Split(new char[] { '|' });
                    SiInfo si = new SiInfo();
                    si.Inname = temp[0];
                    si.Insvalue = decimal.Parse(temp[1]);
                    si.Inevalue = decimal.Parse(temp[2]);
                    si.Compositesubname = temp[3];
                    si.Exid = Guid.Parse(temp[4]);
                    si.Fullscore = decimal.Parse(temp[5]);
                    si.Intype =int.Parse( temp[6]);
                    int seq;
                    // Seq is optional, so an empty or non-numeric eighth field leaves the SiInfo
                    // default. The field itself must still exist, or indexing throws and the reply
                    // is '1'.
                    if (int.TryParse(temp[7], out seq))
                    {
                        si.Seq = seq;
                    }
                    Silist.Add(si);
                }

                int result;
                // All records go in one call, so a parse failure on any single record means none
                // are sent.
                SiBLL.Instance.AddOrUpdateComsub(Silist, out result);
                context.Response.Write(Convert.ToString(result));
            }
            catch (Exception )
            {
                context.Response.Write("1");
            }

        }

        /// <summary>
        /// Parses each record as name|start|end|subid|exid|fullscore|intype|seq and writes the
        /// BLL's result code. A null data field, too few fields, or an unparsable number or GUID
        /// throws and writes '1' instead.
        /// </summary>
        private void SaveSi(HttpContext context)
        {
            string data = context.Request.Form["data"];
            try
            {
                string[] datas = data.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                IList<SiInfo> Silist = new List<SiInfo>();
                foreach (var item in datas)
                {
                    string[] temp = item.Split(new char[] { '|' });
                    SiInfo si = new SiInfo();
                    si.Inname = temp[0];
                    si.Insvalue = decimal.Parse(temp[1]);
                    si.Inevalue = decimal.Parse(temp[2]);
                    si.Subid = Guid.Parse(temp[3]);
                    si.Exid = Guid.Parse(temp[4]);
                    si.Fullscore = decimal.Parse(temp[5]);
                    si.Intype =int.Parse( temp[6]);
                    int seq;
                    if (int.TryParse(temp[7], out seq))
                    {
                        si.Seq = seq;
                    }
                    Silist.Add(si);
                }

                int result;
                SiBLL.Instance.AddOrUpdate(Silist, out result);
                context.Response.Write(Convert.ToString(result));
            }
            catch (Exception )
            {
                context.Response.Write("1");
            }

        }


        /// <summary>
        /// Lists the Si rows for one exam, subject and intype as two parallel arrays: one labels
        /// each name with the suffix 人数 and the other with 比例. They are sent as 'first|second'.
        /// </summary>
        private void GetList(HttpContext context)
        {
            try
            {
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                // Convert.ToInt32 turns a missing intype into 0 rather than failing, whereas a
                // missing or malformed exid or subid throws and yields '[]|[]'.
                int intype = Convert.ToInt32(context.Request.Form["intype"]);
                SiBLL bll = SiBLL.Instance;
                IList<SiInfo> li = new List<SiInfo>();
                if (bll.GetList(ref li, exid, subid, intype))
                {
                    StringBuilder sb = new StringBuilder("[");
                    StringBuilder sb1 = new StringBuilder("[");
                    foreach (SiInfo item in li)
                    {
                        // Each row holds Inid, the labelled name, start, end, intype, exid, subid
                        // and seq, in that order. Only the name is escaped.
                        sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'],", item.Inid, HttpUtility.JavaScriptStringEncode(item.Inname)+"人数", item.Insvalue, item.Inevalue, item.Intype, item.Exid, item.Subid, item.Seq);
                        sb1.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'],", item.Inid, HttpUtility.JavaScriptStringEncode(item.Inname) + "比例", item.Insvalue, item.Inevalue, item.Intype, item.Exid, item.Subid, item.Seq);

                    }
                    if (li.Count > 0)
                    {
                        // Both builders receive the same rows, so trimming one trailing comma from
                        // each keeps them in step. An empty list leaves just the brackets and
                        // gives '[]|[]'.
                        sb.Remove(sb.Length - 1, 1);
                        sb1.Remove(sb1.Length - 1, 1);
                    }
                    sb.Append("]");
                    sb1.Append("]");
                    context.Response.Write(sb.ToString()+"|"+sb1.ToString());
                }
                else
                {
                    // A false result from the BLL is thrown here, so it shares the catch reply
                    // with parse errors.
                    throw new ArgumentException("数据访问异常");
                }
            }
            catch (Exception )
            {
                context.Response.Write("[]|[]");
            }
        }


        /// <summary>
        /// Works like GetList but selects by composite-subject name, and a missing subname is
        /// passed through unchanged. Rows still carry item.Subid in the seventh position.
        /// </summary>
        private void GetExamCompositesubSi(HttpContext context)
        {
            try
            {
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                string subname = context.Request.Form["subname"];
                int intype = Convert.ToInt32(context.Request.Form["intype"]);
                SiBLL bll = SiBLL.Instance;
                IList<SiInfo> li = new List<SiInfo>();
                if (bll.GetList(ref li, exid, subname, intype))
                {
                    StringBuilder sb = new StringBuilder("[");
                    StringBuilder sb1 = new StringBuilder("[");
                    foreach (SiInfo item in li)
                    {
                        sb.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'],", item.Inid, HttpUtility.JavaScriptStringEncode(item.Inname)+"人数", item.Insvalue, item.Inevalue, item.Intype, item.Exid, item.Subid, item.Seq);
                        sb1.AppendFormat("['{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}'],", item.Inid, HttpUtility.JavaScriptStringEncode(item.Inname) + "比例", item.Insvalue, item.Inevalue, item.Intype, item.Exid, item.Subid, item.Seq);
                    
                    }
                    if (li.Count > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                        sb1.Remove(sb1.Length - 1, 1);
                    }
                    sb.Append("]");
                    sb1.Append("]");
                    context.Response.Write(sb.ToString() + "|" + sb1.ToString());
                }
                else
                {
                    throw new ArgumentException("数据访问异常");
                }
            }
            catch (Exception )
            {
                context.Response.Write("[]|[]");
            }
        }

        /// <summary>
        /// ASP.NET builds a new handler instance for every request.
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
