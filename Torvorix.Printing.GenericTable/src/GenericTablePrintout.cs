/*
 * Renders one page of a GenericTable as a printout. Each Print call builds a date label, the table
 * name as title, a localized footer with a rule and page number, and a bordered table holding the
 * rows for that 1-based page. The page count is recomputed on every call, and the return value
 * tells the caller whether another page follows.
 */
using System;
using System.Drawing;
using System.Linq;
using Torvorix.Localization;
using Torvorix.Localization.Common;
using Torvorix.Localization.Printouts;
using Torvorix.Printouts;
using Torvorix.Printouts.Documents;
using Torvorix.Printouts.Labels;
using Torvorix.Printouts.Labels.Styles;
using Torvorix.Printouts.Lines;
using Torvorix.Printouts.Tables;
using Torvorix.Printouts.Tables.Cells;
using Torvorix.Printouts.Tables.Columns;
using Torvorix.Printouts.Tables.Rows;

namespace Torvorix.Printing.GenericTable
{
    public class GenericTablePrintout : PrintoutBase
    {
        private readonly ILocalizer<Torvorix.Localization.Printouts.Printouts> _printoutLocalizer;
        private readonly GenericTable _table;

        /// <summary>
        /// The columns' ActualWidth and the items' Type must be set before printing, since layout
        /// and cell formatting read them.
        /// </summary>
        public GenericTablePrintout(GenericTable table)
        {
            _table = table;
            _printoutLocalizer = new LocalizationManager<Torvorix.Localization.Printouts.Printouts>();
        }

        public override bool Print(int page)
        {
            var pdb = new PrintDocumentBuilder(Graphics, PrintingArea);

            RectangleF printingArea = PrintingArea;

            pdb.WithLabel(
                new PrintLabelBuilder()
                .WithText(DateTime.Now.ToString("dd.MM.yyyy r."))
                .AsRegular()
                .WithFontColor(Color.Black)
                .WithFontFamily("Arial")
                .WithFontSize(9)
                .WithVerticalOffset(printingArea.Top)
                .AlignRight()
                .Submit()
            );

            pdb.WithLabel(new PrintLabelBuilder()
                .WithText(_table.Name)
                .AsBold()
                .WithFontColor(Color.Black)
                .WithFontFamily("Arial")
                .WithFontSize(15)
                .WithVerticalOffset(printingArea.Top + 100)
                .Center()
                .Submit());

            PrintLabel bottomLabel = new PrintLabelBuilder()
                .WithText(_printoutLocalizer.Localize(() => Torvorix.Localization.Printouts.Printouts.PrintedByWagaPro))
                .AsRegular()
                .WithFontColor(Color.Black)
                .WithFontFamily("Arial")
                .WithFontSize(7)
                .WithHorizontalOffset(printingArea.Left)
                .AlignBottom()
                .Submit();

            pdb.WithLabel(bottomLabel);
            // The rule sits 3 units above the footer label and runs from the left edge to an x
            // equal to half the area width.
            pdb.WithLine(
                new PrintLineBuilder()
                .StartsAt((int)printingArea.Left, (int)(printingArea.Bottom - bottomLabel.GetLabelHeight(Graphics) - 3))
                .EndsAt((int)(printingArea.Width / 2), (int)(printingArea.Bottom - bottomLabel.GetLabelHeight(Graphics) - 3))
                .WithThickness(0.25f)
                .Submit()
                );

            // Rows get the height between the header row, which starts 150 below the top, and the
            // footer line 3 above the footer label, counted in whole rows of PrintTable.RowHeight.
            int availableHeight = (int)(printingArea.Height - bottomLabel.GetLabelHeight(Graphics) - 3 - 150 - PrintTable.RowHeight);

            // The division truncates to whole rows, and the result must be at least one because
            // the page count below divides by it.
            int rowsPerPage = (int)(availableHeight / PrintTable.RowHeight);

            // With 25 rows at 10 per page, 2.5 rounds to even, giving 2. The check then finds 5
            // rows left over and raises pages to 3. With 26 rows, 2.6 rounds to 3 and nothing is
            // left over.
            decimal totalPages = (decimal)_table.Rows.Length / rowsPerPage;
            int pages = (int)Math.Round(totalPages);
            if (_table.Rows.Length - rowsPerPage * pages > 0) pages++;

            pdb.WithLabel(new PrintLabelBuilder()
                .WithText(string.Format(
                    _printoutLocalizer.Localize(() => Torvorix.Localization.Printouts.Printouts.PageNumber),
                    page,
                    pages
                ))
                .AsRegular()
                .WithFontColor(Color.Black)
                .WithFontFamily("Arial")
                .WithFontSize(7)
                .AlignRight()
                .AlignBottom()
                .Submit());

            // Columns are shrunk only when they are too wide. If the widths sum to 1000 and
            // paWidth is 800, widthScale is 1.25 and a 200-wide column prints at 160, so the table
            // fits exactly. Narrower tables keep their widths.
            float sum = _table.Columns.Sum(c => c.ActualWidth);
            float paWidth = PrintingArea.Width - 100;

            float widthScale = 1;
            if (sum > paWidth) widthScale = sum / paWidth;
               
            PrintTable pt = new PrintTableBuilder()
                .WithColumns(_table.Columns.Select(c => new PrintTableColumnBuilder().WithText(c.Header).WithWidth(c.ActualWidth / widthScale).Submit()).ToArray())
                .WithHeaderStyle(new PrintLabelStyleBuilder().AsBold().WithFontColor(Color.Black).WithFontFamily("Arial").WithFontSize(9).Submit())
                .WithCellStyle(new PrintLabelStyleBuilder().AsRegular().WithFontColor(Color.Black).WithFontFamily("Arial").WithFontSize(7).Submit())
                .WithBorderThickness(0.25f)
                .WithVerticalOffset(printingArea.Top + 150)
                .WithDataSource(_table.Rows.Skip((page - 1) * rowsPerPage).Take(rowsPerPage)
                    .Select(c => new PrintTableRow()
                    {
                        Cells = c.Items.Select(GetTableCell).ToArray()
                    }).ToArray())
                .Submit();

            pdb.WithTable(pt);

            // Stays true while later pages remain, so the caller keeps calling with the next page
            // number.
            return page < pages;
        }

        /// <summary>
        /// Builds one cell, starting from empty text so that a null item prints as a blank cell.
        /// </summary>
        private PrintTableCell GetTableCell(GenericTableItem item)
        {
            PrintTableCellBuilder ptcb = new PrintTableCellBuilder().WithText(string.Empty);
            if (item == null) return ptcb.Submit();

            // Booleans are shown as localized words, and the result is written back into
            // item.Value, which changes the source table.
            if (item.Type == typeof(bool) || item.Type == typeof(bool?))
            {
                LocalizationManager<Torvorix.Localization.Common.Common> commonLocalizer = new LocalizationManager<Torvorix.Localization.Common.Common>();
                item.Value = commonLocalizer.Localize(item.Value);
            }

            ptcb.WithText(item.Value);
            // The number check below sets alignment again for every item, so a string-typed item
            // holding "12" also receives AlignRight.
            if (item.Type == typeof(string)) ptcb.AlignLeft();

            decimal decValue;
            if (decimal.TryParse(item.Value, out decValue)) ptcb.AlignRight(); else ptcb.AlignLeft();
            return ptcb.Submit();
        }
    }
}
