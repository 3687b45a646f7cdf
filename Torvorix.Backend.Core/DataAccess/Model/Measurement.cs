/*
 * Describes one weighing record: either a single weighing, or a double one whose second reading,
 * date, tare and net weight are filled in when the vehicle is weighed again.
 */
using System;

namespace Torvorix.Backend.DataAccess.Model
{
    public enum MeasurementType { Single, Double }

    public enum MeasurementClass { Incoming, Outgoing }

    /// <summary>
    /// One weighing: a single one, or the first and second weighing of a double one.
    /// </summary>
    public class Measurement
    {
        public long Id { get; set; }

        public long Number { get; set; }

        public MeasurementType Type { get; set; }

        public MeasurementClass? Class { get; set; }

        public DateTime Date1Utc { get; set; }

        public DateTime? Date2Utc { get; set; }

        public int DeviceId { get; set; }

        public string FirstPhoto1RelPath { get; set; }

        public string FirstPhoto2RelPath { get; set; }

        public string FirstPhoto3RelPath { get; set; }

        public decimal Measurement1 { get; set; }

        /// <summary>
        /// Stays null until a double measurement is completed;
        /// CreateOrCompleteMeasurementWithCardCommandHandler treats a non-cancelled double
        /// measurement with null here as open.
        /// </summary>
        public decimal? Measurement2 { get; set; }

        public decimal? DeclaredWeight { get; set; }

        /// <summary>
        /// On completion this is the lower of the two readings, and NetWeight is their difference;
        /// for example, 40000 and 15000 give tare 15000 and net 25000.
        /// </summary>
        public decimal Tare { get; set; }

        public decimal NetWeight { get; set; }

        public string Comment { get; set; }

        public bool IsManual { get; set; }

        public bool IsCancelled { get; set; }

        public string QRCode { get; set; }

        public User Operator { get; set; }

        public Driver Driver { get; set; }

        public SemiTrailer SemiTrailer { get; set; }

        public Vehicle Vehicle { get; set; }

        public Cargo Cargo { get; set; }

        public Contractor Contractor { get; set; }

        public Card Card { get; set; }
    }
}
