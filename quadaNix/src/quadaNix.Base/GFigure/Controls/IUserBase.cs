using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 页面控件: a control a page saves. A control implementing it is saved with only the members
    /// marked [JsonProperty] (these included), so the project file holds its type name, place and
    /// size.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface IUserBase
    {
        /// <summary>
        /// Full type name, the key a project file loads the control by.
        /// </summary>
        [JsonProperty]
        string TypeName { get; }

        [JsonProperty]
        double Pt_X { get; set; }

        [JsonProperty]
        double Pt_Y { get; set; }

        [JsonProperty]
        double MWidth { get; set; }

        [JsonProperty]
        double MHeight { get; set; }

        [JsonProperty]
        int ZIndex { get; set; }
    }

    /// <summary>
    /// 设备控件: a page control bound to a parameter of a DSP module on a device.
    /// </summary>
    public interface IDSPUserBase : IUserBase
    {
        /// <summary>
        /// 组件ID
        /// </summary>
        [JsonProperty]
        string ModuelID { get; set; }

        [JsonProperty]
        string IPAddr { get; set; }

        [JsonProperty]
        Enum_DSPModuleType DSPModuleType { get; set; }

        [JsonProperty]
        int InIndex { get; set; }

        [JsonProperty]
        int OutIndex { get; set; }

        /// <summary>
        /// Binds the control to the module's model.
        /// </summary>
        void BindData(BaseParam param);
    }

    /// <summary>
    /// A control that records the binding paths of its values, so a copy binds the same way.
    /// </summary>
    public interface IBindingProperty
    {
        void AddBindingProperties(EnumCtrlProperty property, string path);
    }

    /// <summary>
    /// 绑定属性: which value of a control a recorded binding path is for.
    /// </summary>
    public enum EnumCtrlProperty
    {
        IsCheckedProperty,
        TextProperty,
        ValueProperty,
        MaxValueProperty,
        MinValueProperty
    }
}
