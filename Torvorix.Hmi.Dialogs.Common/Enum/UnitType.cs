namespace Torvorix.Hmi.Dialogs.Common.Enum
{
    /// <summary>
    /// The unit weights are shown in; they are stored in kilograms.
    /// </summary>
    public enum UnitType { Kilogram, Tonne }
}
