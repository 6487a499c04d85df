/*
 * Answers AJAX posts for the signed-in account. The one supported action, ChangePassword,
 * validates three form fields and hashes the old and new passwords with SHA1. It then passes them
 * to AccountBLL along with the session user's id and role type. Replies are plain-text status
 * codes for the client to read.
 */
using System;
using System.Web;
using Entity;
using Common.Loggers;
using Common;
using BLL;
using Common.Encrypt;

namespace ExameAnalysis.Pages.HttpHandler
{
    public class Account : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];

            // Any other or missing action value returns an empty response.
            if ("ChangePassword".Equals(action))
            {
                ChangePassword(context);
            }
        }

        private void ChangePassword(HttpContext context)
        {
            try
            {
                string password1 = context.Request.Form["password1"].Trim();
                string password2 = context.Request.Form["password2"].Trim();
                string sourcepassword = context.Request.Form["sourcePassword"].Trim();

                // Codes: 1 for a blank field, 2 when the two new passwords differ, otherwise the
                // BLL's errorcode. Any exception gives 4, including a missing form field whose
                // Trim throws.
                if (string.IsNullOrWhiteSpace(password1) || string.IsNullOrWhiteSpace(password2) || string.IsNullOrWhiteSpace(sourcepassword))
                    context.Response.Write("1");
                else if (password1 != password2)
                    context.Response.Write("2");
                else
                {
                    AccountInfo account = (AccountInfo)context.Session["AccountInfo"];
                    string userid = account.Userinfo.UserId;

                    int errorcode;
                    AccountBLL.Instance.ChangePassword(userid, EncryptStringHelper.EncryptStringBySHA1(sourcepassword),
                                                        EncryptStringHelper.EncryptStringBySHA1(password1), account.Roleinfo.RoleType,
                                                        out errorcode);

                    // On success the session account is dropped, so the next page request must log
                    // in again with the new password.
                    if (errorcode == 0)
                        context.Session.Remove("AccountInfo");

                    context.Response.Write(Convert.ToString(errorcode));
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("4");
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
