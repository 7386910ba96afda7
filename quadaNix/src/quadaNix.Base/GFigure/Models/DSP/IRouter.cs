namespace quadaNix.GFigure.Models.DSP
{
    /// <summary>
    /// 路由矩阵: a module with an on/off crosspoint matrix, indexed [input, output].
    /// </summary>
    public interface IRouter
    {
        NotifyValue<bool>[,] MixMatrix { get; }
    }
}
