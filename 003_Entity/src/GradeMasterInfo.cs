/*
 * Extends SchoolMasterInfo with an integer Grade, which reads 0 until set.
 */
namespace Entity
{
    public class GradeMasterInfo:SchoolMasterInfo
    {

        public int Grade
        {
            get { return grade; }
            set { grade = value; }
        }

        private int grade;
    }
}
