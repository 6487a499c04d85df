namespace Entity
{
    /// <summary>
    /// 是否缺考：1 缺考，其成绩存为空
    /// </summary>
    public enum AbsenceEnum
    {
        no = 0,
        yes = 1
    }
}
