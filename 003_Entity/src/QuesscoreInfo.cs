/*
 * Holds one question's score line: a Score and a QuesScore, primary and sub sequence numbers, a
 * type, a knowledge block and point, an ability level and an expected rate. ScoreInfo gathers
 * these rows in its QsList.
 */
namespace Entity
{
    public class QuesscoreInfo
    {
        /// <summary>
        /// Score and QuesScore are both nullable, so a missing value stays null instead of counting
        /// as 0; nothing here compares Score against QuesScore.
        /// </summary>
        public decimal? Score
        {
            get { return score; }
            set { score = value; }
        }

        public decimal? QuesScore
        {
            get { return quesScore; }
            set { quesScore = value; }
        }

        public int PrimaryQuesSeq
        {
            get { return primaryQuesSeq; }
            set { primaryQuesSeq = value; }
        }

        public int SubQuesSeq
        {
            get { return subQuesSeq; }
            set { subQuesSeq = value; }
        }

        public string QuesType
        {
            get { return quesType; }
            set { quesType = value; }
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

        /// <summary>
        /// Nullable here, while QuesInfo.ExpectRate is a plain decimal. Copying from QuesInfo
        /// therefore always yields a value, but copying the other way needs a null check.
        /// </summary>
        public decimal? ExpectRate
        {
            get { return expectRate; }
            set { expectRate = value; }
        }

        private decimal? quesScore;
        private int primaryQuesSeq;
        private int subQuesSeq;
        private string quesType;
        private string knowledgeBlock;
        private string knowledgePoint;
        private string abilityLevel;
        private decimal? expectRate;
        private decimal? score;
    }
}
