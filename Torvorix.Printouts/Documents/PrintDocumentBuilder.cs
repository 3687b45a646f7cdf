/*
 * Renders printout elements onto one page's Graphics. Each With call draws immediately and returns
 * the builder, so calls chain and later drawings paint over earlier ones. Labels are placed
 * relative to the printing area given at construction, while lines use their own coordinates as
 * they stand and tables take an absolute top. Every text goes through DrawText, which creates and
 * disposes a font, brush and format per call.
 */
using System.Drawing;
using Torvorix.Printouts.Labels;
using Torvorix.Printouts.Labels.Styles;
using Torvorix.Printouts.Lines;
using Torvorix.Printouts.Tables;
using Torvorix.Printouts.Tables.Cells;

namespace Torvorix.Printouts.Documents
{
    /// <summary>
    /// Draws labels, lines and tables on a page's Graphics within its printing area.
    /// </summary>
    public class PrintDocumentBuilder
    {
        private readonly Graphics _graphics;
        private readonly RectangleF _printingArea;

        public PrintDocumentBuilder(Graphics graphics, RectangleF printingArea)
        {
            _graphics = graphics;
            _printingArea = printingArea;
        }

        public PrintDocumentBuilder WithLabel(PrintLabel label)
        {
            // The measured size becomes the drawing rectangle, so the label gets exactly the room
            // its text needs in its style's font.
            var size = label.Measure(_graphics);
            float x;
            switch (label.Alignment)
            {
                case PrintAlignment.Right:
                    // Right alignment ends the text at the area's right edge; HorizontalOffset is
                    // ignored here and when centring.
                    x = _printingArea.Right - size.Width;
                    break;
                case PrintAlignment.Center:
                    // Centred: with an area from 50 to 550 and a 100-wide label, x = 50 + (500 -
                    // 100) / 2 = 250.
                    x = _printingArea.Left + (_printingArea.Width - size.Width) / 2;
                    break;
                default:
                    // Left alignment uses HorizontalOffset as an absolute x, not relative to the
                    // area, and falls back to the left edge when it is null.
                    x = label.HorizontalOffset ?? _printingArea.Left;
                    break;
            }

            // AtBottom wins over VerticalOffset and sets the label's lower edge on the area's
            // bottom.
            var y = label.AtBottom ? _printingArea.Bottom - size.Height : label.VerticalOffset ?? _printingArea.Top;
            DrawText(label.Text, label.Style, new RectangleF(x, y, size.Width, size.Height), StringAlignment.Near);
            return this;
        }

        public PrintDocumentBuilder WithLine(PrintLine line)
        {
            using (var pen = new Pen(Color.Black, line.Thickness))
            {
                // Line points are page coordinates used as given; they are neither offset by nor
                // clipped to the printing area.
                _graphics.DrawLine(pen, line.Start, line.End);
            }

            return this;
        }

        /// <summary>
        /// Draws the header row and the rows below it, each PrintTable.RowHeight high, with a
        /// border around every cell.
        /// </summary>
        public PrintDocumentBuilder WithTable(PrintTable table)
        {
            // VerticalOffset is an absolute y for the header's top, while every row starts at the
            // area's left edge.
            var y = table.VerticalOffset;
            var x = _printingArea.Left;
            foreach (var column in table.Columns)
            {
                DrawCell(table, table.HeaderStyle, new PrintTableCell { Text = column.Text }, new RectangleF(x, y, column.Width, PrintTable.RowHeight));
                x += column.Width;
            }

            foreach (var row in table.Rows)
            {
                // y moves down before each row, so with an offset of 100 the header fills 100 to
                // 120 and the first row 120 to 140.
                y += PrintTable.RowHeight;
                x = _printingArea.Left;
                for (var i = 0; i < table.Columns.Length; i++)
                {
                    var width = table.Columns[i].Width;
                    // A row shorter than the column list gets empty cells, still bordered; cells
                    // past the last column are never drawn.
                    var cell = i < row.Cells.Length ? row.Cells[i] : new PrintTableCell();
                    DrawCell(table, table.CellStyle, cell, new RectangleF(x, y, width, PrintTable.RowHeight));
                    x += width;
                }
            }

            return this;
        }

        private void DrawCell(PrintTable table, PrintLabelStyle style, PrintTableCell cell, RectangleF bounds)
        {
            // The border is drawn first and the text over it in the same bounds.
            using (var pen = new Pen(Color.Black, table.BorderThickness))
            {
                _graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            // Only Right maps to far alignment; Left and Center cells both print flush left.
            var alignment = cell.Alignment == PrintAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
            DrawText(cell.Text, style, bounds, alignment);
        }

        /// <summary>
        /// NoWrap keeps text on one line, vertically centred in its bounds; text wider than the
        /// bounds is cut and ends with an ellipsis.
        /// </summary>
        private void DrawText(string text, PrintLabelStyle style, RectangleF bounds, StringAlignment alignment)
        {
            using (var font = style.CreateFont())
            using (var brush = new SolidBrush(style.FontColor))
            using (var format = new StringFormat(StringFormatFlags.NoWrap) { Alignment = alignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
            {
                _graphics.DrawString(text, font, brush, bounds, format);
            }
        }
    }
}
