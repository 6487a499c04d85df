/*
 * Code-behind for the ImportTeacher page; it derives straight from Page and its load handler runs
 * no code.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;
using BLL;

namespace ExameAnalysis.Pages
{
    public partial class ImportTeacher : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
