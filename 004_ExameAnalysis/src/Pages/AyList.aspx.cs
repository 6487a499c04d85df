/*
 * Code-behind for the AyList page; it inherits BasePage and its load handler runs no code.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BLL;
using Entity;
using ExameAnalysis.BasePage;

namespace ExameAnalysis.Pages
{
    public partial class AyList : BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
