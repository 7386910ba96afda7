namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 模块参数: the parameter model of one DSP module, shared by every control bound to that
    /// module.
    /// </summary>
    public abstract class BaseParam
    {
        /// <summary>
        /// 组件ID
        /// </summary>
        public string ModuleID { get; set; }

        /// <summary>
        /// Index of the module on its device.
        /// </summary>
        public int Index { get; set; }

        public string Name { get; set; }
    }
}
