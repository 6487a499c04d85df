/*
 * Offers a form that passes the trimmed section name from TxtSectionName to
 * WebUtility.ProtectSection or UnProtectSection, depending on which button is pressed. The message
 * each call hands back through its ref parameter is shown in LblCryptMsg.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.WebUtility;

namespace ExameAnalysis
{
    public partial class Util : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void BtnEncrypt_Click(object sender, EventArgs e)
        {
            string sectionname = TxtSectionName.Text.Trim();
            // Message starts empty, so the label is blanked if the call leaves it unchanged.
            string Message="";
            WebUtility.WebUtility.ProtectSection(sectionname, ref Message);
            LblCryptMsg.Text = Message;
        }

        protected void BtnDecrypt_Click(object sender, EventArgs e)
        {
            string sectionname = TxtSectionName.Text.Trim();
            string Message="";
            WebUtility.WebUtility.UnProtectSection(sectionname, ref Message);
            LblCryptMsg.Text = Message;
        }

    }
}
