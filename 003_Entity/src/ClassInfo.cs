/*
 * Describes a ClassInfo record with a Guid key, a name, a year, a major, an optional sequence and
 * linked CtInfo and TcInfo objects. The linked objects start as empty instances, so chained reads
 * such as Ctinfo.Ctname do not fail on a new object.
 */
using System;

namespace Entity
{
    public class ClassInfo
    {
        public ClassInfo() { }
        public Guid Clid
        {
            get { return clid; }
            set { clid = value; }
        }

        public CtInfo Ctinfo
        {
            get { return ctInfo; }
            set { ctInfo = value; }
        }

        public string Clname
        {
            get { return clname; }
            set { clname = value; }
        }

        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        public string Major
        {
            get { return major; }
            set { major = value; }
        }

        public TcInfo Tcinfo
        {
            get { return tcInfo; }
            set { tcInfo = value; }
        }

        /// <summary>
        /// Seq is nullable, so an unset position stays null rather than reading as 0.
        /// </summary>
        public int? Seq
        {
            get { return seq; }
            set { seq = value; }
        }

        private Guid clid;
        private CtInfo ctInfo = new CtInfo();
        private string clname;
        private int year;
        private string major;
        private TcInfo tcInfo = new TcInfo();
        private int? seq;
    }
}
