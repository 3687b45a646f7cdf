/*
 * Holds everything PrintDocumentBuilder needs to draw a table: columns, header and body styles,
 * border thickness, top position and rows, filled through a fluent builder. The table's height
 * follows from RowHeight alone: the header plus one row per entry, so three rows take 4 × 20 = 80.
 */
using Torvorix.Printouts.Labels.Styles;
using Torvorix.Printouts.Tables.Columns;
using Torvorix.Printouts.Tables.Rows;

namespace Torvorix.Printouts.Tables
{
    public class PrintTable
    {
        /// <summary>
        /// The height of the header and of every row.
        /// </summary>
        public const float RowHeight = 20;

        /// <summary>
        /// Columns, header style, cell style and rows are never defaulted; left unset, they are
        /// null and drawing the table throws as soon as it needs them.
        /// </summary>
        public PrintTableColumn[] Columns { get; set; }

        public PrintLabelStyle HeaderStyle { get; set; }

        public PrintLabelStyle CellStyle { get; set; }

        public float BorderThickness { get; set; }

        /// <summary>
        /// Absolute y of the header's top, not relative to the printing area.
        /// </summary>
        public float VerticalOffset { get; set; }

        public PrintTableRow[] Rows { get; set; }
    }

    public class PrintTableBuilder
    {
        private readonly PrintTable _table = new PrintTable();

        public PrintTableBuilder WithColumns(PrintTableColumn[] columns)
        {
            _table.Columns = columns;
            return this;
        }

        public PrintTableBuilder WithHeaderStyle(PrintLabelStyle style)
        {
            _table.HeaderStyle = style;
            return this;
        }

        public PrintTableBuilder WithCellStyle(PrintLabelStyle style)
        {
            _table.CellStyle = style;
            return this;
        }

        public PrintTableBuilder WithBorderThickness(float thickness)
        {
            _table.BorderThickness = thickness;
            return this;
        }

        public PrintTableBuilder WithVerticalOffset(float offset)
        {
            _table.VerticalOffset = offset;
            return this;
        }

        public PrintTableBuilder WithDataSource(PrintTableRow[] rows)
        {
            _table.Rows = rows;
            return this;
        }

        /// <summary>
        /// Returns the same table on each call, so later builder calls change a table already
        /// submitted.
        /// </summary>
        public PrintTable Submit() => _table;
    }
}
