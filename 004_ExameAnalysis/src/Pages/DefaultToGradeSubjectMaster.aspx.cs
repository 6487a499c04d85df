/*
 * Landing page for GradeSubjectMaster accounts; on the first request, a missing session account or
 * any other role is sent to the login page.
 */
using System;
using Entity;

namespace ExameAnalysis.Pages
{
    public class DefaultToGradeSubjectMaster : BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                AccountInfo accountinfo = (AccountInfo)Session["AccountInfo"];
                if (accountinfo == null)
                {
                    Response.Redirect("/Login.aspx");
                    // Returns before Roleinfo is read on the null account.
                    return;
                }
                if (accountinfo.Roleinfo.RoleType != RoleTypeEnum.GradeSubjectMaster)
                    Response.Redirect("/Login.aspx", true);
            }
        }
    }
}
