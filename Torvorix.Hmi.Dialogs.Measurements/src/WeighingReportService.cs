/*
 * Turns a list of weighings into a GenericTable of eight text columns and then either prints it or
 * writes it to an XML file. Both public operations build the table first through CreateTable on
 * the calling thread and hand only the finished table to a worker task. CreateTable asks the unit
 * service for the current unit once and puts it into the weight headers. It formats each weight
 * through the same service, so the figures and their headers always use one unit.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Models;
using Torvorix.Localization;
using Torvorix.Printing.GenericTable;

namespace Torvorix.Hmi.Dialogs.Measurements.Services
{
    public interface IWeighingReportService
    {
        Task PrintWeighingListAsync(List<WeighingModel> weighings, UnitOfMeasurement netSum, LocalizedDate fromDate, LocalizedDate toDate);

        Task SaveWeighingListAsync(List<WeighingModel> weighings, UnitOfMeasurement netSum, LocalizedDate fromDate, LocalizedDate toDate, string fileName);
    }

    /// <summary>
    /// Prints the weighings list as a generic table, or saves that table as XML.
    /// </summary>
    public class WeighingReportService : IWeighingReportService
    {
        /// <summary>
        /// Headers and Widths are read in parallel by column index, so both must keep eight entries
        /// in the same order; indices 3 to 5 are the weight columns that get the unit suffix.
        /// </summary>
        private static readonly string[] Headers = { "Number", "Date I", "Date II", "Weight I", "Weight II", "Net", "Contractor", "Cargo" };
        // Within the 527 that A4 with 1-inch margins leaves a table, so headers and dates print whole.
        private static readonly float[] Widths = { 52, 79, 79, 76, 80, 51, 69, 41 };
        private readonly IUnitTypeService _unitTypeService;

        public WeighingReportService(IUnitTypeService unitTypeService)
        {
            _unitTypeService = unitTypeService;
        }

        public Task PrintWeighingListAsync(List<WeighingModel> weighings, UnitOfMeasurement netSum, LocalizedDate fromDate, LocalizedDate toDate)
        {
            var table = CreateTable(weighings, netSum, fromDate, toDate);
            // The printout runs on a thread-pool thread; the returned task completes when Print
            // returns and carries any exception it throws.
            return Task.Run(() => new GenericTablePrintout(table).Print(new PrintDocument()));
        }

        public Task SaveWeighingListAsync(List<WeighingModel> weighings, UnitOfMeasurement netSum, LocalizedDate fromDate, LocalizedDate toDate, string fileName)
        {
            var table = CreateTable(weighings, netSum, fromDate, toDate);
            return Task.Run(() =>
            {
                // File.Create overwrites an existing file of that name and creates no missing
                // folders; an IO error fails the returned task.
                using (var stream = File.Create(fileName))
                {
                    new XmlSerializer(typeof(GenericTable)).Serialize(stream, table);
                }
            });
        }

        /// <summary>
        /// One row per weighing, weights in the current unit, and a last row with the net sum.
        /// </summary>
        public GenericTable CreateTable(List<WeighingModel> weighings, UnitOfMeasurement netSum, LocalizedDate fromDate, LocalizedDate toDate)
        {
            var unit = " [" + _unitTypeService.GetLocalizedCurrentUnit() + "]";
            // Dates are shown through LocalizedDate, and weights are shown unitless through Weight
            // because the unit already stands in the header.
            var rows = weighings.Select(w => Row(w.Number.ToString(), new LocalizedDate(w.Date1).LocalizedDateValue, new LocalizedDate(w.Date2).LocalizedDateValue,
                Weight(w.Measurement1), Weight(w.Measurement2), Weight(w.NetWeight), w.Contractor, w.Cargo)).ToList();
            // The closing row is blank except at index 5, under Net, where the net sum goes; a
            // null netSum leaves that cell null too.
            rows.Add(Row(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, netSum?.DisplayValueUnitless, string.Empty, string.Empty));
            // A null fromDate or toDate gives an empty part of the name, since string
            // concatenation treats null as empty; a weight header becomes, for example, "Net [kg]"
            // if the current unit reads kg.
            return new GenericTable
            {
                Name = "Weighings " + fromDate?.LocalizedDateValue + " - " + toDate?.LocalizedDateValue,
                Columns = Headers.Select((h, i) => new GenericTableColumn { Header = i >= 3 && i <= 5 ? h + unit : h, ActualWidth = Widths[i] }).ToArray(),
                Rows = rows.ToArray()
            };
        }

        /// <summary>
        /// Wraps the raw value in a UnitOfMeasurement with the same unit service whose unit heads
        /// the column.
        /// </summary>
        private string Weight(decimal? value) => new UnitOfMeasurement(value, _unitTypeService).DisplayValueUnitless;

        private static GenericTableRow Row(params string[] values)
        {
            // Every item is typed as string, so the printout and the XML carry text only, numbers
            // included.
            return new GenericTableRow { Items = values.Select(v => new GenericTableItem { Value = v, Type = typeof(string) }).ToArray() };
        }
    }
}
