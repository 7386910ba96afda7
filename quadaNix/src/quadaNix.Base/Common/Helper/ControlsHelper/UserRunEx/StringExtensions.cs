namespace quadaNix.Common.Helper.ControlsHelper.UserRunEx
{
    /// <summary>
    /// The run-time panel's text extensions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The text as 16-bit command parameters (see MyConvert.StrTo4IntArray).
        /// </summary>
        public static int[] StrTo4IntArray(this string text)
        {
            return MyConvert.StrTo4IntArray(text);
        }
    }
}
