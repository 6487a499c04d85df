/*
 * Describes one subject within an exam through a linked ExamInfo and SubInfo. It holds a required
 * full score, nullable input settings and date, and text for the paper, the two-way table and
 * other files. It also carries the conversion code, the Excellent to Bad values and the three
 * batch lines found on CompositesubInfo. Every property stores what it is given except Exdate,
 * whose getter rebuilds the value from text. QuesInfo points back to an ExamsubInfo for each
 * question.
 */
using System;

namespace Entity
{
    public class ExamsubInfo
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

        public int? Inputtype
        {
            get { return inputtype; }
            set { inputtype = value; }
        }

        /// <summary>
        /// Unlike SubInfo.Fullscore, this is a non-nullable decimal, so an unset value reads as 0.
        /// </summary>
        public decimal Fullscore
        {
            get { return fullscore; }
            set { fullscore = value; }
        }

        public int? Inputuser
        {
            get { return inputuser; }
            set { inputuser = value; }
        }

        public DateTime? Exdate
        {
            get {
                // Checked first because Convert.ToString turns null into an empty string, which
                // Convert.ToDateTime cannot parse.
                if (exdate == null)
                {
                    return exdate;
                }
                else
                {
                    // Round-trips the value through its current-culture text form, so the result
                    // holds only what that text holds. With the common general format, fractions
                    // of a second are dropped: a stored 10:30:15.750 reads back as 10:30:15.
                    // DateTimeKind also comes back Unspecified. The setter keeps the original, so
                    // two reads agree with each other but may differ from what was written.
                    return  Convert.ToDateTime(Convert.ToString(exdate));
                }
            }
            set { exdate = value; }
        }

        public string Exampaper
        {
            get { return exampaper; }
            set { exampaper = value; }
        }

        public string Twowaytable
        {
            get { return twowaytable; }
            set { twowaytable = value; }
        }

        public int? Conversionrules
        {
            get { return conversionrules; }
            set { conversionrules = value; }
        }

        public decimal? Excellent
        {
            get { return excellent; }
            set { excellent = value; }
        }

        public decimal? Good
        {
            get { return good; }
            set { good = value; }
        }

        public decimal? Normal
        {
            get { return normal; }
            set { normal = value; }
        }

        public decimal? Poor
        {
            get { return poor; }
            set { poor = value; }
        }

        public decimal? Bad
        {
            get { return bad; }
            set { bad = value; }
        }

        public string Otherfiles
        {
            get { return otherfiles; }
            set { otherfiles = value; }
        }

        public decimal? FirstBatchLine
        {
            get { return firstBatchLine; }
            set { firstBatchLine = value; }
        }

        public decimal? SecondBatchLine
        {
            get { return secondBatchLine; }
            set { secondBatchLine = value; }
        }

        public decimal? ThreeBatchLine
        {
            get { return threeBatchLine; }
            set { threeBatchLine = value; }
        }

        private ExamInfo examInfo = new ExamInfo();
        private SubInfo subInfo = new SubInfo();
        private int? inputtype;
        private decimal fullscore;
        private int? inputuser;
        private DateTime? exdate;
        private string exampaper;
        private string twowaytable;
        private int? conversionrules;
        private decimal? excellent;
        private decimal? good;
        private decimal? normal;
        private decimal? poor;
        private decimal? bad;
        private string otherfiles;
        private decimal? firstBatchLine;
        private decimal? secondBatchLine;
        private decimal? threeBatchLine;
    }
}
