/*
 * Code-behind for a page derived from BasePage.BasePage whose load handler is empty, so it adds no
 * logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ExameAnalysis.BasePage;
using ExameAnalysis.WebUtility;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class ChangePassword : BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
