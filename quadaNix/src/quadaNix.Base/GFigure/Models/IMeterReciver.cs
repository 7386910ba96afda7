namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 电平接收者: marks a module model or page control that takes meter readings, so meters are
    /// subscribed for it.
    /// </summary>
    public interface IMeterReciver
    {
    }
}
