/*
 * Code-behind for a static page; Page_Load is empty and only the form field is declared.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ExameAnalysis.Pages
{
    public class Copyright : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
