/*
 * Connection state of a weighing device as the dashboard shows it.
 */
namespace Torvorix.Hmi.Dialogs.Common.Services
{
    public enum WeighingDeviceStatus { Online, Disconnected }
}
