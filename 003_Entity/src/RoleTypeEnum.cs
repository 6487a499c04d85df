/*
 * User roles as single bit flags, so one value can hold several roles, for example
 * HeadTeacher|NormalTeacher = 0x0030; no member is zero.
 */
using System;
using Common;

namespace Entity
{
    [Flags]
    public enum RoleTypeEnum
    {
        [EnumDesc("校领导")]
        SchoolMaster=0x0001,
        [EnumDesc("考务管理人员")]
        ExaminationMaster=0x0002,
        [EnumDesc("年级组长")]
        GradeMaster=0x0004,
        [EnumDesc("备课组长")]
        GradeSubjectMaster=0x0008,
        [EnumDesc("班主任")]
        HeadTeacher=0x0010,
        [EnumDesc("任课教师")]
        NormalTeacher=0x0020,
        [EnumDesc("学生")]
        Student=0x0040,
        [EnumDesc("系统管理员")]
        SystemAdministrator=0x0080
    }
}
