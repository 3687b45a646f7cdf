/*
 * A table cell's text and alignment, with a fluent builder that fills one instance.
 */
using Torvorix.Printouts.Labels;

namespace Torvorix.Printouts.Tables.Cells
{
    public class PrintTableCell
    {
        public string Text { get; set; }

        /// <summary>
        /// Defaults to Left; PrintDocumentBuilder right-aligns only Right and prints every other
        /// value flush left.
        /// </summary>
        public PrintAlignment Alignment { get; set; }
    }

    public class PrintTableCellBuilder
    {
        private readonly PrintTableCell _cell = new PrintTableCell();

        public PrintTableCellBuilder WithText(string text)
        {
            _cell.Text = text;
            return this;
        }

        public PrintTableCellBuilder AlignLeft()
        {
            _cell.Alignment = PrintAlignment.Left;
            return this;
        }

        public PrintTableCellBuilder AlignRight()
        {
            _cell.Alignment = PrintAlignment.Right;
            return this;
        }

        public PrintTableCell Submit() => _cell;
    }
}
