/*
 * Builds one PrintLabel through chained calls that set it in place, with the font calls inherited
 * from the style builder base.
 */
using Torvorix.Printouts.Labels.Styles;

namespace Torvorix.Printouts.Labels
{
    public class PrintLabelBuilder : PrintLabelStyleBuilderBase<PrintLabelBuilder>
    {
        /// <summary>
        /// One label per builder: every Submit returns this same object, so calls after Submit
        /// still change a label already handed out.
        /// </summary>
        private readonly PrintLabel _label = new PrintLabel();

        public PrintLabelBuilder WithText(string text) => With(() => _label.Text = text);

        public PrintLabelBuilder WithVerticalOffset(float offset) => With(() => _label.VerticalOffset = offset);

        public PrintLabelBuilder WithHorizontalOffset(float offset) => With(() => _label.HorizontalOffset = offset);

        public PrintLabelBuilder AlignRight() => With(() => _label.Alignment = PrintAlignment.Right);

        public PrintLabelBuilder Center() => With(() => _label.Alignment = PrintAlignment.Center);

        public PrintLabelBuilder AlignBottom() => With(() => _label.AtBottom = true);

        public PrintLabel Submit()
        {
            // The label shares the builder's style object rather than a copy, so later font calls
            // on the builder change it too.
            _label.Style = Style;
            return _label;
        }
    }
}
