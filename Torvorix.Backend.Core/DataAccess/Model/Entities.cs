namespace Torvorix.Backend.DataAccess.Model
{
    public class User
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class Cargo
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class Driver
    {
        public long Id { get; set; }
    }

    public class Vehicle
    {
        public long Id { get; set; }
    }

    public class Contractor
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }

    public class SemiTrailer
    {
        public long Id { get; set; }

        public string Number { get; set; }
    }

    /// <summary>
    /// A card that a driver shows to the reader to start or complete a measurement.
    /// </summary>
    public class Card
    {
        public long Id { get; set; }

        public string Code { get; set; }
    }
}
