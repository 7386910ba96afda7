namespace quadaNix.GFigure
{
    /// <summary>
    /// 图元: anything a drawing holds and selects.
    /// </summary>
    public interface IFigure
    {
        double Pt_X { get; }

        double Pt_Y { get; }

        bool Selected { get; set; }
    }
}
