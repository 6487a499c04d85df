/*
 * On the first request, sends any visitor whose session holds no AccountInfo to the login page.
 * Postbacks are not checked here.
 */
using System;
using Entity;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// ClassComplexscoreList 的摘要说明
    /// </summary>
    public class ClassComplexscoreList : BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                AccountInfo ment = (AccountInfo)Session["AccountInfo"];
                if (ment == null)
                {
                    this.Response.Redirect("/Login.aspx");
                }
            }
        }
    }
}
