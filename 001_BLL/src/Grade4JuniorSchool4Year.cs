/*
 * Returns four GradeInfo entries for IGradeStrategy, labelled grades six to nine, instead of
 * starting at grade one as the elementary strategies do.
 */
using System.Collections.Generic;
using Entity;
using IBLLStrategy;

namespace BLL
{
    public class Grade4JuniorSchool4Year : IGradeStrategy
    {
        public IList<GradeInfo> Generate(int ayyear)
        {
            IList<GradeInfo> gradeInfoList = new List<GradeInfo>();

            GradeInfo gradeInfo1 = new GradeInfo();
            // Grade six takes ayyear and each following grade one year less, so ayyear N gives N,
            // N-1, N-2 and N-3 in list order.
            gradeInfo1.Year = ayyear;
            gradeInfo1.GradeName = "六年级";
            gradeInfoList.Add(gradeInfo1);

            GradeInfo gradeInfo2 = new GradeInfo();
            gradeInfo2.Year = ayyear - 1;
            gradeInfo2.GradeName = "七年级";
            gradeInfoList.Add(gradeInfo2);

            GradeInfo gradeInfo3 = new GradeInfo();
            gradeInfo3.Year = ayyear - 2;
            gradeInfo3.GradeName = "八年级";
            gradeInfoList.Add(gradeInfo3);

            GradeInfo gradeInfo4 = new GradeInfo();
            gradeInfo4.Year = ayyear - 3;
            gradeInfo4.GradeName = "九年级";
            gradeInfoList.Add(gradeInfo4);

            return gradeInfoList;
        }

    }
}
