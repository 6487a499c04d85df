/*
 * Joins an ExamInfo, a ClassInfo, a SubInfo and a StuInfo with a list of QuesscoreInfo rows, a
 * nullable Score and a nullable IsAbsent value. All references start as empty instances, and
 * QsList starts as an empty List.
 */
using System.Collections.Generic;

namespace Entity
{
    public class ScoreInfo
    {
        public IList<QuesscoreInfo> QsList
        {
            get { return qsList; }
            set { qsList = value; }
        }

        public ExamInfo Examinfo
        {
            get { return examInfo; }
            set { examInfo = value; }
        }

        /// <summary>
        /// Separate from Stuinfo.Clinfo, which StuInfo fills with its own ClassInfo; nothing here
        /// keeps the two in step.
        /// </summary>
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

        public StuInfo Stuinfo
        {
            get { return stuInfo; }
            set { stuInfo = value; }
        }

        /// <summary>
        /// Stored as given, not summed from QsList.
        /// </summary>
        public decimal? Score
        {
            get { return score; }
            set { score = value; }
        }

        public int? IsAbsent
        {
            get { return isabsent; }
            set { isabsent = value; }
        }

        private ExamInfo examInfo = new ExamInfo();
        private ClassInfo clInfo = new ClassInfo();
        private SubInfo subInfo = new SubInfo();
        private StuInfo stuInfo = new StuInfo();
        private IList<QuesscoreInfo> qsList = new List<QuesscoreInfo>();
        private decimal? score;
        private int? isabsent;
    }
}
