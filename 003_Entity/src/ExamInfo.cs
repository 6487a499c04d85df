/*
 * Describes an ExamInfo record: a Guid key, a name, type text, optional start and end dates, an
 * integer grade, a major, a linked AyInfo, a nullable ForbiddenStatus and a nullable Percentage.
 * Ayinfo starts as an empty AyInfo, so it is non-null on a new object. CalsubInfo, ExamsubInfo,
 * ScoreInfo and SiProgressInfo each embed an ExamInfo by reference.
 */
using System;

namespace Entity
{
    public class ExamInfo
    {
        public Guid Exid
        {
            get { return exid; }
            set { exid = value; }
        }

        public string Exname
        {
            get { return exname; }
            set { exname = value; }
        }

        public string Extype
        {
            get { return extype; }
            set { extype = value; }
        }

        /// <summary>
        /// Both dates are nullable and stored as given; the class does not relate Exsdate to
        /// Exedate.
        /// </summary>
        public DateTime? Exsdate
        {
            get { return exsdate; }
            set { exsdate = value; }
        }

        public DateTime? Exedate
        {
            get { return exedate; }
            set { exedate = value; }
        }

        public int Grade
        {
            get { return grade; }
            set { grade = value; }
        }

        public AyInfo Ayinfo
        {
            get { return ayinfo; }
            set { ayinfo = value; }
        }

        public string Major
        {
            get { return major; }
            set { major = value; }
        }

        public int? ForbiddenStatus
        {
            get { return forbiddenstatus; }
            set { forbiddenstatus = value; }
        }

        public decimal? Percentage
        {
            get { return percentage; }
            set { percentage = value; }
        }

        private Guid exid;
        private string exname;
        private string extype;
        private string major;
        private DateTime? exsdate;
        private DateTime? exedate;
        private int grade;
        private AyInfo ayinfo = new AyInfo();
        private int? forbiddenstatus;
        private decimal? percentage;
    }
}
