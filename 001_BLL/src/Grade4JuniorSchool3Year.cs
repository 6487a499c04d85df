/*
 * Builds the three junior-school grade entries for a school year, each Year counting back one from
 * ayyear. For ayyear 2015 it returns "七年级" 2015, "八年级" 2014 and "九年级" 2013, in that order.
 */
using System.Collections.Generic;
using Entity;
using IBLLStrategy;
namespace BLL
{
    /// <summary>
    /// 初中“3+3+3”年级模式,七年级：2009，八年级：2008，九年级：2007
    /// </summary>  
    public class Grade4JuniorSchool3Year : IGradeStrategy 
    {
        public IList<GradeInfo> Generate(int ayyear)
        {
            IList<GradeInfo> list = new List<GradeInfo>();
            GradeInfo g1 = new GradeInfo();
            g1.Year = ayyear;
            g1.GradeName = "七年级";
            list.Add(g1);

            GradeInfo g2 = new GradeInfo();
            g2.Year = ayyear-1;
            g2.GradeName = "八年级";
            list.Add(g2);

            GradeInfo g3 = new GradeInfo();
            g3.Year = ayyear - 2;
            g3.GradeName = "九年级";
            list.Add(g3);

            return list;
        }
    }
}
