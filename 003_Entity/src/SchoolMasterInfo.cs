/*
 * Base of the GradeMasterInfo chain. It holds a user code, a user name and an Ayid, which
 * GradeMasterInfo, GradeSubjectMasterInfo, HeadTeacher and NormalTeacher all inherit; all three
 * are stored as given.
 */
using System;

namespace Entity
{
    public class SchoolMasterInfo
    {
        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; }
        }

        public Guid Ayid
        {
            get { return ayid; }
            set { ayid = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        private string userCode;
        private Guid ayid;
        private string userName;
    }
}
