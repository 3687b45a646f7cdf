/*
 * Checks the generic table printout by drawing every page onto A4-sized bitmaps and reading pixels
 * back. The tests cover the page count, whether the table stays above the footer line, in-place
 * localization of bool cells, and column shrinking. PrintAll drives the printout's paging loop,
 * and FooterHeight measures the footer label so that the expected limits follow the same font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using Torvorix.Printing.GenericTable;
using Torvorix.Printouts.Labels;
using Xunit;

namespace Torvorix.Tests.Printing
{
    public class GenericTablePrintoutTests
    {
        // A4 at 100 units per inch with one-inch margins, as e.MarginBounds gives it.
        private static readonly RectangleF PrintingArea = new RectangleF(100, 100, 627, 969);

        public GenericTablePrintoutTests()
        {
            // The invariant UI culture keeps the localized bool text fixed, so the "Yes"/"No"
            // assertion does not depend on the machine running the tests.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        private static GenericTable CreateTable(int rowCount, params float[] widths)
        {
            // Each row has a bool cell that alternates starting with true, a string cell holding
            // "True", and a decimal cell of i × 1.5, so only the first cell should be localized.
            return new GenericTable
            {
                Name = "Weighings",
                Columns = widths.Select((w, i) => new GenericTableColumn { Header = "Column " + i, ActualWidth = w }).ToArray(),
                Rows = Enumerable.Range(0, rowCount).Select(i => new GenericTableRow
                {
                    Items = new[]
                    {
                        new GenericTableItem { Value = (i % 2 == 0).ToString(), Type = typeof(bool) },
                        new GenericTableItem { Value = "True", Type = typeof(string) },
                        new GenericTableItem { Value = (i * 1.5m).ToString(CultureInfo.CurrentCulture), Type = typeof(decimal) },
                    }
                }).ToArray()
            };
        }

        /// <summary>
        /// Prints page after page while the printout asks for more, each on its own bitmap.
        /// </summary>
        private static List<Bitmap> PrintAll(GenericTablePrintout printout, RectangleF area)
        {
            var pages = new List<Bitmap>();
            bool more;
            do
            {
                // 827 × 1169 is A4 at 100 units per inch, which matches PrintingArea.
                var bitmap = new Bitmap(827, 1169);
                pages.Add(bitmap);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    // pages.Count is read after Add, so page numbers passed to the printout start
                    // at 1.
                    more = printout.PrintPage(graphics, area, pages.Count);
                }
            }
            while (more && pages.Count < 100);

            // The cap of 100 pages ends the loop even if the printout never stops asking for more.
            return pages;
        }

        private static float FooterHeight()
        {
            using (var bitmap = new Bitmap(10, 10))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                // The footer is measured as a regular 7-point Arial label, so FooterHeight tracks
                // any change in label height.
                return new PrintLabelBuilder().WithText("x").AsRegular().WithFontFamily("Arial").WithFontSize(7).Submit().GetLabelHeight(graphics);
            }
        }

        [Fact]
        public void PrintsTablePageByPageWithLocalizedBoolCells()
        {
            var table = CreateTable(45, 100, 100, 100);

            var pages = PrintAll(new GenericTablePrintout(table), PrintingArea);

            Assert.Equal(2, pages.Count);
            // The table's right border, at 400, ends above the footer line on every page.
            var footerLine = PrintingArea.Bottom - FooterHeight() - 3;
            // x = 400 is the table's right border, at 100 + 300. The rightmost dark pixel in that
            // column must lie above the footer line on each page.
            Assert.All(pages, page => Assert.True(Enumerable.Range(0, page.Height).Last(y => page.GetPixel(400, y).GetBrightness() < 0.5f) < footerLine));
            // Printing rewrites bool cells in place, so the rows read back afterwards hold "Yes"
            // for row 0 and "No" for row 1.
            Assert.Equal(new[] { "Yes", "No" }, table.Rows.Take(2).Select(r => r.Items[0].Value));
            Assert.All(table.Rows, r => Assert.Equal("True", r.Items[1].Value));
        }

        [Fact]
        public void RowsThatFillPagesExactlyGiveNoExtraPageEvenWhenHeightDividesBy20()
        {
            // Between the header row, 170 below the top, and the footer line, 3 above the footer,
            // there is then room for 38 rows of 20 and half a unit.
            var area = new RectangleF(100, 100, 627, 933.5f + FooterHeight());

            // The height left for rows is 933.5 + F − 170 − F − 3 = 760.5. That fits 38 rows of
            // 20, so 76 rows fill exactly two pages.
            Assert.Equal(2, PrintAll(new GenericTablePrintout(CreateTable(76, 100, 100, 100)), area).Count);
            // One row beyond the two full pages must start a third page.
            Assert.Equal(3, PrintAll(new GenericTablePrintout(CreateTable(77, 100, 100, 100)), area).Count);
        }

        [Fact]
        public void ColumnsShrinkByOneFactorOnlyWhenTooWide()
        {
            // The header row lies between 250 and 270; the table starts at the left edge, 100.
            Assert.Equal(500, RightEdgeOfHeader(100, 200, 100));
            // 300 + 900 + 600 = 1800 exceeds the area's width of 627, so all columns shrink by one
            // shared factor.
            Assert.Equal(627, RightEdgeOfHeader(300, 900, 600));
        }

        private static int RightEdgeOfHeader(params float[] widths)
        {
            var page = PrintAll(new GenericTablePrintout(CreateTable(1, widths)), PrintingArea)[0];
            // y = 252 lies inside the header row band. Last throws if that row has no dark pixel
            // at all.
            return Enumerable.Range(0, page.Width).Last(x => page.GetPixel(x, 252).GetBrightness() < 0.5f);
        }
    }
}
