/*
 * Lists the subjects of one exam, chosen by the exid query parameter. It binds the exam's subject
 * rows to Repeater1 and builds an HTML option list of the same exam's subjects into SubOpts for
 * the markup. Exname and Grade are copied straight from the query string. The three label helpers
 * turn stored numeric codes into display text for the rows.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ExameAnalysis.BasePage;
using BLL;
using Entity;
using System.Text;

namespace ExameAnalysis.Pages
{
    public partial class ExamsubList : BasePage.BasePage
    {
        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName
        {
            get;
            set;
        }

        /// <summary>
        /// 入学年度
        /// </summary>
        public int Year
        {
            get;
            set;
        }


        public Guid Exid
        {
            get;
            set;
        }

        public String Exname
        {
            get;
            set;
        }

        public String SubOpts
        {
            get;
            set;
        }

        public String Grade
        {
            get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            IList<ExamsubInfo> exsubList = new List<ExamsubInfo>();
            {
                // Copied raw on every request, postbacks included; null when the parameter is
                // absent.
                this.Exname = Request.QueryString["exname"];
                this.Grade = Request.QueryString["egrade"];
            }
            Guid eid;
            int errorcode;
            // With a missing or malformed exid, nothing is bound: Repeater1 stays empty and
            // SubOpts stays null.
            if (Guid.TryParse(this.Context.Request.QueryString["exid"], out eid))
            {
                this.Exid = eid;
                // Repeater1 is bound only when the BLL call reports success; the subject options
                // below are built either way.
                if (ExamsubBLL.Instance.GetExamsubByExid(ref exsubList, eid, out errorcode))
                {
                    Repeater1.DataSource = exsubList;
                    Repeater1.DataBind();
                }
                IList<SubInfo> subList = new List<SubInfo>();
                SubBLL.Instance.GetSubByExid(ref subList, eid,true);
                StringBuilder subOpts = new StringBuilder("");
                foreach (SubInfo subinfo in subList)
                {
                    // Each option carries the subject's full score in title and its Subid as
                    // value, and only the name is HTML-encoded. For example, a 150-point subject
                    // 数学 gives <option title='150' value='{subid}'>数学</option>.
                    subOpts.AppendFormat("<option title='{0}' value='{1}'>{2}</option>",subinfo.Fullscore,subinfo.Subid,HttpUtility.HtmlEncode(subinfo.Subname));
                }
                this.SubOpts = subOpts.ToString();
            }
        }
        
         public String GetInputtype(object o)
        {
            // Compares the value's string form, so an int 0 and the text "0" both give 总分. Null,
            // or any code other than 0, 1 or 2, gives an empty string.
            if (o == null)
            {
                return "";
            }
            else if (Convert.ToString(o) == "0")
            {
                return "总分";
            }
            else if (Convert.ToString(o) == "1")
            {
                return "小题分";
            }
            else if (Convert.ToString(o) == "2")
            {
                return "等级分";
            }
            return "";
        }

        public String IsInputQuestion(object o)
        {
            // Code 0 maps to 否, and both 1 and 2 map to 是, so only code 0 means no. Null or any
            // other code gives an empty string.
            if (o == null)
            {
                return "";
            }
            else if (Convert.ToString(o) == "0")
            {
                return "否";
            }
            else if (Convert.ToString(o) == "1")
            {
                return "是";
            }
            else if (Convert.ToString(o) == "2")
            {
                return "是";
            }
            return "";
        }
        
        /// <summary>
        /// 判断输入对象
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public String GetInputuser(object o)
        {
            // The value goes through Convert.ToInt32 and is cast to InputScoreUser before each
            // comparison. ExaminationMaster and NormalTeacher get labels; None and any value
            // outside those members give an empty string.
            if (o == null)
            {
                return "";
            }
            else if (InputScoreUser.ExaminationMaster.Equals((InputScoreUser)Convert.ToInt32(o)))
            {
                return "校登分员";
            }
            else if (InputScoreUser.NormalTeacher.Equals((InputScoreUser)Convert.ToInt32(o)))
            {
                return "任课老师";
            }
            else if (InputScoreUser.None.Equals((InputScoreUser)Convert.ToInt32(o)))
            {
                return "";
            }
            return "";
        }

    }
}
