/*
 * On first load, keeps only signed-in accounts whose role is NormalTeacher; everyone else is
 * redirected to the login page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class DefaultToTeacher : BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                AccountInfo accountinfo = (AccountInfo)Session["AccountInfo"];
                if (accountinfo == null)
                {
                    Response.Redirect("/Login.aspx");
                    return;
                }

                // Every other role, students included, is redirected, and passing true ends the
                // response at once.
                if (accountinfo.Roleinfo.RoleType != RoleTypeEnum.NormalTeacher)//不是教师处理
                {
                    Response.Redirect("/Login.aspx", true);
                }
            }
        }
    }
}
