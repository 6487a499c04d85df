/*
 * Links one AyInfo, one ClassInfo, one SubInfo and one TcInfo under its own Guid key, each
 * starting as an empty instance. The links are plain references, so a change made to a shared
 * ClassInfo through Clinfo is seen by every holder of that object.
 */
using System;

namespace Entity
{
    public class CstInfo
    {
        public Guid Cstid
        {
            get { return cstid; }
            set { cstid = value; }
        }

        public AyInfo Ayinfo
        {
            get { return ayInfo; }
            set { ayInfo = value; }
        }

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

        public TcInfo Tcinfo
        {
            get { return tcInfo; }
            set { tcInfo = value; }
        }
        
        private Guid cstid;
        private AyInfo ayInfo = new AyInfo();
        private ClassInfo clInfo = new ClassInfo();
        private SubInfo subInfo = new SubInfo();
        private TcInfo tcInfo = new TcInfo();
    }
}
