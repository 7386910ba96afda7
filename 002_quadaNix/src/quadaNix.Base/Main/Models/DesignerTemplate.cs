using System.ComponentModel;

namespace quadaNix.Main.Models
{
    /// <summary>
    /// 屏幕模板: the screen a page is designed for.
    /// </summary>
    public class DesignerTemplate : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }
        public Enum_DevicePlatform DevicePlatform { get; set; }
        public Enum_DeviceIdom DeviceIdom { get; set; }
        public string DeviceName { get; set; }
        public string IPAddr { get; set; }

        /// <summary>
        /// Screen width and height in pixels; page size = pixels / Density.
        /// </summary>
        public int MWidth { get; set; }
        public int MHeight { get; set; }
        public float Density { get; set; }

        /// <summary>
        /// The template that sizes a new page.
        /// </summary>
        public bool IsDefault { get; set; }

        public DesignerTemplate Clone()
        {
            return (DesignerTemplate)MemberwiseClone();
        }

        /// <summary>
        /// Takes every value of source and tells bindings that all of them changed.
        /// </summary>
        public void SetData(DesignerTemplate source)
        {
            Title = source.Title;
            DevicePlatform = source.DevicePlatform;
            DeviceIdom = source.DeviceIdom;
            DeviceName = source.DeviceName;
            IPAddr = source.IPAddr;
            MWidth = source.MWidth;
            MHeight = source.MHeight;
            Density = source.Density;
            IsDefault = source.IsDefault;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
