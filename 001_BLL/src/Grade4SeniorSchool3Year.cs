/*
 * Supplies IGradeStrategy with three new GradeInfo entries, labelled senior-high grades one to
 * three.
 */
using System.Collections.Generic;
using Entity;
using IBLLStrategy;

namespace BLL
{
    public class Grade4SeniorSchool3Year : IGradeStrategy
    {
        public IList<GradeInfo> Generate(int ayyear)
        {
            IList<GradeInfo> gradeInfoList = new List<GradeInfo>();

            GradeInfo gradeInfo1 = new GradeInfo();
            // Years run down from ayyear by one per grade, so ayyear N gives N, N-1 and N-2 in
            // list order.
            gradeInfo1.Year = ayyear;
            gradeInfo1.GradeName = "高中一年级";
            gradeInfoList.Add(gradeInfo1);

            GradeInfo gradeInfo2 = new GradeInfo();
            gradeInfo2.Year = ayyear - 1;
            gradeInfo2.GradeName = "高中二年级";
            gradeInfoList.Add(gradeInfo2);

            GradeInfo gradeInfo3 = new GradeInfo();
            gradeInfo3.Year = ayyear - 2;
            gradeInfo3.GradeName = "高中三年级";
            gradeInfoList.Add(gradeInfo3);

            return gradeInfoList;
        }

    }
}
