/*
 * Tracks input progress for one exam, class and subject. It holds nullable counts named total,
 * give-up, take-in, absent and input, plus the computed ScoreInputProgress. Only TakeinNum and
 * InputNum feed that percentage; the other counts are stored and never combined here.
 */
using System;

namespace Entity
{
    public class SiProgressInfo
    {
        public ExamInfo Examinfo
        {
            get { return examInfo; }
            set { examInfo = value; }
        }

        public ClassInfo Clinfo
        {
            get { return clInfo; }
            set { clInfo = value; }
        }

        public SubInfo Subinfo
        {
            get { return subInfo; }
            set { subInfo = value; }
        }

        public int? TotalNum
        {
            get { return totalNum; }
            set { totalNum = value; }
        }

        public int? GiveupNum
        {
            get { return giveupNum; }
            set { giveupNum = value; }
        }

        public int? TakeinNum
        {
            get { return takeinNum; }
            set { takeinNum = value; }
        }

        public int? AbsentNum
        {
            get { return absentNum; }
            set { absentNum = value; }
        }
        
        public int? InputNum
        {
            get { return inputNum; }
            set { inputNum = value; }
        }

        /// <summary>
        /// 得分录入进度(参加考试人数中已经录入人数占参加考试总人数的百分比)
        /// </summary>        
        public decimal ScoreInputProgress
        {
            get {
                // A null or zero TakeinNum returns 100 instead of dividing by zero.
                if (takeinNum == 0 || takeinNum == null)
                {
                    return 100;
                }
                // A null InputNum reaches Convert.ToDecimal as a boxed null and counts as 0. The
                // result is neither rounded nor capped: 45 of 50 gives 90, 1 of 3 gives 33.33… at
                // full decimal precision, and 55 of 50 gives 110.
                return Convert.ToDecimal(inputNum) / Convert.ToDecimal(takeinNum) * 100;
            }
        }

        private ExamInfo examInfo = new ExamInfo();
        private ClassInfo clInfo = new ClassInfo();
        private SubInfo subInfo = new SubInfo();
        private int? totalNum;
        private int? giveupNum;
        private int? takeinNum;
        private int? absentNum;
        private int? inputNum;
    }
}
