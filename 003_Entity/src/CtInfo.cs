/*
 * Pairs a Guid key with a name. The name-only constructor leaves Ctid as Guid.Empty, and the
 * parameterless one leaves both fields at their defaults.
 */
using System;

namespace Entity
{
    public class CtInfo
    {
        public CtInfo() { }
        public CtInfo(string ctname)
        {
            this.ctname = ctname;
        }

        public CtInfo(Guid ctid, string ctname)
        {
            this.ctid = ctid;
            this.ctname = ctname;
        }

        public Guid Ctid
        {
            get { return ctid; }
            set { ctid = value; }
        }

        public string Ctname
        {
            get { return ctname; }
            set { ctname = value; }
        }

        private Guid ctid;
        private string ctname;
    }
}
