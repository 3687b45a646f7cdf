/*
 * A table column's header text and width, with a fluent builder; the columns are placed side by
 * side from the printing area's left edge.
 */
namespace Torvorix.Printouts.Tables.Columns
{
    public class PrintTableColumn
    {
        public string Text { get; set; }

        /// <summary>
        /// Also the width of every cell below the header.
        /// </summary>
        public float Width { get; set; }
    }

    public class PrintTableColumnBuilder
    {
        private readonly PrintTableColumn _column = new PrintTableColumn();

        public PrintTableColumnBuilder WithText(string text)
        {
            _column.Text = text;
            return this;
        }

        public PrintTableColumnBuilder WithWidth(float width)
        {
            _column.Width = width;
            return this;
        }

        public PrintTableColumn Submit() => _column;
    }
}
