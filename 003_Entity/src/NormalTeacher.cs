/*
 * Extends HeadTeacher with a Subid Guid, separate from the Subid on GradeSubjectMasterInfo, which
 * sits on another branch.
 */
using System;

namespace Entity
{
    public class NormalTeacher:HeadTeacher
    {
        public Guid Subid
        {
            get { return subid; }
            set { subid = value; }
        }

        private Guid subid;
    }
}
