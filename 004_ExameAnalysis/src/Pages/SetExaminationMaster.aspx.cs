/*
 * Fills SchoolMasterOpts with one option per current examination master for the academic year.
 * Each option uses the encoded UserCode as its value and "(UserCode)UserName" as its text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Entity;
using BLL;

namespace ExameAnalysis.Pages
{
    public class SetExaminationMaster : BasePage.BasePage
    {
        public string SchoolMasterOpts { set; get; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                IList<SchoolMasterInfo> list = new List<SchoolMasterInfo>();
                if (TcBLL.Instance.GetCurrentExaminationMasterList(ref list, Ayinfo.Ayid))
                {
                    foreach (var item in list)
                    {
                        // SchoolMasterOpts starts null, and concatenating null with a string
                        // yields the string, so the first option needs no seed; a failed lookup
                        // leaves it null.
                        SchoolMasterOpts = SchoolMasterOpts + "<option value='" + HttpUtility.HtmlEncode(item.UserCode) + "' >(" + HttpUtility.HtmlEncode(item.UserCode) + ")" + HttpUtility.HtmlEncode(item.UserName) + "</option>";
                    }
                }
            }
        }
    }
}
