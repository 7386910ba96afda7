namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 系统命令: the device channels a control drives, and up to three more crosspoints (_2 to
    /// _4) when IsUseMoreChanIndex.
    /// </summary>
    public class SystemCmd
    {
        public int ChanIndex_In { get; set; }
        public int ChanIndex_Out { get; set; }
        public int ChanIndex_In_2 { get; set; }
        public int ChanIndex_Out_2 { get; set; }
        public int ChanIndex_In_3 { get; set; }
        public int ChanIndex_Out_3 { get; set; }
        public int ChanIndex_In_4 { get; set; }
        public int ChanIndex_Out_4 { get; set; }
        public bool IsUseMoreChanIndex { get; set; }

        public SystemCmd Clone()
        {
            return (SystemCmd)MemberwiseClone();
        }
    }
}
