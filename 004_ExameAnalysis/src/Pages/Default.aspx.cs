/*
 * Landing page limited to the ExaminationMaster role: on the first request, a missing session
 * account or any other role is redirected to the login page.
 */
using System;
using Entity;

namespace ExameAnalysis.Pages
{
    public class Default:BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                AccountInfo accountinfo = (AccountInfo)Session["AccountInfo"];
                if (accountinfo == null || accountinfo.Roleinfo.RoleType != RoleTypeEnum.ExaminationMaster)
                    Response.Redirect("/Login.aspx");
            }
        }
    }
}
