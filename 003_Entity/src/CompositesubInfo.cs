/*
 * Groups several SubInfo entries under one composite name for the exam given by Exid and Exname.
 * It also holds a nullable full score, an int? conversion code, five nullable decimals from
 * Excellent to Bad, and three batch lines. The last eight properties have the same names and types
 * as on ExamsubInfo, so they map across one to one. Nothing here computes Compositefullscore from
 * Sublist or checks that the Excellent to Bad values are ordered; each value is stored as given.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class CompositesubInfo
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

        /// <summary>
        /// Starts as an empty List, so a new object can take Add calls at once; assigning null here
        /// removes that guarantee.
        /// </summary>
        public IList<SubInfo> Sublist
        {
            get { return sublist; }
            set { sublist = value; }
        }

        public string Compositesubname
        {
            get { return compositesubname; }
            set { compositesubname = value; }
        }

        public decimal? Compositefullscore
        {
            get { return compositefullscore; }
            set { compositefullscore = value; }
        }

        /// <summary>
        /// An int? code, not an enum; this class gives its values no meaning.
        /// </summary>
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

        private Guid exid;
        private string exname;
        private IList<SubInfo> sublist = new List<SubInfo>();
        private string compositesubname;
        private decimal? compositefullscore;
        private int? conversionrules;
        private decimal? excellent;
        private decimal? good;
        private decimal? normal;
        private decimal? poor;
        private decimal? bad;
        private decimal? firstBatchLine;
        private decimal? secondBatchLine;
        private decimal? threeBatchLine;
    }
}
