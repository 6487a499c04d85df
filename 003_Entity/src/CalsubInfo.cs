/*
 * Ties an ExamInfo and a SubInfo to a subject type string, two nullable counts, a nullable status
 * and the time of the last calculation. Both references start as empty instances.
 */
using System;

namespace Entity
{
    public class CalsubInfo
    {
        public ExamInfo Examinfo
        {
            get { return examInfo; }
            set { examInfo = value; }
        }

        public SubInfo Subinfo
        {
            get { return subInfo; }
            set { subInfo = value; }
        }

        public string SubType
        {
            get { return subType; }
            set { subType = value; }
        }

        /// <summary>
        /// The counts are nullable, so null (never set) stays distinct from a real count of 0.
        /// </summary>
        public int? TakeinNum
        {
            get { return takeinNum; }
            set { takeinNum = value; }
        }

        public int? InputNum
        {
            get { return inputNum; }
            set { inputNum = value; }
        }

        public int? Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Nullable&lt;DateTime&gt; is the same type as the DateTime? used elsewhere; null means no
        /// time has been set.
        /// </summary>
        public Nullable<DateTime> LastCalTime
        {
            get { return lastCalTime; }
            set { lastCalTime = value; }
        }

        private ExamInfo examInfo = new ExamInfo();
        private SubInfo subInfo = new SubInfo();
        private string subType;
        private int? takeinNum;
        private int? inputNum;
        private int? status;
        private DateTime? lastCalTime;
    }
}
