/*
 * A positioned piece of text with its style, which PrintDocumentBuilder measures and draws; the
 * offsets and alignment choose where on the page it lands.
 */
using System.Drawing;
using Torvorix.Printouts.Labels.Styles;

namespace Torvorix.Printouts.Labels
{
    public enum PrintAlignment { Left, Center, Right }

    public class PrintLabel
    {
        public string Text { get; set; }

        public PrintLabelStyle Style { get; set; }

        /// <summary>
        /// Null offsets fall back to the top or left edge of the printing area.
        /// </summary>
        public float? VerticalOffset { get; set; }

        public float? HorizontalOffset { get; set; }

        public PrintAlignment Alignment { get; set; }

        /// <summary>
        /// Places the label on the bottom edge of the printing area.
        /// </summary>
        public bool AtBottom { get; set; }

        public float GetLabelHeight(Graphics graphics) => Measure(graphics).Height;

        /// <summary>
        /// Needs Style set, as the builder's Submit does, since a null Style throws here; the size
        /// is in the Graphics' current page units.
        /// </summary>
        public SizeF Measure(Graphics graphics)
        {
            using (var font = Style.CreateFont())
            {
                return graphics.MeasureString(Text, font);
            }
        }
    }
}
