/*
 * On first load, the page sends users without a session account to /Login.aspx. Otherwise it
 * fetches the first page of teacher accounts with empty code, name and level filters and with all
 * lock and assignment states. It binds the accounts to Repeater1 and exposes the total count
 * through RecordCount.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ExameAnalysis.BasePage;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Entity;
using BLL;

namespace ExameAnalysis.Pages
{
    public class AssignTeacherAccount : BasePage.BasePage
    {
        protected Repeater Repeater1;

        public Int32 RecordCount
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if ((AccountInfo)Session["AccountInfo"] == null)
                {
                    Response.Redirect("/Login.aspx");
                }

                IList<AccountInfo> lists = new List<AccountInfo>();
                Int32 count = 0;
                String tccode = "";
                String tcname = "";
                String edulevel = "";

                // Page index 1 and the base page's PageSize select the first page, and count
                // receives the total across all pages, not just this one.
                if (TcBLL.Instance.GetPagedTeacherAccount(ref lists, 1, PageSize, out count, tccode, tcname, edulevel, (int)LockStatusEnum.All, (int)AssignStatusEnum.All))
                {
                    Repeater1.DataSource = lists;
                    Repeater1.DataBind();
                }

                // RecordCount is set whether or not the fetch returned true.
                RecordCount = count;
            }
        }
    }
}
