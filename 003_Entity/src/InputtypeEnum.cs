namespace Entity
{
    /// <summary>
    /// 成绩录入方式：0 总分，1 小题分
    /// </summary>
    public enum InputtypeEnum
    {
        logical = 0,
        question = 1
    }
}
