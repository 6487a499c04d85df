/*
 * Pairs an integer year with a grade name; both are stored as given, with no link between them.
 */
namespace Entity
{
    public class GradeInfo
    {
        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        public string GradeName
        {
            get { return gradeName; }
            set { gradeName = value; }
        }
        private int year;
        private string gradeName;
    }
}
