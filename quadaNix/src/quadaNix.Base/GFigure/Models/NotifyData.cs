namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 通道数据: the data of one channel a control is bound to; a pasted copy takes its channel
    /// index from here.
    /// </summary>
    public class NotifyData
    {
        public int ChanIndex { get; set; }
    }
}
