using System.IO;
using System.Media;

namespace quadaNix.Common
{
    /// <summary>
    /// 声音提示.
    /// </summary>
    public static class PlayHelper
    {
        /// <summary>
        /// Plays a .wav file without waiting for it; a missing file plays nothing.
        /// </summary>
        public static void playSound(string fileName)
        {
            if (File.Exists(fileName))
            {
                new SoundPlayer(fileName).Play();
            }
        }
    }
}
