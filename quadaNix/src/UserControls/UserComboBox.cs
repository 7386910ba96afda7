using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 场景选择: a list of the presets (scenes) of a device that recalls the one picked. It offers
    /// the numbers in Preset, named by SetPresetData; the picked number is the Sence of its data
    /// context, the device's view model the page view gives it.
    /// </summary>
    public class UserComboBox : ModuleControlBase, IDSPUserBase
    {
        private readonly ComboBox list = new ComboBox { DisplayMemberPath = "Value", SelectedValuePath = "Key" };

        public UserComboBox()
        {
            Width = 120;
            Height = 26;
            list.SetBinding(Selector.SelectedValueProperty, new Binding("Sence") { Mode = BindingMode.TwoWay });
            Content = list;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserCombobox; }
        }

        /// <summary>
        /// 场景: the preset numbers offered (from 0); all 16 by default.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        [PropertyGridVisible(true)]
        public PresetInfo Preset { get; set; } = new PresetInfo { Presets = Enumerable.Range(0, 16).ToList() };

        [JsonProperty]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        [JsonProperty]
        public int InIndex { get; set; }

        [JsonProperty]
        public int OutIndex { get; set; }

        /// <summary>
        /// 设置场景名: the list offers these presets, number to name.
        /// </summary>
        public void SetPresetData(Dictionary<int, string> presets)
        {
            list.ItemsSource = presets;
        }

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }
    }
}
