using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace quadaNix.Main.Models
{
    /// <summary>
    /// 屏幕模板: the screen a page is designed for. Each value it takes is told to the bindings,
    /// so the template list shows what the template dialog edits in place.
    /// </summary>
    public class DesignerTemplate : INotifyPropertyChanged
    {
        private string title;
        private Enum_DevicePlatform devicePlatform;
        private Enum_DeviceIdom deviceIdom;
        private string deviceName;
        private string ipAddr;
        private int mWidth;
        private int mHeight;
        private float density;
        private bool isDefault;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public Enum_DevicePlatform DevicePlatform
        {
            get { return devicePlatform; }
            set { Set(ref devicePlatform, value); }
        }

        public Enum_DeviceIdom DeviceIdom
        {
            get { return deviceIdom; }
            set { Set(ref deviceIdom, value); }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { Set(ref deviceName, value); }
        }

        public string IPAddr
        {
            get { return ipAddr; }
            set { Set(ref ipAddr, value); }
        }

        /// <summary>
        /// Screen width and height in pixels; page size = pixels / Density.
        /// </summary>
        public int MWidth
        {
            get { return mWidth; }
            set { Set(ref mWidth, value); }
        }

        public int MHeight
        {
            get { return mHeight; }
            set { Set(ref mHeight, value); }
        }

        public float Density
        {
            get { return density; }
            set { Set(ref density, value); }
        }

        /// <summary>
        /// The template that sizes a new page.
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { Set(ref isDefault, value); }
        }

        public DesignerTemplate Clone()
        {
            return (DesignerTemplate)MemberwiseClone();
        }

        /// <summary>
        /// Takes every value of source.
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
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
