/*
 * Landing-page guard. On the initial request it sends visitors to the login page if the session
 * has no account, or if the account's role is not SchoolMaster, GradeMaster or GradeSubjectMaster.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entity;

namespace ExameAnalysis.Pages
{
    public partial class DefaultToSchoolMaster : BasePage.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                AccountInfo account = (AccountInfo)Session["AccountInfo"];
                if (account == null)
                {
                    Response.Redirect("/Login.aspx");
                    // The return stops the switch below from dereferencing a null account if
                    // execution were to continue past the redirect.
                    return;
                }
                // The three allowed roles leave the switch without action and the page renders.
                // Every other role value reaches default.
                switch (account.Roleinfo.RoleType)
                {
                    case RoleTypeEnum.SchoolMaster:
                        {

                            break;
                        }

                    case RoleTypeEnum.GradeMaster:
                        {

                            break;
                        }
                    case RoleTypeEnum.GradeSubjectMaster:
                        {
                            break;
                        }


                    default:
                        {
                            Response.Redirect("/Login.aspx",true);
                            break;
                        }
                }
            }
        }
    }
}
