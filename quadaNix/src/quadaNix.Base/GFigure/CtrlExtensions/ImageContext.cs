using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;

namespace quadaNix.GFigure.CtrlExtensions
{
    /// <summary>
    /// 背景图片: an image a control uses as a brush, saved in the project as base64 text.
    /// </summary>
    public class ImageContext
    {
        /// <summary>
        /// The image file's bytes, base64.
        /// </summary>
        public string ImageData { get; set; }

        /// <summary>
        /// A brush painting the image, made from ImageData.
        /// </summary>
        [JsonIgnore]
        public Brush BushImage
        {
            get
            {
                BitmapImage image = new BitmapImage();
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(ImageData)))
                {
                    image.BeginInit();
                    image.StreamSource = stream;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                }
                image.Freeze();
                return new ImageBrush(image);
            }
        }
    }
}
