namespace quadaNix.Common
{
    /// <summary>
    /// 工程状态.
    /// </summary>
    public enum ProjectState
    {
        EDITTING,
        RUNNING
    }
}
