/*
 * Admits only system administrators to this page: on the first load, a request with no AccountInfo
 * in the session, or with an account of any other role, is redirected to the login page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;

namespace ExameAnalysis.Pages
{
    public class DetfaultToExaminationMaster : ExameAnalysis.BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first GET is checked; postbacks are not checked again here.
            if (!this.IsPostBack)
            {
                AccountInfo account = (AccountInfo)this.Session["AccountInfo"];
                if (account == null)
                {
                    this.Response.Redirect("/Login.aspx");
                    return;
                }
                if (account.Roleinfo.RoleType != RoleTypeEnum.SystemAdministrator)
                {
                    this.Response.Redirect("/Login.aspx", true);
                }

            }
        }
    }
}
