/*
 * Holds an AyInfo record with a Guid key, an integer year, a name, a term and an integer Iscurrent
 * flag. The constructors fill every field except the flag.
 */
using System;

namespace Entity
{
    public class AyInfo
    {
         public AyInfo() { }
         /// <summary>
         /// Leaves Ayid as Guid.Empty, so every record built this way shares the empty Guid until
         /// Ayid is assigned.
         /// </summary>
         public AyInfo(int ayyear, string ayname, string ayterm)
         {
             this.ayyear = ayyear;
             this.ayname = ayname;
             this.ayterm = ayterm;
         }
         public AyInfo(Guid ayid, int ayyear, string ayname, string ayterm)
         {
             this.ayid = ayid;
             this.ayyear = ayyear;
             this.ayname = ayname;
             this.ayterm = ayterm;
         }

        public Guid Ayid
        {
            get { return ayid; }
            set { ayid = value; }
        }

        public int Ayyear
        {
            get { return ayyear; }
            set { ayyear = value; }
        }

        public string Ayname
        {
            get { return ayname; }
            set { ayname = value; }
        }

        public string Ayterm
        {
            get { return ayterm; }
            set { ayterm = value; }
        }

        /// <summary>
        /// No constructor sets this, so it stays 0 until assigned.
        /// </summary>
        public int Iscurrent
        {
            get { return iscurrent; }
            set { iscurrent = value; }
        }
        
        private Guid ayid;
        private int ayyear;
        private string ayname;
        private string ayterm;
        private int iscurrent;
    }
}
