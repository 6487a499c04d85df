/*
 * Sends any request for an .aspx or .ashx page to /Login.aspx when the session holds no
 * AccountInfo, except for the login page and its login handler. Init attaches the handlers, and
 * the check runs in AcquireRequestState, the point where session state, enabled by
 * IRequiresSessionState, has been loaded.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Entity;

namespace ExameAnalysis.HttpModules
{
    public class LoginHttpModule : IHttpModule,IRequiresSessionState
    {
        public void Dispose()
        {

        }

        public void Init(HttpApplication context)
        {
            // The request is not there yet in Init, so the paths are checked per request.
            {
                context.BeginRequest += new EventHandler(context_BeginRequest);
                // Session is not yet available at BeginRequest, so the login check has to hang off
                // this later event.
                context.AcquireRequestState += context_AcquireRequestState;
            }
        }

        private void context_AcquireRequestState(object sender, EventArgs e)
        {
            HttpApplication app = (System.Web.HttpApplication)sender;
            HttpContext context = app.Context;
            // Only the path suffix is tested, so a request such as /Content/site.css returns here
            // without touching the session.
            if (!context.Request.Url.AbsolutePath.EndsWith("aspx") && !context.Request.Url.AbsolutePath.EndsWith("ashx")) return;

            // Both login endpoints are exempt; without this, an anonymous user would be redirected
            // from the login page back to itself.
            if (!context.Request.Url.AbsolutePath.Equals("/Login.aspx") && !context.Request.Url.AbsolutePath.Equals("/Pages/HttpHandler/Login.ashx"))
            {
                AccountInfo info = (AccountInfo)context.Session["AccountInfo"];
                if (info == null)
                {
                    context.Response.Redirect("/Login.aspx");
                }
            }
        }

        private void context_BeginRequest(object sender, EventArgs e)
        {
        }
    }
}
