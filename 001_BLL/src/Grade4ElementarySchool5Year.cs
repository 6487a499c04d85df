/*
 * Builds a fresh list of five GradeInfo entries for the IGradeStrategy contract, labelled grades
 * one through five in that order; it reads nothing beyond the ayyear argument and stores nothing.
 */
using System.Collections.Generic;
using Entity;
using IBLLStrategy;

namespace BLL
{
    public class Grade4ElementarySchool5Year : IGradeStrategy
    {
        public IList<GradeInfo> Generate(int ayyear)
        {
            IList<GradeInfo> gradeInfoList = new List<GradeInfo>();

            GradeInfo gradeInfo1 = new GradeInfo();
            // Year falls by one per grade: for ayyear N the entries carry N, N-1, N-2, N-3 and
            // N-4, with no range check on N.
            gradeInfo1.Year = ayyear;
            gradeInfo1.GradeName = "一年级";
            gradeInfoList.Add(gradeInfo1);

            GradeInfo gradeInfo2 = new GradeInfo();
            gradeInfo2.Year = ayyear - 1;
            gradeInfo2.GradeName = "二年级";
            gradeInfoList.Add(gradeInfo2);

            GradeInfo gradeInfo3 = new GradeInfo();
            gradeInfo3.Year = ayyear - 2;
            gradeInfo3.GradeName = "三年级";
            gradeInfoList.Add(gradeInfo3);

            GradeInfo gradeInfo4 = new GradeInfo();
            gradeInfo4.Year = ayyear - 3;
            gradeInfo4.GradeName = "四年级";
            gradeInfoList.Add(gradeInfo4);

            GradeInfo gradeInfo5 = new GradeInfo();
            gradeInfo5.Year = ayyear - 4;
            gradeInfo5.GradeName = "五年级";
            gradeInfoList.Add(gradeInfo5);

            return gradeInfoList;
        }
    }
}
