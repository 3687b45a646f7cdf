/*
 * A straight line between two integer page points with a thickness that defaults to one, and a
 * fluent builder that fills one instance.
 */
using System.Drawing;

namespace Torvorix.Printouts.Lines
{
    public class PrintLine
    {
        public Point Start { get; set; }

        public Point End { get; set; }

        public float Thickness { get; set; } = 1;
    }

    public class PrintLineBuilder
    {
        private readonly PrintLine _line = new PrintLine();

        public PrintLineBuilder StartsAt(int x, int y)
        {
            _line.Start = new Point(x, y);
            return this;
        }

        public PrintLineBuilder EndsAt(int x, int y)
        {
            _line.End = new Point(x, y);
            return this;
        }

        public PrintLineBuilder WithThickness(float thickness)
        {
            _line.Thickness = thickness;
            return this;
        }

        /// <summary>
        /// Returns the same line on each call; points not set stay at 0,0.
        /// </summary>
        public PrintLine Submit() => _line;
    }
}
