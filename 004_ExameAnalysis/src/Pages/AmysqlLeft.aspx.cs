using System;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// AmysqlLeft 的摘要说明
    /// </summary>
    public class AmysqlLeft : BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack && (AccountInfo)Session["AccountInfo"] == null)
            {
                this.Response.Redirect("/Login.aspx");
            }
        }
    }
}
