using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 矩阵按钮: a toggle button of a mixer or router module showing Text. With InIndex and OutIndex
    /// above 0 it is the crosspoint [InIndex, OutIndex] (a mixer's shows the crosspoint gain);
    /// otherwise, on a mixer, the mute of input InIndex (or of output OutIndex when InIndex is 0).
    /// </summary>
    public class CornerToogleButton : ToggleButton, IDSPUserBase, IBindingProperty
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CornerToogleButton),
            new FrameworkPropertyMetadata(null, (d, e) => ((CornerToogleButton)d).Content = e.NewValue));

        public CornerToogleButton()
        {
            Width = 40;
            Height = 30;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        [JsonProperty]
        public string TypeName
        {
            get { return GetType().FullName; }
        }

        [JsonProperty]
        public double Pt_X { get; set; }

        [JsonProperty]
        public double Pt_Y { get; set; }

        [JsonProperty]
        public double MWidth
        {
            get { return Width; }
            set { Width = value; }
        }

        [JsonProperty]
        public double MHeight
        {
            get { return Height; }
            set { Height = value; }
        }

        [JsonProperty]
        public int ZIndex { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int InIndex { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int OutIndex { get; set; }

        /// <summary>
        /// 绑定路径 recorded by AddBindingProperties.
        /// </summary>
        [JsonProperty]
        private Dictionary<EnumCtrlProperty, string> BindingProperties { get; } = new Dictionary<EnumCtrlProperty, string>();

        public void AddBindingProperties(EnumCtrlProperty property, string path)
        {
            BindingProperties[property] = path;
        }

        /// <summary>
        /// A XAML copy (a paste) leaves the data context out; the paste gives the copy the source's.
        /// </summary>
        protected override bool ShouldSerializeProperty(DependencyProperty dp)
        {
            return dp != DataContextProperty && base.ShouldSerializeProperty(dp);
        }

        /// <summary>
        /// Binds the button to its crosspoint or mute in the module's model. A mixer crosspoint
        /// keeps the mixer as its data context (a copy finds its cell by the indexes); any other
        /// button has its cell as data context, bound by "Value".
        /// </summary>
        public void BindData(BaseParam param)
        {
            IRouter router = param as IRouter;
            MainMixer mixer = param as MainMixer;
            DataContext = param;
            if (router != null && InIndex > 0 && OutIndex > 0)
            {
                if (mixer != null)
                {
                    SetBinding(IsCheckedProperty, new Binding("Value") { Source = mixer.MixMatrix[InIndex, OutIndex] });
                    SetBinding(TextProperty, new Binding("Value") { Source = mixer.InputGain[InIndex, OutIndex] });
                    return;
                }
                DataContext = router.MixMatrix[InIndex, OutIndex];
            }
            else if (mixer != null)
            {
                DataContext = InIndex > 0 ? mixer.InputMute[InIndex] : mixer.OutputMute[OutIndex];
            }
            else
            {
                return;
            }
            SetBinding(IsCheckedProperty, new Binding("Value"));
        }
    }

    /// <summary>
    /// 矩阵增益按钮: a crosspoint button whose gain is edited from its menu; IsActive marks the one
    /// the menu is open for.
    /// </summary>
    public class EditCornerToggleButton : CornerToogleButton
    {
        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                BorderThickness = new Thickness(value ? 2 : 1);
            }
        }
    }
}
