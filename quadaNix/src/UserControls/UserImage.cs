using System;
using System.IO;
using quadaNix.GFigure.CtrlExtensions;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 图片: a picture on a page: its background shows the image file named in ImagePath, which the
    /// project keeps in BgImage.
    /// </summary>
    public class UserImage : ModuleControlBase
    {
        private string imagePath;

        public UserImage()
        {
            Width = 100;
            Height = 100;
        }

        /// <summary>
        /// 图片文件: setting it reads the file into BgImage and shows it; a path to no file leaves
        /// the picture empty.
        /// </summary>
        [PropertyGridVisible(true)]
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value;
                if (File.Exists(value))
                {
                    BgImage = new ImageContext { ImageData = Convert.ToBase64String(File.ReadAllBytes(value)) };
                    BgColor = BgImage.BushImage;
                }
                else
                {
                    BgImage = null;
                    BgColor = null;
                }
            }
        }
    }
}
