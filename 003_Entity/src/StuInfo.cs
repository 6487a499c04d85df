/*
 * Describes a StuInfo record: a Guid key, a code and name, a start year, a linked ClassInfo, Sex,
 * an optional birthday, Tel and Addr text, an integer status, a remark, an optional sequence and
 * an integer grade. Clinfo starts as an empty ClassInfo, so reads such as Clinfo.Clname do not
 * fail on a new object. ScoreInfo embeds a StuInfo, and ShiftClassInfo has fields named Stcode and
 * Stname.
 */
using System;

namespace Entity
{
    public class StuInfo
    {
        public Guid Stid
        {
            get { return stid; }
            set { stid = value; }
        }

        public string Stcode
        {
            get { return stcode; }
            set { stcode = value; }
        }

        public string Stname
        {
            get { return stname; }
            set { stname = value; }
        }

        /// <summary>
        /// Startyear and Grade are stored independently; nothing here derives one from the other or
        /// from Clinfo.Year.
        /// </summary>
        public int Startyear
        {
            get { return startyear; }
            set { startyear = value; }
        }

        public ClassInfo Clinfo
        {
            get { return clInfo; }
            set { clInfo = value; }
        }

        public string Sex
        {
            get { return sex; }
            set { sex = value; }
        }

        public DateTime? Birthday
        {
            get { return birthday; }
            set { birthday = value; }
        }

        public string Tel
        {
            get { return tel; }
            set { tel = value; }
        }

        public string Addr
        {
            get { return addr; }
            set { addr = value; }
        }

        /// <summary>
        /// Non-nullable, unlike Seq, so an unset status reads as 0.
        /// </summary>
        public int Status
        {
            get { return status; }
            set { status = value; }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        public int? Seq
        {
            get { return seq; }
            set { seq = value; }
        }

        public int Grade
        {
            get { return grade; }
            set { grade = value; }
        }

        private Guid stid;
        private string stcode;
        private string stname;
        private int startyear;
        private ClassInfo clInfo=new ClassInfo();
        private string sex;
        private DateTime? birthday;
        private string tel;
        private string addr;
        private int status;
        private string remark;
        private int? seq;
        private int grade;
    }
}
