namespace quadaNix.GFigure
{
    /// <summary>
    /// 图元: anything a drawing holds and selects.
    /// </summary>
    public interface IFigure
    {
        bool Selected { get; set; }
    }
}
