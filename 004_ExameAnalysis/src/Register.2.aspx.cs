/*
 * Software registration page. On first load it shows the machine number produced by SoftReg. On
 * submit it passes the entered registration code to WebUtility.SaveRegisterCode and moves to
 * Login.aspx on success, or shows a red failure message otherwise.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Common.SoftReg;
using System.Net;
using ExameAnalysis.WebUtility;

namespace ExameAnalysis
{
    public partial class RegisterSoft : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The machine number is filled only once, so a postback keeps whatever the textbox
            // holds.
            if (!Page.IsPostBack)
            {
                TxtMNum.Text = new SoftReg().getMNum();
            }
        }

        protected void BtnRegister_Click(object sender, EventArgs e)
        {
            string code = TxtRNum.Text;
            if (WebUtility.WebUtility.SaveRegisterCode(code))
            {
                LblRegMsg.Text = "<font color='green'>注册成功</font>";
                // Redirect with true ends the response at once, so the green success label is
                // never rendered to the user.
                Page.Response.Redirect("Login.aspx", true);               
            }
            else
            {
                LblRegMsg.Text = "<font color='red'>注册失败</font>";
            }
        }

    }
}
