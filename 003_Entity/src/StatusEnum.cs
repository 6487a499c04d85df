namespace Entity
{
    /// <summary>
    /// 教师状态：0 在岗，1 不在岗
    /// </summary>
    public enum StatusEnum
    {
        enable = 0,
        disable = 1
    }
}
