/*
 * Open or closed state of an exam, with Chinese labels through EnumDesc; None (0) is the unknown
 * state.
 */
using Common;
namespace Entity
{
    public enum ExamStatus
    {
        [EnumDesc("状态未知")]
        None = 0,
        [EnumDesc("打开")]
        Open = 1,
        [EnumDesc("关闭")]
        Close = 2
    }
}
