/*
 * Collects, for one Ayid, four typed lists: GradeMasterInfo, GradeSubjectMasterInfo, HeadTeacher
 * and NormalTeacher entries. Every element type derives from GradeMasterInfo and so carries its
 * own Ayid; nothing here keeps those equal to this object's Ayid.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class PermissionInfo
    {

        public Guid Ayid
        {
            get { return ayid; }
            set { ayid = value; }
        }

        /// <summary>
        /// Each list starts empty, so callers can add without a null check. Because NormalTeacher
        /// derives from HeadTeacher, the element type alone does not keep a NormalTeacher out of
        /// HeadTeacherList.
        /// </summary>
        public IList<GradeMasterInfo> GradeMasterList
        {
            get { return gradeMasterList; }
            set { gradeMasterList = value; }
        }

        public IList<GradeSubjectMasterInfo> GradeSubjectMasterList
        {
            get { return gradeSubjectMasterList; }
            set { gradeSubjectMasterList = value; }
        }

        public IList<HeadTeacher> HeadTeacherList
        {
            get { return headTeacherList; }
            set { headTeacherList = value; }
        }

        public IList<NormalTeacher> NormalTeacherList
        {
            get { return normalTeacherList; }
            set { normalTeacherList = value; }
        }

        private Guid ayid;
        private IList<GradeMasterInfo> gradeMasterList=new List<GradeMasterInfo>();
        private IList<GradeSubjectMasterInfo> gradeSubjectMasterList = new List<GradeSubjectMasterInfo>();
        private IList<HeadTeacher> headTeacherList = new List<HeadTeacher>();
        private IList<NormalTeacher> normalTeacherList = new List<NormalTeacher>();
    }
}
