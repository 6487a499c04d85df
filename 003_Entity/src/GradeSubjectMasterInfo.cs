/*
 * Extends GradeMasterInfo with a Subid Guid, alongside the inherited user fields, Ayid and Grade.
 */
using System;

namespace Entity
{
    public class GradeSubjectMasterInfo:GradeMasterInfo
    {
        public Guid Subid
        {
            get { return subid; }
            set { subid = value; }
        }

        private Guid subid;
    }
}
