/*
 * Filter for assignment status, with Chinese labels attached through EnumDesc; All is zero, so it
 * sets no bit.
 */
using System;
using Common;

namespace Entity
{
    [Flags]
    public enum AssignStatusEnum
    {
        [EnumDesc("全部")]
        All=0,
        [EnumDesc("已分配")]
        Assigned=1,
        [EnumDesc("未分配")]
        UnAssigned=2
    }
}
