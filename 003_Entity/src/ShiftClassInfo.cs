/*
 * Records one class shift as flat values rather than linked entities. It keeps Stcode and Stname
 * named as on StuInfo, plus Ayname and Term as text and the ShiftTime. It also holds a source and
 * a destination grade with class names, the Usercode and a Remark. Because class names are copied
 * as text, renaming a ClassInfo later does not change an existing record.
 */
using System;

namespace Entity
{
    public class ShiftClassInfo
    {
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

        public string Ayname
        {
            get { return ayname; }
            set { ayname = value; }
        }

        public string Term
        {
            get { return term; }
            set { term = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ShiftTime
        {
            get { return shiftTime; }
            set { shiftTime = value; }
        }

        /// <summary>
        /// Grades are plain ints, so an unset one reads as 0; nothing checks that source and
        /// destination differ.
        /// </summary>
        public int SourceGrade
        {
            get { return sourceGrade; }
            set { sourceGrade = value; }
        }

        public string SourceClname
        {
            get { return sourceClname; }
            set { sourceClname = value; }
        }

        public int DestinationGrade
        {
            get { return destinationGrade; }
            set { destinationGrade = value; }
        }

        public string DestinationClname
        {
            get { return destinationClname; }
            set { destinationClname = value; }
        }

        public string Usercode
        {
            get { return usercode; }
            set { usercode = value; }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }
        
        private string stcode;
        private string stname;
        private string ayname;
        private string term;
        private DateTime shiftTime;
        private int sourceGrade;
        private string sourceClname;
        private int destinationGrade;
        private string destinationClname;
        private string usercode;
        private string remark;
    }
}
