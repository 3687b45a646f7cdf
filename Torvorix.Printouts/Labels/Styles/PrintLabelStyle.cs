/*
 * Font settings for printed text, defaulting to regular 9-point black Arial.
 */
using System.Drawing;

namespace Torvorix.Printouts.Labels.Styles
{
    public class PrintLabelStyle
    {
        public FontStyle FontStyle { get; set; }

        public Color FontColor { get; set; } = Color.Black;

        public string FontFamily { get; set; } = "Arial";

        public float FontSize { get; set; } = 9;

        /// <summary>
        /// Each call makes a new Font that the caller must dispose.
        /// </summary>
        public Font CreateFont() => new Font(FontFamily, FontSize, FontStyle);
    }
}
