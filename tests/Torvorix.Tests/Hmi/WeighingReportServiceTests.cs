/*
 * Builds a weighing report table for two weighings in tonnes and lays it out on a bitmap page to
 * check the column widths. It then saves the report as XML and reads it back with XmlSerializer.
 * The unit comes from user preferences saved under a domain made unique for each run. The finally
 * block deletes that folder tree again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Configuration;
using Torvorix.Hmi.Dialogs.Common.Enum;
using Torvorix.Hmi.Dialogs.Common.Models;
using Torvorix.Hmi.Dialogs.Measurements.Services;
using Torvorix.Localization;
using Torvorix.Printing.GenericTable;
using Xunit;

namespace Torvorix.Tests.Hmi
{
    public class WeighingReportServiceTests
    {
        [Fact]
        public async Task WeighingListPrintsAsTableAndIsSavedToAFileThatReadsBack()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            // A fresh Guid in the domain keeps this run's preference files apart from those of any
            // other run.
            var domain = "TorvorixTest" + Guid.NewGuid().ToString("N");
            var preferences = new UserPreferencesConfigurationManager(domain, "Torvorix.Frontend.Basic.Application");
            // Tonnes make the weights print divided by 1000, so 15000 prints as 15.000.
            preferences.Save(new UserPreferencesConfiguration { UnitType = UnitType.Tonne });
            var unitTypeService = new UnitTypeService(preferences);
            var service = new WeighingReportService(unitTypeService);
            var weighings = new List<WeighingModel>
            {
                new WeighingModel { Number = 1, Date1 = new DateTime(2026, 12, 1, 8, 0, 0), Measurement1 = 15000, Measurement2 = 5000, NetWeight = 10000, Contractor = "Acme", Cargo = "Sand" },
                new WeighingModel { Number = 2, Date1 = new DateTime(2026, 12, 2, 9, 0, 0), Measurement1 = 7000 },
            };
            var from = new LocalizedDate(new DateTime(2026, 12, 1));
            var to = new LocalizedDate(new DateTime(2026, 12, 7));
            var file = Path.Combine(preferences.ConfigFolder, "weighings.xml");
            try
            {
                var table = service.CreateTable(weighings, new UnitOfMeasurement(10000, unitTypeService), from, to);
                using (var page = new Bitmap(827, 1169))
                using (var graphics = Graphics.FromImage(page))
                using (var headerFont = new Font("Arial", 9, FontStyle.Bold))
                using (var cellFont = new Font("Arial", 7))
                {
                    // Drawing page 1 of the table into a 627 by 900 area at (100, 100) on the 827
                    // by 1169 bitmap must give false.
                    Assert.False(new GenericTablePrintout(table).PrintPage(graphics, new RectangleF(100, 100, 627, 900), 1));
                    // Unscaled on A4 with 1-inch margins, every header and a date fit their column.
                    Assert.True(table.Columns.Sum(c => c.ActualWidth) <= 527);
                    // Each header, measured in the bold header font, must fit the width its column
                    // actually got; the header text is the failure message.
                    Assert.All(table.Columns, c => Assert.True(graphics.MeasureString(c.Header, headerFont).Width <= c.ActualWidth, c.Header));
                    // A long date in the cell font must fit column 1, the date column.
                    Assert.True(graphics.MeasureString("28.12.2026 23:58", cellFont).Width <= table.Columns[1].ActualWidth);
                }

                await service.SaveWeighingListAsync(weighings, new UnitOfMeasurement(10000, unitTypeService), from, to, file);

                GenericTable saved;
                using (var stream = File.OpenRead(file))
                {
                    saved = (GenericTable)new XmlSerializer(typeof(GenericTable)).Deserialize(stream);
                }

                // The saved name joins the two localized dates of the period.
                Assert.Equal("Weighings " + from.LocalizedDateValue + " - " + to.LocalizedDateValue, saved.Name);
                Assert.Equal("Weight I [t]", saved.Columns[3].Header);
                // There are three rows for two weighings. The third row carries 10.000 in the net
                // column, and weighing 1's 10000 is the only net weight given.
                Assert.Equal(3, saved.Rows.Length);
                // Row 0 shows the date in the invariant culture format, an empty third cell and
                // the weights in tonnes with three decimals.
                Assert.Equal(new[] { "1", "12/01/2026 08:00", "", "15.000", "5.000", "10.000", "Acme", "Sand" }, Array.ConvertAll(saved.Rows[0].Items, i => i.Value));
                Assert.Equal("10.000", saved.Rows[2].Items[5].Value);
            }
            finally
            {
                // Deletes the folder above ConfigFolder recursively, so nothing stays behind even
                // when an assertion fails.
                Directory.Delete(Path.GetDirectoryName(preferences.ConfigFolder), true);
            }
        }
    }
}
