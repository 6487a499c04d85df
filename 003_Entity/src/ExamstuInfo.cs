/*
 * Data holder linking one student to one exam, with room, seat and exam numbers and an integer
 * status, exposed through plain get/set properties.
 */
namespace Entity
{
    public class ExamstuInfo
    {
        /// <summary>
        /// Both linked objects start as new instances, so they are never null unless a caller
        /// assigns null.
        /// </summary>
        private ExamInfo examInfo=new ExamInfo();
        private StuInfo stuInfo=new StuInfo();
        private string roomnum;
        private string seatnum;
        private string examnum;
        /// <summary>
        /// Plain int with no enum type attached, so any integer value is accepted.
        /// </summary>
        private int status;
        public ExamInfo Examinfo
        {
            get { return examInfo; }
            set { examInfo=value; }
        }

        public StuInfo Stuinfo
        {
            get { return stuInfo; }
            set { stuInfo = value; }
        }

        public string Roomnum
        {
            get { return roomnum; }
            set { roomnum=value; }
        }

        public string Seatnum
        {
            get { return seatnum; }
            set { seatnum=value; }
        }

        public string Examnum
        {
            get { return examnum; }
            set { examnum=value; }
        }

        public int Status
        {
            get { return status; }
            set { status=value; }
        }
    }

}
