/*
 * Handles posted question edits for an exam subject, where the form's action field selects saving
 * a batch of rows or deleting by exam and subject ids. Both paths answer in plain text, writing
 * the business layer's result code, or "1" when input is rejected or anything throws. Requests
 * without a session account get an exception unless the path is the login page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BLL;
using Entity;

namespace ExameAnalysis.Pages.HttpHandler
{
    /// <summary>
    /// QuestionList 的摘要说明
    /// </summary>
    public class QuestionList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            //判断是否因为session过期而引起的请求
            AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
            if (account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                SystemException ex=new SystemException("Session已过期，请重新登录!");
                ex.Data["msg"] = "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!"; 
                throw ex;
            }

            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            // Any other action writes nothing, so the text response is empty.
            if ("add".Equals(action))
            {
                SaveQuestion(context);
            }
            else if ("delete".Equals(action))
            {
                DeleteQuestion(context);
            }
        }

        private void DeleteQuestion(HttpContext context)
        {
            try
            {
                Guid exid;
                Guid subid;
                // Both ids must be valid GUIDs; otherwise "1" is written and the business layer is
                // not called.
                if (Guid.TryParse(context.Request.Form["exid"], out exid) && Guid.TryParse(context.Request.Form["subid"], out subid))
                {
                    int result;
                    if (QuesBLL.Instance.Delete(exid, subid, out result))
                    {
                        context.Response.Write(Convert.ToString(result));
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
            catch (Exception ex)
            {
                context.Response.Write("1");
            }
        }

        private void SaveQuestion(HttpContext context)
        {
            string rows = context.Request.Form["data"];

            try
            {
                // Rows are split on '$' with empty pieces dropped, so a trailing '$' is harmless.
                // A null data field makes Split throw, and the catch answers "1".
                string[] rowsArr = rows.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                IList<QuesInfo> quesList = new List<QuesInfo>();
                foreach (var row in rowsArr)
                {
                    // Each row needs ten '|'-separated fields: exam id, subject id, main and sub
                    // question numbers, type, score, knowledge block, knowledge point, ability
                    // level and expected rate. Fewer fields throw, and the catch writes "1".
                    string[] data = row.Split('|');
                    QuesInfo q = new QuesInfo();
                    q.Examsubinfo.Examinfo.Exid = Guid.Parse(data[0]);
                    q.Examsubinfo.Subinfo.Subid = Guid.Parse(data[1]);
                    q.PrimaryQuestionSeq = Convert.ToInt32(data[2]);
                    q.SubQuestionSeq = Convert.ToInt32(data[3]);
                    q.QuestionType = data[4];
                    q.QuestionScore = Convert.ToDecimal(data[5]);
                    q.KnowledgeBlock = data[6];
                    q.KnowledgePoint = data[7];
                    q.AbilityLevel = data[8];
                    q.ExpectRate = Convert.ToDecimal(data[9]);
                    quesList.Add(q);
                }
                int result;
                // All rows go in one call, and only the out result is written back.
                QuesBLL.Instance.AddOrUpdate(ref quesList, out result);
                context.Response.Write(Convert.ToString(result));
            }
            catch (Exception ex)
            {
                context.Response.Write("1");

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
