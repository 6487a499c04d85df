/*
 * Filter for lock status with Chinese labels; All is zero, Locked is 2, UnLocked is 1.
 */
using System;
using Common;

namespace Entity
{
    [Flags]
    public enum LockStatusEnum
    {
         [EnumDesc("全部")]
        All=0,
        [EnumDesc("已锁定")]
        Locked=2,
        [EnumDesc("未锁定")]
        UnLocked=1
    }
}
