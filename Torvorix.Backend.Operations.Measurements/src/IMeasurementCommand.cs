namespace Torvorix.Backend.Operations.Measurements.Commands.Interfaces
{
    /// <summary>
    /// A command that creates or changes a measurement.
    /// </summary>
    public interface IMeasurementCommand
    {
    }
}
