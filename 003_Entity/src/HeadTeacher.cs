/*
 * Extends GradeMasterInfo with a Clid Guid on top of the inherited user fields, Ayid and Grade.
 */
using System;

namespace Entity
{
    public class HeadTeacher : GradeMasterInfo
    {
        public Guid Clid
        {
            get { return clid; }
            set { clid = value; }
        }

        private Guid clid;
    }
}
