/*
 * Flags for who may enter scores; bits combine, so 0x0003 allows both admin staff and subject
 * teachers.
 */
using System;
using Common;

namespace Entity
{
    [Flags()]
    public enum InputScoreUser
    {
        [EnumDesc("未设置成绩录入方式")]
        None = 0x0000,
        [EnumDesc("教务管理人员")]
        ExaminationMaster = 0x0001,
        [EnumDesc("任课教师")]
        NormalTeacher = 0x0002
    }  
}
