namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// DSP模块类型 with a struct of its own.
    /// </summary>
    public enum DSPType
    {
        AUTOMIXER
    }
}
