using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.BeltConveyorMeasurements.ViewModels
{
    /// <summary>
    /// A screen of the shell that has no content yet.
    /// </summary>
    public class BeltConveyorMeasurementsViewModel : Screen
    {
    }
}
