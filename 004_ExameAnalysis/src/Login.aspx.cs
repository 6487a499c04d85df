/*
 * Login page code-behind. A fresh, non-postback request that finds an AccountInfo in session
 * abandons the session, so opening the login page logs the current user out.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ExameAnalysis
{
    public partial class LoginTest : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Session["AccountInfo"] != null)
            {
                Session.Abandon();
            }
        }

        protected void LoginButton_Click(object sender, EventArgs e)
        {
        }
    }
}
