using System;

namespace ExameAnalysis.Pages {
    
    
    /// <summary>
    /// GradeComplexscoreList 的摘要说明
    /// </summary>
    public class GradeComplexscoreList : BasePage.BasePage
    {

        /// <summary>
        /// Page_Load 的摘要说明
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
