/*
 * Describes one question of an ExamsubInfo: primary and sub sequence numbers, a type, a score, a
 * knowledge block and point, an ability level and an expected rate. QuesscoreInfo carries the same
 * question fields plus a Score but holds no reference back. Only the shared fields, such as the
 * sequence pair, relate the two.
 */
namespace Entity
{
    public class QuesInfo
    {
        /// <summary>
        /// Starts as an empty ExamsubInfo, so reads through it do not hit null on a new object.
        /// </summary>
        public ExamsubInfo Examsubinfo
        {
            get { return examsubInfo; }
            set { examsubInfo = value; }
        }

        /// <summary>
        /// Both sequence numbers are non-nullable ints, so an unset one reads as 0; nothing checks
        /// that a pair is unique.
        /// </summary>
        public int PrimaryQuestionSeq
        {
            get { return primaryQuestionSeq; }
            set { primaryQuestionSeq = value; }
        }

        public int SubQuestionSeq
        {
            get { return subQuestionSeq; }
            set { subQuestionSeq = value; }
        }

        public string QuestionType
        {
            get { return questionType; }
            set { questionType = value; }
        }

        public decimal QuestionScore
        {
            get { return questionScore; }
            set { questionScore = value; }
        }

        public string KnowledgeBlock
        {
            get { return knowledgeBlock; }
            set { knowledgeBlock = value; }
        }

        public string KnowledgePoint
        {
            get { return knowledgePoint; }
            set { knowledgePoint = value; }
        }

        public string AbilityLevel
        {
            get { return abilityLevel; }
            set { abilityLevel = value; }
        }

        public decimal ExpectRate
        {
            get { return expectRate; }
            set { expectRate = value; }
        }

        private ExamsubInfo examsubInfo = new ExamsubInfo();
        private int primaryQuestionSeq;
        private int subQuestionSeq;
        private string questionType;
        private decimal questionScore;
        private string knowledgeBlock;
        private string knowledgePoint;
        private string abilityLevel;
        private decimal expectRate;
    }
}
