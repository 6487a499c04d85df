/*
 * Contract for building the list of grades for the academic year given by ayyear.
 */
using System.Collections.Generic;
using Entity;

namespace IBLLStrategy
{
    /// <summary>
    /// 年级生成策略：按学年年份得出本校各年级
    /// </summary>
    public interface IGradeStrategy
    {
        IList<GradeInfo> Generate(int ayyear);
    }
}
