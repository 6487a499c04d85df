/*
 * On the first GET, fills two dropdown option strings. One holds the grades that GradeBLL
 * generates from Ayinfo.Ayyear; the other holds every subject from SubBLL. Each list starts with
 * an empty-valued placeholder option.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using BLL;
using Entity;
using Common;

namespace ExameAnalysis.Pages
{
    public class SetGradeSubjectMaster : BasePage.BasePage
    {

        public string GrOptions
        {
            get;
            set;
        }

        public string SubOptions
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            int iTotalCount = 0;
            if (!Page.IsPostBack)
            {
                GrOptions = "<option value=''>---选择年级---</option>";
                IList<GradeInfo> gradeInfoList=GradeBLL.Instance.Generate(Ayinfo.Ayyear);
                foreach (GradeInfo gradeInfo in gradeInfoList)
                {
                    // Each grade option uses its Year as the value and its GradeName as the text.
                    GrOptions += "<option value='" + gradeInfo.Year + "' >" + gradeInfo.GradeName + "</option>";
                }

                SubOptions = "<option value=''>---选择科目---</option>";
                IList<SubInfo> subInfoList = new List<SubInfo>();
                // If SubBLL reports failure, SubOptions keeps only the placeholder option.
                if (SubBLL.Instance.GetAllList(ref subInfoList, out iTotalCount))
                {
                    foreach (SubInfo subInfo in subInfoList)
                    {
                        // Each subject option uses its Subid as the value and its HTML-encoded
                        // Subname as the text.
                        SubOptions += "<option value='" + subInfo.Subid + "' >" + HttpUtility.HtmlEncode(subInfo.Subname) + "</option>";
                    }
                }
            }
        }

       
    }
}
