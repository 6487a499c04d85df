/*
 * Holds a SiInfo entry: a Guid key, an Inname, a full score, the decimal pair Insvalue and
 * Inevalue, an integer Intype and an optional Seq. It is scoped by an optional Exid, an optional
 * Subid and a Compositesubname string that matches the name field on CompositesubInfo. All values
 * are stored as given; nothing checks that Insvalue and Inevalue are ordered or lie within
 * Fullscore.
 */
using System;

namespace Entity
{
    public class SiInfo
    {
        public Guid Inid
        {
            get { return inid; }
            set { inid = value; }
        }

        /// <summary>
        /// Exid and Subid are Guid? while Inid is a plain Guid, so an entry may leave either scope
        /// null but always has a key.
        /// </summary>
        public Guid? Exid
        {
            get { return exid; }
            set { exid = value; }
        }

        public string Inname
        {
            get { return inname; }
            set { inname = value; }
        }

        public decimal Fullscore
        {
            get { return fullscore; }
            set { fullscore = value; }
        }

        public decimal Insvalue
        {
            get { return insvalue; }
            set { insvalue = value; }
        }

        public decimal Inevalue
        {
            get { return inevalue; }
            set { inevalue = value; }
        }

        public int Intype
        {
            get { return intype; }
            set { intype = value; }
        }

        public int? Seq
        {
            get { return seq; }
            set { seq = value; }
        }

        public Guid? Subid
        {
            get { return subid; }
            set { subid = value; }
        }

        public string Compositesubname
        {
            get { return compositesubname; }
            set { compositesubname = value; }
        }

        private Guid inid;
        private Guid? exid;
        private string inname;
        private decimal fullscore;
        private decimal insvalue;
        private decimal inevalue;
        private int intype;
        private int? seq;
        private Guid? subid;
        private string compositesubname;
    }
}
