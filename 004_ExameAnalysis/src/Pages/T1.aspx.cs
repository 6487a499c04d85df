using System;
using Common.Loggers;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// T1 的摘要说明
    /// </summary>
    public class T1 : System.Web.UI.Page {
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Page_Load 的摘要说明
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e) {
            Logger.LogError("测试生成错误信息");
            Logger.Debug("测试生成调试信息");
            Logger.LogInfo("测试生成日志记录信息");
            try {
                decimal d = 5m;
                decimal f = 5m / (5 - d); 
            }
            catch(Exception ex) {
                Logger.LogError(ex.Source + "              " + ex.Message + "              " + ex.StackTrace);
                throw;
            }
        }
    }
}
