/*
 * Page whose load handler does nothing beyond inheriting from BasePage.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExameAnalysis.Pages
{
    public partial class DefaultToStudent : BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
