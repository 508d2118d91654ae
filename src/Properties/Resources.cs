using System.Drawing;

namespace TextAnalysisTool.NET.Properties
{
    /// <summary>
    /// Images embedded in the assembly.
    /// </summary>
    static class Resources
    {
        /// <summary>
        /// The status-bar indicator shown while only filtered lines are shown.
        /// </summary>
        public static Bitmap FilterImage
        {
            get { return new Bitmap(Resource.GetStream("FilterImage.png")); }
        }
    }
}
