/*
 * Describes a TcInfo record: a Guid key, a code, a name, an optional birthday, Edulevel text, a
 * remark, an optional sequence and an integer status, each stored as given. ClassInfo and CstInfo
 * each hold a TcInfo by reference, starting from an empty instance.
 */
using System;

namespace Entity
{
    public class TcInfo
    {
        public Guid Tcid
        {
            get { return tcid; }
            set { tcid = value; }
        }

        public string Tccode
        {
            get { return tccode; }
            set { tccode = value; }
        }

        public string Tcname
        {
            get { return tcname; }
            set { tcname = value; }
        }

        public DateTime? Birthday
        {
            get { return birthday; }
            set { birthday = value; }
        }
        
        public string Edulevel
        {
            get { return edulevel; }
            set { edulevel = value; }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        /// <summary>
        /// Seq is nullable but Status is not, so an unset Status reads as 0 while an unset Seq
        /// stays null.
        /// </summary>
        public int? Seq
        {
            get { return seq; }
            set { seq = value; }
        }

        public int Status
        {
            get { return status; }
            set { status = value; }
        }

        private Guid tcid;
        private string tccode;
        private string tcname;
        private DateTime? birthday;
        private string edulevel;
        private string remark;
        private int? seq;
        private int status;
    }
}
