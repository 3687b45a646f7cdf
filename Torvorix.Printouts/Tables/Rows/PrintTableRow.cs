/*
 * A row's cells, matched to the table's columns by index; cells missing at the end print blank.
 */
using Torvorix.Printouts.Tables.Cells;

namespace Torvorix.Printouts.Tables.Rows
{
    public class PrintTableRow
    {
        public PrintTableCell[] Cells { get; set; }
    }
}
