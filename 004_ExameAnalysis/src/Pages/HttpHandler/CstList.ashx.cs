/*
 * AJAX endpoint for class-subject-teacher settings. After a session check it dispatches on the
 * posted action to SaveCst (add) or DeleteCst (delete). Each one parses a '$'-separated data
 * field, calls CstBLL and writes the error code as plain text, or "1" if anything throws. Any
 * other action gets an empty response.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// CstList 的摘要说明
    /// </summary>
    public class CstList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            #region 会话验证
            AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
            // A missing account throws unless the path ends in /Login.aspx. The message placed in
            // Data["msg"] includes the session timeout in minutes, e.g. 20 gives "您在20分钟内…".
            if (account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex = new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!";
                throw ex;
            }

            #endregion

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            if ("add".Equals(action))
            {
                this.SaveCst(context);

            }
            else if ("delete".Equals(action))
            {
                this.DeleteCst(context);
            }
        }



        /// <summary>
        /// 成绩登分设定老师
        /// </summary>
        /// <param name="context"></param>
        private void SaveCst(HttpContext context)
        {
            string data = context.Request.Form["data"];
            try
            {
                // Each record is ayid|clid|subid|tcid, and records are joined by '$'. Empty
                // segments from a trailing or doubled '$' are dropped. A null data field throws,
                // and the response is "1".
                string[] array = data.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                IList<CstInfo> clstList = new List<CstInfo>();

                foreach (string a in array)
                {
                    // Every record needs four '|' fields. A missing field or a bad Guid in the
                    // first three throws, and the whole batch answers "1" without calling the BLL.
                    string[] keyValue = a.Split('|');
                    CstInfo cst = new CstInfo();
                    cst.Ayinfo.Ayid = Guid.Parse(keyValue[0]);
                    cst.Clinfo.Clid = Guid.Parse(keyValue[1]);
                    cst.Subinfo.Subid = Guid.Parse(keyValue[2]);
                    Guid tcid;
                    // An empty or unparsable fourth field leaves Tcinfo.Tcid untouched on that
                    // record instead of failing the batch.
                    if (Guid.TryParse(keyValue[3], out tcid))
                    {
                        cst.Tcinfo.Tcid = tcid;
                    }
                    clstList.Add(cst);
                }
                int errorcode;
                // The whole list is sent in one call, and the resulting errorcode is written back
                // as text.
                BLL.CstBLL.Instance.AddOrUpdate(clstList, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));
            }
            catch (Exception)
            {
                context.Response.Write("1");//异常

            }

        }


        /// <summary>
        /// 删除成绩教师设置
        /// </summary>
        /// <param name="context"></param>
        private void DeleteCst(HttpContext context)
        {

            string data = context.Request.Form["data"];
            try
            {
                // data is a '$'-separated list of Guids. One bad entry throws before DeleteCst is
                // called, so nothing is deleted and the response is "1".
                string[] array = data.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] clsts = new Guid[array.Length];
                for (int i = 0; i < array.Length; i++)
                {
                    clsts[i] = Guid.Parse(array[i]);
                }
                int errorcode;

                BLL.CstBLL.Instance.DeleteCst(clsts, out errorcode);
                context.Response.Write(Convert.ToString(errorcode));

            }
            catch (Exception)
            {
                context.Response.Write("1");//异常
            }

        }

        /// <summary>
        /// Returning false tells ASP.NET not to reuse this handler instance for other requests.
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
