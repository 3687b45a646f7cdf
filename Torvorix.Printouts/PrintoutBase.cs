using System.Drawing;
using System.Drawing.Printing;

namespace Torvorix.Printouts
{
    /// <summary>
    /// A printout that draws one page at a time on Graphics within PrintingArea.
    /// </summary>
    public abstract class PrintoutBase
    {
        public Graphics Graphics { get; private set; }

        public RectangleF PrintingArea { get; private set; }

        /// <summary>
        /// Draws the page (counted from 1) and tells whether another page follows.
        /// </summary>
        public abstract bool Print(int page);

        /// <summary>
        /// Draws the page on the given Graphics and tells whether another page follows.
        /// </summary>
        public bool PrintPage(Graphics graphics, RectangleF printingArea, int page)
        {
            Graphics = graphics;
            PrintingArea = printingArea;
            return Print(page);
        }

        /// <summary>
        /// Prints all pages through the document, page after page while Print returns true.
        /// </summary>
        public void Print(PrintDocument document)
        {
            var page = 0;
            PrintPageEventHandler printPage = (sender, e) => e.HasMorePages = PrintPage(e.Graphics, e.MarginBounds, ++page);
            document.PrintPage += printPage;
            try
            {
                document.Print();
            }
            finally
            {
                document.PrintPage -= printPage;
            }
        }
    }
}
