/*
 * Hosts the application-wide event handlers. The error handler is the one that acts: it writes the
 * innermost cause of each unhandled exception to the shared Logger as a single line. LOG_SOURCE is
 * read once from the EventLogSource app setting when the class is first used.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using Common.Loggers;
using Entity;

namespace ExameAnalysis
{
    public class Global : HttpApplication
    {
        private static string LOG_SOURCE = ConfigurationManager.AppSettings["EventLogSource"];

        void Application_Start(object sender, EventArgs e)
        {
            // 在应用程序启动时运行的代码

        }

        void Application_End(object sender, EventArgs e)
        {
            //  在应用程序关闭时运行的代码

        }

        void Application_Error(object sender, EventArgs e)
        {
            // GetBaseException walks down the InnerException chain, so an error wrapped by the
            // page framework is logged by its root cause rather than by the wrapper.
            Exception exp = Server.GetLastError().GetBaseException();
            Logger.LogError(exp.Source + "              " + exp.Message + "              " + exp.StackTrace);
        }

        void Session_Start(object sender, EventArgs e)
        {
            HttpApplication objApp = HttpContext.Current.ApplicationInstance;
            if (!objApp.Modules.AllKeys.Contains("MachineHttpModule"))
            {
                if (!HttpContext.Current.Request.Url.AbsolutePath.EndsWith("/RegisterSoft.aspx"))
                {
                }
            }
        }

        void Session_End(object sender, EventArgs e)
        {
            // 在会话结束时运行的代码。 
            // 注意: 只有在 Web.config 文件中的 sessionstate 模式设置为
            // InProc 时，才会引发 Session_End 事件。如果会话模式设置为 StateServer 
            // 或 SQLServer，则不引发该事件。

        }
    }
}
