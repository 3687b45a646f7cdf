using System;

namespace Torvorix.Hmi.Dialogs.Common.Models
{
    /// <summary>
    /// One weighing as the weighings list shows it; weights in kilograms.
    /// </summary>
    public class WeighingModel
    {
        public long Number { get; set; }

        public DateTime? Date1 { get; set; }

        public DateTime? Date2 { get; set; }

        public decimal? Measurement1 { get; set; }

        public decimal? Measurement2 { get; set; }

        public decimal? NetWeight { get; set; }

        public string Contractor { get; set; }

        public string Cargo { get; set; }
    }
}
