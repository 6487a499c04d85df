/*
 * Holds a SubInfo record with a Guid key, a name and a nullable full score. Its constructors take
 * a name only, a name and a score, or all three.
 */
using System;

namespace Entity
{
    public class SubInfo
    {
        public Guid Subid
        {
            get { return subid; }
            set { subid = value; }
        }

        public string Subname
        {
            get { return subname; }
            set { subname = value; }
        }

        /// <summary>
        /// The parameterless and name-only constructors leave this null. The other constructors
        /// take a plain decimal and so always set a value.
        /// </summary>
        public decimal? Fullscore
        {
            get { return fullscore; }
            set { fullscore = value; }
        }

        private Guid subid;
        private string subname;
        private decimal? fullscore;

        public SubInfo(){ }

        public SubInfo(string subname)
        {
            this.subname = subname;
        }

        public SubInfo(string subname,decimal fullscore)
        {
            this.subname = subname;
            this.fullscore = fullscore;
        }

        public SubInfo(Guid subid, string subname, decimal fullscore)
        {
            this.subid = subid;
            this.subname = subname;
            this.fullscore = fullscore;
        }
    }
}
