/*
 * Decides when two QuesInfo objects count as the same question so duplicates can be removed from a
 * list: they must match on exam ID, subject ID, primary sequence and sub-question sequence.
 */
using System.Collections.Generic;
using Entity;

namespace SQLServerDAL
{
    /// <summary>
    /// 对IList<QuesInfo> 进行去重复操作
    /// </summary>
    public class Comparint : IEqualityComparer<QuesInfo>
    {
        public bool Equals(QuesInfo q1, QuesInfo q2)
        {
            // A null argument on either side, even when both are null, compares unequal.
            if (q1 == null || q2 == null)
            {
                return false;
            }
            return q1.Examsubinfo.Examinfo.Exid == q2.Examsubinfo.Examinfo.Exid && q1.Examsubinfo.Subinfo.Subid == q2.Examsubinfo.Subinfo.Subid 
                 && q1.PrimaryQuestionSeq == q2.PrimaryQuestionSeq && q1.SubQuestionSeq == q2.SubQuestionSeq;
             
        }

        public int GetHashCode(QuesInfo obj)
        {
             return obj.ToString().GetHashCode();
        }
    }
}
